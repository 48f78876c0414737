/*
 * Starts the Adjust SDK and reports the game's events to it. LaunchSDK takes the app token from
 * the Adjust component on the scene object named "Adjust". Without that object it logs an error
 * and returns without starting the SDK. Otherwise it registers the five callback methods at the
 * end, which only log what the SDK reports. Each tracking method builds an AdjustEvent and hands
 * it to Adjust.trackEvent. A Lua table passes through JSON to become callback parameters, and
 * revenue goes through TrackRevenue.
 */
using System;
using UnityEngine;
using LuaInterface;
using SimpleJson;
using com.adjust.sdk;

/// <summary>
/// Starts the Adjust SDK with the app token of the "Adjust" object and tracks the game's events;
/// the SDK's callbacks are logged.
/// </summary>
public static class AdjustHelper
{
    /// <summary>
    /// Event tokens of the events the game tracks by name; a revenue table may name its own.
    /// </summary>
    private const string LOGIN_EVENT_TOKEN = "login";
    private const string TUTORIAL_EVENT_TOKEN = "tutorial";
    private const string REVENUE_EVENT_TOKEN = "revenue";

    public static void LaunchSDK(int environment, int logLevel)
    {
        // The ints are cast straight to the enum values, so callers passing numbers reach the
        // typed overload.
        LaunchSDK((AdjustEnvironment)environment, (AdjustLogLevel)logLevel);
    }

    public static void LaunchSDK(AdjustEnvironment environment, AdjustLogLevel logLevel)
    {
        GameObject go = GameObject.Find("Adjust");
        Adjust adjust = go != null ? go.GetComponent<Adjust>() : null;
        if (adjust == null)
        {
            DebugEx.LogError("[Adjust] No Adjust object to take the app token from.");
            return;
        }

        // The environment passed in is used as given; only the token comes from the component.
        AdjustConfig config = new AdjustConfig(adjust.appToken, environment);
        config.setLogLevel(logLevel);
        config.setAttributionChangedDelegate(AttributionChangedCallback);
        config.setEventSuccessDelegate(EventSuccessCallback);
        config.setEventFailureDelegate(EventFailureCallback);
        config.setSessionSuccessDelegate(SessionSuccessCallback);
        config.setSessionFailureDelegate(SessionFailureCallback);
        Adjust.start(config);
    }

    public static void TrackEvent(string eventToken)
    {
        Adjust.trackEvent(new AdjustEvent(eventToken));
    }

    /// <summary>
    /// The table's fields go with the event as callback parameters.
    /// </summary>
    public static void TrackEvent(string eventToken, LuaTable callbackParams)
    {
        AdjustEvent adjustEvent = new AdjustEvent(eventToken);
        // The table is turned into JSON text and parsed back. Anything that does not parse to a
        // JSON object leaves the event without parameters.
        JsonObject jo = callbackParams != null ? SimpleJson.SimpleJson.DeserializeObject(CommonExtern.ToJson(callbackParams)) as JsonObject : null;
        if (jo != null)
        {
            foreach (var p in jo)
            {
                // Each value is sent as text, and a null value becomes an empty string.
                adjustEvent.addCallbackParameter(p.Key, p.Value != null ? Convert.ToString(p.Value) : string.Empty);
            }
        }
        Adjust.trackEvent(adjustEvent);
    }

    public static void TrackLoginEvent()
    {
        TrackEvent(LOGIN_EVENT_TOKEN);
    }

    public static void TrackTutorialEvent()
    {
        TrackEvent(TUTORIAL_EVENT_TOKEN);
    }

    /// <summary>
    /// A table with "revenue" and "currency", and optionally its own "eventToken".
    /// </summary>
    public static void TrackRevenueEvent(LuaTable revenue)
    {
        // A null table tracks nothing.
        if (revenue == null)
        {
            return;
        }

        string token = CommonExtern.GetStringLoosely(revenue, "eventToken");
        // A missing or empty eventToken falls back to REVENUE_EVENT_TOKEN, and a null revenue
        // counts as 0. For example, {revenue = 4.99, currency = "USD"} tracks "revenue" with 4.99
        // USD.
        TrackRevenue(string.IsNullOrEmpty(token) ? REVENUE_EVENT_TOKEN : token,
            Convert.ToDouble(revenue["revenue"] ?? 0), CommonExtern.GetStringLoosely(revenue, "currency"));
    }

    public static void TrackRevenueEvent(double amount, string currency)
    {
        TrackRevenue(REVENUE_EVENT_TOKEN, amount, currency);
    }

    private static void TrackRevenue(string token, double amount, string currency)
    {
        AdjustEvent adjustEvent = new AdjustEvent(token);
        adjustEvent.setRevenue(amount, currency);
        Adjust.trackEvent(adjustEvent);
    }

    public static void AttributionChangedCallback(AdjustAttribution attribution)
    {
        DebugEx.LogFormatted("[Adjust] Attribution changed: tracker {0}, network {1}, campaign {2}",
            attribution.trackerName, attribution.network, attribution.campaign);
    }

    public static void EventSuccessCallback(AdjustEventSuccess success)
    {
        DebugEx.LogFormatted("[Adjust] Event {0} tracked: {1}", success.EventToken, success.Message);
    }

    public static void EventFailureCallback(AdjustEventFailure failure)
    {
        // WillRetry is shown so the log tells a retried event from a dropped one.
        DebugEx.LogWarningFormatted("[Adjust] Event {0} failed ({1}): {2}", failure.EventToken,
            failure.WillRetry ? "will retry" : "dropped", failure.Message);
    }

    public static void SessionSuccessCallback(AdjustSessionSuccess success)
    {
        DebugEx.LogFormatted("[Adjust] Session tracked: {0}", success.Message);
    }

    public static void SessionFailureCallback(AdjustSessionFailure failure)
    {
        DebugEx.LogWarningFormatted("[Adjust] Session failed ({0}): {1}",
            failure.WillRetry ? "will retry" : "dropped", failure.Message);
    }
}
