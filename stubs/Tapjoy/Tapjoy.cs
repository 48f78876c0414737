// Stand-in for the Tapjoy Unity SDK's Tapjoy API (namespace TapjoyUnity): no Tapjoy service is reachable, so it never connects; tracked events are dropped.
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        private static bool isConnected;

        public static bool IsConnected
        {
            get { return isConnected; }
        }

        /// <summary>
        /// There is no service to connect to: the connection fails and IsConnected stays false.
        /// </summary>
        public static void Connect(string sdkKey)
        {
            isConnected = false;
            Debug.Log("[Tapjoy] connect failed: the Tapjoy service is not available");
        }

        // Events need a connected session; without one they are dropped.
        public static void TrackEvent(string name, long value)
        {
        }

        public static void TrackEvent(string category, string name, long value)
        {
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
        {
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2,
            string value1name, long value1, string value2name, long value2, string value3name, long value3)
        {
        }
    }
}
