/*
 * Object queue for Lua that can be capped in length, plus static helpers that lock on the queue
 * instance around each enqueue and dequeue. Callers that touch a CustomQueue directly do not get
 * that locking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class QueueHelper {
    public static CustomQueue Create(int count) {
        CustomQueue queue = new CustomQueue(count);
        return queue;
    }

    /// <summary>
    /// Null queues and null values are ignored, and the return value is always 0.
    /// </summary>
    public static int Enqueue(CustomQueue queue, object value) {
        if (queue != null && value != null) {
            lock (queue) {
                queue.Enqueue(value);
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns null both for a null queue and for an empty one, so a null result cannot tell those
    /// apart from each other.
    /// </summary>
    public static object Dequeue(CustomQueue queue) {
        if (queue != null) {
            lock (queue) {
                if (queue.Count > 0) {
                    object o = queue.Dequeue();
                    return o;
                }
            }
        }
        return null;
    }
}

/// <summary>
/// Once the count passes a positive cap, the oldest entry is dropped: with cap 2, enqueuing a, b, c
/// leaves b, c. A cap of 0 or less means no limit.
/// </summary>
public class CustomQueue
{
    private Queue<object> _queue;
    private int _maxCount;

    public int Count {
        get { return _queue.Count; }
    }

    public CustomQueue() : this(0) {
        
    }

    public CustomQueue (int count) {
        _maxCount = count;
        _queue = new Queue<object>();
    }

    public void Enqueue(object value) {
        _queue.Enqueue(value);
        if (_maxCount > 0 && _queue.Count > _maxCount) {
            _queue.Dequeue();
        }
    }

    /// <summary>
    /// Unlike QueueHelper.Dequeue this does not check Count, so an empty queue throws.
    /// </summary>
    public object Dequeue() {
        return _queue.Dequeue();
    }
}
