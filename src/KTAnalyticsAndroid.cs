/*
 * Sends user properties and logged events to the static Java adapter held in
 * KTPlayAndroid.joKTPlayAdapter. Each C# value is converted to a Java type first: int, long,
 * double and bool are boxed in their java.lang wrappers, and strings are passed directly. Values
 * of any other type are dropped without an error.
 */
using UnityEngine;
using System.Collections;

public class KTAnalyticsAndroid : MonoBehaviour {

    #region Static API method

    //Static API method to set user property
    public static void SetUserProperty(string name, object value)
    {
        // Only exact boxed types match these tests, so SetUserProperty(name, 1.5f) fails every
        // branch and sends nothing; the same holds for short, byte or null.
        if (value is int)
        {
            AndroidJavaObject jIntegerValue = new AndroidJavaObject("java.lang.Integer", (int)value);
            KTPlayAndroid.joKTPlayAdapter.CallStatic("setUserProperty", name, jIntegerValue);
        }
        else if (value is long)
        {
            AndroidJavaObject jLongValue = new AndroidJavaObject("java.lang.Long", (long)value);
            KTPlayAndroid.joKTPlayAdapter.CallStatic("setUserProperty", name, jLongValue);
        }
        else if (value is double)
        {
            AndroidJavaObject jDoubleValue = new AndroidJavaObject("java.lang.Double", (double)value);
            KTPlayAndroid.joKTPlayAdapter.CallStatic("setUserProperty", name, jDoubleValue);
        }
        else if (value is string)
        {
            KTPlayAndroid.joKTPlayAdapter.CallStatic("setUserProperty", name, (string)value);
        }
        else if (value is bool)
        {
            AndroidJavaObject jBooleanValue = new AndroidJavaObject("java.lang.Boolean", (bool)value);
            KTPlayAndroid.joKTPlayAdapter.CallStatic("setUserProperty", name, jBooleanValue);
        }
    }

    //Static API method to log an event
    public static void LogEvent(string name, Hashtable properties)
    {
        // A null table returns before any Java call, so no event is logged. An empty table still
        // logs the event with an empty map.
        if (properties == null) return;

        // One Java HashMap gathers every convertible entry, and the single logEvent call at the
        // end sends it.
        AndroidJavaObject jHashMap = new AndroidJavaObject("java.util.HashMap");
        foreach (DictionaryEntry entry in properties)
        {
            // An entry whose value matches no branch (for example a float or null) is left out of
            // the map, while the other entries are still sent.
            if (entry.Value is int)
            {
                AndroidJavaObject jIntegerValue = new AndroidJavaObject("java.lang.Integer", (int)entry.Value);
                jHashMap.Call<string>("put", entry.Key, jIntegerValue);
            }
            else if (entry.Value is long)
            {
                AndroidJavaObject jLongValue = new AndroidJavaObject("java.lang.Long", (long)entry.Value);
                jHashMap.Call<string>("put", entry.Key, jLongValue);
            }
            else if (entry.Value is double)
            {
                AndroidJavaObject jDoubleValue = new AndroidJavaObject("java.lang.Double", (double)entry.Value);
                jHashMap.Call<string>("put", entry.Key, jDoubleValue);
            }
            else if (entry.Value is string)
            {
                jHashMap.Call<string>("put", entry.Key, (string)entry.Value);
            }
            else if (entry.Value is bool)
            {
                AndroidJavaObject jBooleanValue = new AndroidJavaObject("java.lang.Boolean", (bool)entry.Value);
                jHashMap.Call<string>("put", entry.Key, jBooleanValue);
            }
        }
        KTPlayAndroid.joKTPlayAdapter.CallStatic("logEvent", name, jHashMap);
    }
    #endregion
}
