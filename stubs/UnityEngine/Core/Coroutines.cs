// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_IsDone ? 1f : m_Progress; } }

        public int priority { get; set; }

        /// <summary>
        /// Starts false here, while Unity's allowSceneActivation starts true.
        /// </summary>
        public bool allowSceneActivation { get; set; }

        internal static AsyncOperation Done()
        {
            return new AsyncOperation { m_IsDone = true, m_Progress = 1f };
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Fixed, Poll, Coroutine }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_YieldFrame;
        internal float m_ResumeTime;
        internal Func<bool> m_Ready;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            GameObject go = owner.m_GameObject;
            if (owner.m_Destroyed || go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (go != null ? go.name : "") + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            List<Coroutine> stopped = new List<Coroutine>();
            foreach (Coroutine co in s_All.ToArray())
            {
                if (!co.m_Done && co.m_Owner == (object)owner && match(co))
                {
                    co.m_Done = true;
                    stopped.Add(co);
                }
            }
            s_All.RemoveAll(c => c.m_Done);
            // A coroutine waiting on a stopped one carries on next frame.
            foreach (Coroutine co in stopped)
            {
                foreach (Coroutine w in co.m_Waiters)
                {
                    w.m_Wait = Coroutine.Wait.NextFrame;
                    w.m_YieldFrame = -1;
                }
                co.m_Waiters.Clear();
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_All.Remove(co);
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.m_Done)
                    Step(w);
            }
        }

        // Runs co until its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done)
                    return;
                if (co.m_Owner.m_Destroyed)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                co.m_YieldFrame = Time.frameCount;
                co.m_Ready = null;
                if (y == null)
                {
                    co.m_Wait = Coroutine.Wait.NextFrame;
                }
                else if (y is WaitForSeconds)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                }
                else if (y is WaitForFixedUpdate)
                {
                    co.m_Wait = Coroutine.Wait.Fixed;
                }
                else if (y is Coroutine)
                {
                    Coroutine other = (Coroutine)y;
                    if (other.m_Done)
                        continue;
                    co.m_Wait = Coroutine.Wait.Coroutine;
                    other.m_Waiters.Add(co);
                }
                else if (y is AsyncOperation)
                {
                    AsyncOperation op = (AsyncOperation)y;
                    co.m_Wait = Coroutine.Wait.Poll;
                    co.m_Ready = () => op.isDone;
                }
                else if (y is WWW)
                {
                    WWW www = (WWW)y;
                    co.m_Wait = Coroutine.Wait.Poll;
                    co.m_Ready = () => www.isDone;
                }
                else if (PollOf(y) != null)
                {
                    co.m_Wait = Coroutine.Wait.Poll;
                    co.m_Ready = PollOf(y);
                }
                else if (y is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                else
                {
                    co.m_Wait = Coroutine.Wait.NextFrame;
                }
                return;
            }
        }

        // Objects shaped like CustomYieldInstruction (keepWaiting) or an async request (isDone).
        static Func<bool> PollOf(object y)
        {
            PropertyInfo p = y.GetType().GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.PropertyType == typeof(bool))
                return () => !(bool)p.GetValue(y);
            p = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.PropertyType == typeof(bool))
                return () => (bool)p.GetValue(y);
            return null;
        }

        internal enum Phase { Fixed, Update, EndOfFrame }

        internal static void Run(Phase phase)
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done)
                    continue;
                if (co.m_Owner.m_Destroyed)
                {
                    Finish(co);
                    continue;
                }
                bool earlier = co.m_YieldFrame < frame;
                bool resume = false;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame:
                        resume = phase == Phase.Update && earlier;
                        break;
                    case Coroutine.Wait.Seconds:
                        resume = phase == Phase.Update && earlier && Time.time + 1e-4f >= co.m_ResumeTime;
                        break;
                    case Coroutine.Wait.Fixed:
                        resume = phase == Phase.Fixed && earlier;
                        break;
                    case Coroutine.Wait.EndOfFrame:
                        resume = phase == Phase.EndOfFrame;
                        break;
                    case Coroutine.Wait.Poll:
                        resume = phase == Phase.Update && earlier && co.m_Ready();
                        break;
                }
                if (resume)
                    Step(co);
            }
        }

        // Whether a coroutine waits on outside work (a download, an async operation) that is not done yet.
        internal static bool WaitingOnOutsideWork()
        {
            foreach (Coroutine co in s_All)
            {
                if (!co.m_Done && co.m_Wait == Coroutine.Wait.Poll && !co.m_Ready())
                    return true;
            }
            return false;
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_All)
                co.m_Done = true;
            s_All.Clear();
        }
    }
}
