/*
 * Splits a duration given in seconds into zero-padded day, hour, minute and second strings for
 * Lua, for example 90061 seconds gives "01", "01", "01", "01".
 */
using UnityEngine;
using System;
using System.Collections;

public static class LuaTimeHelper
{
    public static string[] TimeSpanLua(double seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(seconds);
        // D2 only pads to a minimum of two digits, so a duration of 100 days or more yields a
        // three-digit day string.
        string sDay  = string.Format("{0:D2}",ts.Days);
        string sHour = string.Format("{0:D2}",ts.Hours);
        string sMinute = string.Format("{0:D2}",ts.Minutes);
        string sSecond = string.Format("{0:D2}",ts.Seconds);
        ArrayList data = new ArrayList() {sDay, sHour, sMinute, sSecond};
        return data.ToArray (typeof(string)) as string[];
    }
}
