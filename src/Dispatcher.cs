/*
 * Lets any thread queue actions to run in Unity's loop. Invoke enqueues under a lock, and each
 * FixedUpdate runs at most one queued action, logging any exception so later actions still run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Dispatcher : MonoBehaviour {
    static Queue<Action> Delegates = new Queue<Action>();
	public static void Invoke(Action action)
	{
		lock (Delegates)
		{
            Delegates.Enqueue(action);
		}
	}

	void FixedUpdate()
	{
		lock (Delegates){
            if (Delegates.Count > 0) 
            {
                Action delegate_action = Delegates.Dequeue();
                try
                {
                    delegate_action();
                }
                catch (System.Exception exp)
                {
                    DebugEx.LogError(exp);
                }
            }
		}	
	}
}
