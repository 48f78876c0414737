/*
 * Starts a WWW download and watches it with a repeating timer. The timer hands cb the response
 * text on success, or null on error or timeout. The LuaFunction overload sends the same result
 * into Lua.
 */
using LuaInterface;
using System;
using UnityEngine;

public static class HttpHelper
{
    public static void RequestWWW(string url, int timeoutSec, Action<string> cb)
    {
        var tryMaxMs = 100;
        var tickTimer = (long)0;
        var www = new WWW(url);
        tickTimer = TimeInfoManager.StartTimer(0L, (long)tryMaxMs, (long elapsedMs) =>
        {
            if (www.isDone)
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    cb(www.text);
                }
                else
                {
                    cb(null);
                }

                TimeInfoManager.StopTimer(tickTimer);
            }
            else
            {
                // timeoutSec is in seconds while elapsedMs is in milliseconds, so timeoutSec 5
                // gives up once elapsedMs reaches 5000.
                if (elapsedMs >= timeoutSec * 1000)
                {
                    TimeInfoManager.StopTimer(tickTimer);
                    cb(null);
                }
            }
        });
    }

    public static void RequestWWW(string url, int timeoutSec, LuaFunction cb)
    {
        RequestWWW(url, timeoutSec, (e) =>
        {
            cb.Call(e);
        });
    }
}
