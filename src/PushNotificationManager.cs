/*
 * Schedules device-local notifications from Lua. Entries added through AddLocalNotificatoin are
 * kept in a list. They are handed to the notification plugin only when the app pauses or
 * RegisterNotificationMessages runs, each turned into a delay from now to its next daily or weekly
 * time. On Awake and on resume the plugin's cancel-all is called along with a cancel for each
 * stored id, so stored entries are scheduled afresh on every pause. SendNotificatoin and
 * SendRepeatNotificatoin schedule straight away and bypass the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;
using System.Text;
using Debuger = DebugEx;

//进入游戏可以清理所有的消息 
public class PushNotificationManager : MonoBehaviour
{
    /// <summary>
    /// Pending entries. Adding the same id twice keeps both, and entries leave only through the
    /// cancel and clear methods.
    /// </summary>
    private List<LocalNotificationData> localNotifications = new List<LocalNotificationData>();

    private static readonly int RepeatInterval = 86400;//重复间隔为1天
    /// <summary>
    /// Seven days in seconds, 604800, used instead of the daily interval whenever weekday is not
    /// -1.
    /// </summary>
    private static readonly int RepeatIntervalWeek = 86400*7; 

    #region  Notification 发送
    public void SendNotificatoin(int id, string title, string message, int delay)
    {
        // Not added to the stored list, so a later pause does not reschedule it.
        LocalNotification.SendNotification(id, delay, title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
        DebugEx.LogFormatted("[PushNotificationManager] SendNotificatoin id:{0}, title:{1}, message:{2}, delay:{3}", id, title, message, delay);
    }

    public void SendRepeatNotificatoin(int id, string title, string message, int delay, int timeout)
    {
        LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty);
        DebugEx.LogFormatted("[PushNotificationManager] SendRepeatNotificatoin id:{0}, title:{1}, message:{2}, delay:{3}, timeout:{4}", id, title, message, delay, timeout);
    }

    public void CancelAllNotifications()
    {
        DebugEx.LogFormatted("[PushNotificationManager] CancelAllNotifications");
        LocalNotification.CancelAllNotifications();
        // Clearing the list as well keeps the next pause from scheduling the dropped entries
        // again.
        localNotifications.Clear();
    }

    public void CancelNotification(int id)
    {
        DebugEx.LogFormatted("[PushNotificationManager] CancelNotification id:{0}", id);
        LocalNotification.CancelNotification(id);
        // Walks backward so a removal does not shift entries still to be checked, and removes
        // every stored entry with this id.
        for (int i = localNotifications.Count-1; i >= 0; i--)
        {
            if (localNotifications[i].id == id)
            {
                localNotifications.Remove(localNotifications[i]);
            }
        }
    }

    public static void SetMainActivityClassName(string _mainActivityClassName)
    {
        DebugEx.LogFormatted("[PushNotificationManager] SetMainActivityClassName _mainActivityClassName:{0}", _mainActivityClassName);
        LocalNotification.SetMainActivityClassName(_mainActivityClassName);
    }

    public static void SetNotifyIconSmall(string _notifyIconSmall)
    {
        DebugEx.LogFormatted("[PushNotificationManager] SetNotifyIconSmall _notifyIconSmall:{0}", _notifyIconSmall);
        LocalNotification.SetNotifyIconSmall(_notifyIconSmall);
    }

    //添加本地消息（循环推送：non-negative number）
    public void AddLocalNotificatoin(LuaTable lt)
    {
        int tmpID = CommonExtern.GetInt(lt, "id");
        string tmpTitle = CommonExtern.GetString(lt, "title");
        string tmpMessage = CommonExtern.GetString(lt, "message");
        int tmpHour = CommonExtern.GetInt(lt, "hour");
        int tmpMinute = CommonExtern.GetInt(lt, "minute");
        int tmpSecond = CommonExtern.GetInt(lt, "second");
        bool tmpIsRepeat = CommonExtern.GetBoolean(lt, "isRepeat");
        // Daily mode is chosen only when weekday is exactly -1; any other value is read as a
        // DayOfWeek number, with 0 for Sunday.
        int weekDay = CommonExtern.GetInt(lt, "weekday");

        LocalNotificationData temp = new LocalNotificationData();
        temp.id = tmpID;
        temp.title = tmpTitle;
        temp.message = tmpMessage;
        temp.weekday = weekDay;
        temp.hour = tmpHour;
        temp.minute = tmpMinute;
        temp.second = tmpSecond;
        temp.isRepeatDay = tmpIsRepeat;

        // Only stored here; nothing is scheduled until RegisterNotificationMessages runs or the
        // app pauses.
        localNotifications.Add(temp);
        DebugEx.LogFormatted("[PushNotificationManager] AddLocalNotificatoin id:{0}, title:{1}, localNotification size:{2}", tmpID, tmpTitle, localNotifications.Count);
    }

    //清理本地消息
    public void ClearLocalNotificatoins()
    {
        // Cancels while the list still holds the ids, then drops the entries.
        CleanNotification();
        localNotifications.Clear();
    }
    #endregion

    #region notification消息发送
    
    //计算下次推送消息的时间
    private static DateTime GetNextNotificationTime(DateTime time, LocalNotificationData localNotificationData)
    {
        DateTime now = DateTime.Now;
        int nextNotificationTime = RepeatInterval;
        if(localNotificationData.weekday != -1)
        {
            nextNotificationTime = RepeatIntervalWeek;
        }

        // Steps forward one interval at a time until the time is no longer in the past. Example:
        // at 20:00, a daily target of 08:00 today becomes 08:00 tomorrow; a weekly target one day
        // past moves seven days on.
        while (time < now)
        {
            time = time.AddSeconds(nextNotificationTime);
        }

        return time;
    }

    //获得延迟时间和时间间隔
    private static long GetNotificationDelay(DateTime notificationTime, LocalNotificationData localNotificationData)
    {
        DateTime newDate = GetNextNotificationTime(notificationTime, localNotificationData);
        // Seconds from a fresh reading of now to the target, rounded to a whole number by
        // Convert.ToInt64.
        long delay = Convert.ToInt64(newDate.Subtract(DateTime.Now).TotalSeconds);

        return delay;
    }

    //根据时间发送消息
    private static void NotificationMessage(LocalNotificationData localNotificationData)
    {
        int year = DateTime.Now.Year;
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        int nowWeekDay = Convert.ToInt32(DateTime.Now.DayOfWeek);

        DateTime newDate;
        //如果是天为间隔,星期为-1
        if (localNotificationData.weekday == -1)
        {
            // Today at the stored time; an out-of-range hour, minute or second makes this
            // constructor throw.
            newDate = new DateTime(year, month, day, localNotificationData.hour, localNotificationData.minute, localNotificationData.second);
        }
        else
        {
            // Days ahead to the target weekday, from 0 to 6. Example: today Wednesday (3) and
            // weekday 1 gives (1 - 3 + 7) % 7 = 5, the coming Monday. The same weekday gives 0,
            // and if that time has already passed, GetNextNotificationTime pushes it a week on.
            int weekDayInterval = ((localNotificationData.weekday - nowWeekDay) + 7) % 7;
            // TimeSpan normalizes its parts, so here hour values over 23 roll into later days
            // instead of throwing.
            newDate = new DateTime(year, month, day) + new TimeSpan(weekDayInterval, localNotificationData.hour, localNotificationData.minute, localNotificationData.second);
        }

        NotificationMessage(newDate, localNotificationData);
    }

    //发送消息
    private static void NotificationMessage(DateTime newDate, LocalNotificationData localNotificationData)
    {
        // Both branches aim at the next occurrence; the repeating one also passes the interval,
        // one day or seven, for the plugin to repeat at.
        if (localNotificationData.isRepeatDay)
        {
            long delay = GetNotificationDelay(newDate, localNotificationData);

            DebugEx.LogFormatted("[PushNotificationManager] NotificationMessage id:{0},delay:{1}, repeat:{2}", localNotificationData.id, delay, localNotificationData.isRepeatDay);
            int nextNotificationTime = RepeatInterval;
            if (localNotificationData.weekday != -1)
            {
                nextNotificationTime = RepeatIntervalWeek;
            }

            LocalNotification.SendRepeatingNotification(localNotificationData.id, delay, nextNotificationTime, localNotificationData.title, localNotificationData.message,
            new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty);
        }
        else
        {
            long delay = GetNotificationDelay(newDate, localNotificationData);
            LocalNotification.SendNotification(localNotificationData.id, delay, localNotificationData.title, localNotificationData.message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
        }
    }

    void Awake()
    {
        //清除所有通知 包含处理过的和未处理过的 Clears the active notification and removes any in the notification stack.
        CleanNotification();
    }

    public void RegisterNotificationMessages()
    {
        // Schedules every stored entry without cancelling first, the same work OnApplicationPause
        // does.
        foreach (var p in localNotifications)
        {
            NotificationMessage(p);
        }
    }

    //App进入到后台时，将消息发送到系统的消息中心
    void OnApplicationPause(bool paused)
    {
        // Pausing schedules each stored entry; resuming cancels them again.
        if (paused)
        {
            //遍历本地消息仓库，将所以消息发送到消息中心
            foreach (LocalNotificationData lc in localNotifications)
            {
                NotificationMessage(lc);
                DebugEx.LogFormatted("[PushNotificationManager] OnApplicationPause NotificationMessage id:{0},title:{1}, msg:{2}, hour:{3}, min:{4}, second:{5}, repeat:{6}", lc.id, lc.title, lc.message, lc.hour, lc.minute, lc.second, lc.isRepeatDay);
            }
        }
        else
        {
            CleanNotification();
        }
    }

    private void CleanNotification()
    {
        //清除所有通知，包括处理过的和没有处理过的
        LocalNotification.CancelAllNotifications();

        // After the cancel-all call, each stored id is also cancelled on its own.
        foreach (LocalNotificationData lc in localNotifications)
        {
            DebugEx.LogFormatted("[PushNotificationManager] CleanNotification id:{0}", lc.id);
            LocalNotification.CancelNotification(lc.id);
        }
    }
    #endregion
}
