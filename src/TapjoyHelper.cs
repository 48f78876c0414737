/*
 * Logs each Tapjoy event with all of its arguments and then passes the same arguments on to
 * Tapjoy.TrackEvent.
 */
using UnityEngine;
using TapjoyUnity;

public static class TapjoyHelper
{
    /// <summary>
    /// Name-only event with an optional numeric value defaulting to 0.
    /// </summary>
    public static void TrackEvent(string name, long value = 0)
    {
        DebugEx.Log (string.Format ("Tapjoy TrackEvent name:{0}, value:{1}", name, value));
        Tapjoy.TrackEvent (name, value);
    }

    /// <summary>
    /// Adds a category to the name and value.
    /// </summary>
    public static void TrackEvent(string category, string name, long value)
    {
        DebugEx.Log (string.Format ("Tapjoy TrackEvent category:{0}, name:{1}, value:{2}", category, name, value));
        Tapjoy.TrackEvent (category, name, value);
    }

    /// <summary>
    /// Adds up to two string parameters; the second defaults to null and the value to 0.
    /// </summary>
    public static void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0)
    {
        DebugEx.Log (string.Format ("Tapjoy TrackEvent category:{0}, name:{1}, parameter1:{2}, parameter2:{3}, value:{4}", category, name, parameter1, parameter2, value));
        Tapjoy.TrackEvent (category, name, parameter1, parameter2, value);
    }

    /// <summary>
    /// Carries up to three named numeric values; the unused names default to null and their values
    /// to 0.
    /// </summary>
    public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name = null, long value2 = 0, string value3Name = null, long value3 = 0)
    {
        DebugEx.Log (string.Format ("Tapjoy TrackEvent category:{0}, name:{1}, parameter1:{2}, parameter2:{3}, value1Name:{4}, value1:{5}, value2Name:{6}, value2:{7}, value3Name:{8}, value3:{9}", category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3));
        Tapjoy.TrackEvent (category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3);
    }
}
