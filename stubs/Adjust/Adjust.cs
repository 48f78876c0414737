// Stand-in for the Adjust SDK (com.adjust.sdk): the Adjust component, its config and event types; no Adjust service is reached, so no attribution or callback arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production,
    }

    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress,
    }

    public class Adjust : MonoBehaviour
    {
        /// <summary>
        /// No Awake here reads these inspector fields, so this stub never starts itself; the real
        /// component builds a config from them and starts in Awake when startManually is false.
        /// </summary>
        public bool startManually = true;
        public string appToken = "{Your App Token}";
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;

        private static AdjustConfig startedConfig;
        private static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        /// <summary>
        /// Starts the SDK with the config; without a service the session never succeeds or fails.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig == null)
            {
                UnityEngine.Debug.Log("[Adjust]: Missing config to start.");
                return;
            }
            startedConfig = adjustConfig;
        }

        /// <summary>
        /// Queues the event as the offline SDK would; it is never sent.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                UnityEngine.Debug.Log("[Adjust]: Missing event to track.");
                return;
            }
            if (startedConfig == null)
            {
                UnityEngine.Debug.Log("[Adjust]: SDK not started. Start it manually using the 'start' method.");
                return;
            }
            trackedEvents.Add(adjustEvent);
        }
    }

    public class AdjustConfig
    {
        internal string appToken;
        internal AdjustEnvironment environment;
        internal AdjustLogLevel? logLevel;
        internal Action<AdjustAttribution> attributionChangedDelegate;
        internal Action<AdjustEventSuccess> eventSuccessDelegate;
        internal Action<AdjustEventFailure> eventFailureDelegate;
        internal Action<AdjustSessionSuccess> sessionSuccessDelegate;
        internal Action<AdjustSessionFailure> sessionFailureDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }

        /// <summary>
        /// sceneName is ignored in this stub and no stored delegate is ever invoked; the real SDK
        /// keeps sceneName as the name of the object that receives native callbacks.
        /// </summary>
        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust")
        {
            this.attributionChangedDelegate = attributionChangedDelegate;
        }

        public void setEventSuccessDelegate(Action<AdjustEventSuccess> eventSuccessDelegate, string sceneName = "Adjust")
        {
            this.eventSuccessDelegate = eventSuccessDelegate;
        }

        public void setEventFailureDelegate(Action<AdjustEventFailure> eventFailureDelegate, string sceneName = "Adjust")
        {
            this.eventFailureDelegate = eventFailureDelegate;
        }

        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> sessionSuccessDelegate, string sceneName = "Adjust")
        {
            this.sessionSuccessDelegate = sessionSuccessDelegate;
        }

        public void setSessionFailureDelegate(Action<AdjustSessionFailure> sessionFailureDelegate, string sceneName = "Adjust")
        {
            this.sessionFailureDelegate = sessionFailureDelegate;
        }
    }

    public class AdjustEvent
    {
        internal string eventToken;
        internal double? revenue;
        internal string currency;
        internal List<string> callbackList;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            this.revenue = amount;
            this.currency = currency;
        }

        public void addCallbackParameter(string key, string value)
        {
            if (callbackList == null)
                callbackList = new List<string>();
            callbackList.Add(key);
            callbackList.Add(value);
        }
    }

    public class AdjustAttribution
    {
        public string adid { get; set; }
        public string network { get; set; }
        public string adgroup { get; set; }
        public string campaign { get; set; }
        public string creative { get; set; }
        public string clickLabel { get; set; }
        public string trackerName { get; set; }
        public string trackerToken { get; set; }
    }

    public class AdjustEventSuccess
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public string EventToken { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
    }

    public class AdjustEventFailure
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public string EventToken { get; set; }
        public bool WillRetry { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
    }

    public class AdjustSessionSuccess
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
    }

    public class AdjustSessionFailure
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public bool WillRetry { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
    }
}
