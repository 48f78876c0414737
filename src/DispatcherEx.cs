/*
 * Lets any thread hand work to Unity's main loop. Invoke queues an action under a lock on one
 * static queue, and each Update of an active instance takes actions off that queue and runs them
 * while still holding the lock.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using IAsyncResult = System.IAsyncResult;

/// <summary>
/// Dispatcher：Used to thread asynchronous queue for Coroutine
/// </summary>
public class DispatcherEx : MonoBehaviour
{
    static Queue<Action> Delegates = new Queue<Action>();

    /// <summary> @无参数 </summary>
    static public void Invoke(Action action)
    {
        lock (Delegates)
        {
            Delegates.Enqueue(action);
        }
    }
    void Update()
    {
        try
        {
            lock (Delegates)
            {
                if (Delegates.Count > 0)
                {
                    for (int i = 0; i < Delegates.Count; i++)
                    {
                        Action act = Delegates.Dequeue();
                        act();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An exception from one action is logged and ends this frame's pass, so the actions
            // still queued run on a later Update.
            DebugEx.LogError(ex);
        }
    }
}
