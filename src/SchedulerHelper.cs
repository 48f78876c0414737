/*
 * Wraps the millisecond timer manager for Lua, which works in seconds: times are scaled by 1000 on
 * the way in and elapsed time is scaled back to seconds on the way out.
 */
using System;

public static class SchedulerHelper {
    // return timer ID
	public static long StartTimer(float interval, LuaInterface.LuaFunction func) {
        return StartTimer(interval, interval, func);
	}

    // return timer ID
    public static long StartTimer(float delay, float interval, LuaInterface.LuaFunction func) {
        // Convert.ToInt64 rounds to the nearest whole millisecond, so 0.5 seconds becomes 500.
        long nDelay = Convert.ToInt64(delay * 1000);
        long nInterval = Convert.ToInt64(interval * 1000);
        Action<long> cb = (passedMilliseconds) => {
            double now = Convert.ToDouble(passedMilliseconds) * 0.001f;
            func.Call(now);
        };
        return TimeInfoManager.StartTimer(nDelay, nInterval, cb);
    }

    /// <summary>
    /// The ID arrives as a double because that is how Lua numbers come across; the return is always
    /// 0.
    /// </summary>
    public static int StopTimer(double timerID) {
        long nTimerID = Convert.ToInt64(timerID);
        TimeInfoManager.StopTimer(nTimerID);
        return 0;
    }
}
