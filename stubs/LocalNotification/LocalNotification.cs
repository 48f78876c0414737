// Stand-in for the Android local-notification plugin (LocalNotification): keeps the scheduled notifications by id; none is ever shown.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each send only records the delay, title, message and repeat interval under its id, replacing any
/// earlier entry, where the plugin schedules an Android notification; colour, sound, vibration,
/// lights, icon and execute mode are ignored.
/// </summary>
public class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact = 0,
        Exact = 1,
        ExactAndAllowWhileIdle = 2,
    }

    private class Scheduled
    {
        public long delay;
        public long timeout;
        public string title;
        public string message;
        public bool repeating;
    }

    private static readonly Dictionary<int, Scheduled> scheduled = new Dictionary<int, Scheduled>();
    private static string mainActivityClassName;
    private static string notifyIconSmall;

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor,
        bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        scheduled[id] = new Scheduled { delay = delay, title = title, message = message };
    }

    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message,
        Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        scheduled[id] = new Scheduled { delay = delay, timeout = timeout, title = title, message = message, repeating = true };
    }

    public static void CancelNotification(int id)
    {
        scheduled.Remove(id);
    }

    public static void CancelAllNotifications()
    {
        scheduled.Clear();
    }

    public static void SetMainActivityClassName(string className)
    {
        mainActivityClassName = className;
    }

    public static void SetNotifyIconSmall(string iconName)
    {
        notifyIconSmall = iconName;
    }

    /// <summary>Stand-in only: the delay and repeat interval (0 for a one-shot) scheduled under id, if any.</summary>
    public static bool GetScheduled(int id, out long delay, out long repeatInterval)
    {
        Scheduled s;
        bool found = scheduled.TryGetValue(id, out s);
        delay = found ? s.delay : 0;
        repeatInterval = found && s.repeating ? s.timeout : 0;
        return found;
    }
}
