/*
 * Receives analytics calls from KTAnalytics; both methods here have empty bodies.
 */
using System.Collections;
using UnityEngine;

public class KTAnalyticsCommon : MonoBehaviour
{
    public static void SetUserProperty(string name, object value)
    {
    }

    public static void LogEvent(string name, Hashtable properties)
    {
    }
}
