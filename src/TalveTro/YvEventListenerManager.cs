/*
 * Keeps a static table mapping each YvListenerEven value to a combined Callback<object> delegate,
 * so any code can subscribe, unsubscribe and raise events by enum key. AddListener and
 * RemoveListener change the table under a lock on the dictionary itself, while Invoke reads it
 * without that lock and passes its single object argument to every combined handler. An event with
 * no handlers has no key, because RemoveListener drops any entry whose delegate becomes null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace TalveTro{
    public delegate void  Callback<T>(T t);

    public static class YvEventListenerManager
    {
        private static Dictionary<YvListenerEven, Delegate> mProtocolEventTable = new Dictionary<YvListenerEven, Delegate>();

        public static void AddListener(YvListenerEven protocolEnum, Callback<object> kHandler)
        {
            lock (mProtocolEventTable)
            {
                if (!mProtocolEventTable.ContainsKey(protocolEnum))
                {
                    mProtocolEventTable.Add(protocolEnum, null);
                }
                Delegate a = mProtocolEventTable[protocolEnum];
                // Delegate.Combine accepts the null placeholder added above, so the first handler
                // becomes the whole delegate.
                mProtocolEventTable[protocolEnum] = (Callback<object>)Delegate.Combine(a, kHandler);
            }
        }

        public static void RemoveListener(YvListenerEven protocolEnum, Callback<object> kHandler)
        {
            lock (mProtocolEventTable)
            {
                if (mProtocolEventTable.ContainsKey(protocolEnum))
                {
                    Delegate a = mProtocolEventTable[protocolEnum];
                    mProtocolEventTable[protocolEnum] = (Callback<object>)Delegate.Remove(a, kHandler);
                    if (mProtocolEventTable[protocolEnum] == null)
                    {
                        mProtocolEventTable.Remove(protocolEnum);
                    }
                }
            }
        }

        public static void Invoke(YvListenerEven protocolEnum, object arg1)
        {
            try
            {
                Delegate a;
                if (mProtocolEventTable.TryGetValue(protocolEnum, out a))
                {
                    Callback<object> callback = a as Callback<object>;
                    if (callback != null)
                    {
                        callback(arg1);
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception from any handler is logged here, and the handlers after it in the
                // combined list are not called.
                Debug.LogException(exception);
            }
        }
        /// <summary>
        /// 清除事件监听
        /// </summary>
        public static void UnInit()
        {
            mProtocolEventTable.Clear();
        }
    }
}
