/*
 * Plain data for a local notification: id, title and message text, weekday and time of day, and a
 * repeat-day flag.
 */
using UnityEngine;


public struct LocalNotificationData
{
    public int id;
    public string title;
    public string message;
    public int weekday;
    public int hour;
    public int minute;
    public int second;
    public bool isRepeatDay;
}
