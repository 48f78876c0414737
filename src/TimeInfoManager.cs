/*
 * Runs System.Threading timers keyed by increasing ids. Each tick is passed through
 * DispatcherEx.Invoke and receives the milliseconds elapsed since the timer was created. A timer
 * with a period of zero or less fires once, then stops itself. StopTimer removes and disposes a
 * timer by id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;

/// <summary>
/// 线程安全的计时器
/// </summary>
class TimeInfoManager
{
    private static Dictionary<long, GameTimer> _timers = new Dictionary<long, GameTimer>();
    static long IDpool = 1;
    
    class GameTimer : IDisposable
    {
        public bool alive;
        public bool loop;
        public DateTime startTime;
        Timer timer;
        public long id;
        public GameTimer(long dueTime, long period, long id, TimerCallback callback)
        {
            this.id = id;
            alive = true;
            // Example: StartTimer(500, cb) repeats about every 500 ms, and cb receives roughly
            // 500, 1000 and so on.
            loop = period > 0;
            startTime = DateTime.Now;
            // The GameTimer is passed as the callback state; the tick handler locks it and checks
            // alive.
            timer = new Timer(callback, this, dueTime, period);
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            alive = false;
        }
    }

    static TimerCallback BuildDataFunc(Action<long> callback)
    {
        TimerCallback func = delegate(System.Object obj)
        {
            DispatcherEx.Invoke(delegate()
            {
                lock (obj)
                {
                    GameTimer _gameTimer = obj as GameTimer;
                    // The alive check drops ticks already queued through the dispatcher when
                    // StopTimer disposes the timer before they run.
                    if(_gameTimer != null && _gameTimer.alive)
                    {
                        // The time is measured from creation, not from the previous tick.
                        long ms = (long)(DateTime.Now - _gameTimer.startTime).TotalMilliseconds;
                        callback(ms);
                        if (_gameTimer.loop == false)
                        {
                            StopTimer(_gameTimer.id);
                        }
                    }
                }
            });
        };
        return func;
    }

    /// <summary>
    /// 计时模块
    /// </summary>
    /// <param name="callback">回调</param>
    public static long StartTimer(long dueTime, long period, Action<long> callback)
    {
        // Ids start at 1 and are never reused.
        long id = IDpool++;
        TimerCallback func = BuildDataFunc(callback);
        GameTimer _gameTimer = new GameTimer(dueTime, period, id, func);
        _timers.Add(id, _gameTimer);
        
        return id;
    }

    public static long StartTimer(long period, Action<long> callback)
    {
        return StartTimer(period, period, callback);
    }

    public static void StopTimer(long id)
    {
        // Unknown or already stopped ids are ignored.
        if (_timers.ContainsKey(id))
        { 
            GameTimer _gameTimer = _timers[id];
            _timers.Remove(id);

            if (_gameTimer != null)
            {
                _gameTimer.Dispose();
                _gameTimer = null;
            }
        }
    }
}
