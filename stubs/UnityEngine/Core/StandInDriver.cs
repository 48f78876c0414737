// The stand-in's own frame driver (not a Unity API): runs frames in Unity's order for the example and tests.
using System;

namespace UnityEngine
{
    public static class StandInDriver
    {
        static float s_DeltaTime = 1f / 30f;
        static bool s_QuitSent;

        // The fixed step of one frame, in seconds (Time.deltaTime before timeScale).
        public static float DeltaTime
        {
            get { return s_DeltaTime; }
            set { s_DeltaTime = value; }
        }

        // One frame: Start, FixedUpdate, trigger messages, Update, coroutines, Invoke, LateUpdate, destroys, end-of-frame coroutines.
        public static void Frame()
        {
            Time.BeginFrame(s_DeltaTime);
            SceneRegistry.RunStarts();
            SceneRegistry.RunPhase(i => i.FixedUpdate);
            Physics.UpdateTriggers();
            Coroutines.Run(Coroutines.Phase.Fixed);
            SceneRegistry.RunStarts();
            SceneRegistry.RunPhase(i => i.Update);
            Coroutines.Run(Coroutines.Phase.Update);
            Invokes.Run();
            SceneRegistry.RunPhase(i => i.LateUpdate);
            SceneRegistry.ProcessDestroyQueue();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            SceneRegistry.ProcessDestroyQueue();
            if (Application.quitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                SceneRegistry.SendToAll(i => i.OnApplicationQuit, null);
                PlayerPrefs.Save();
            }
            // Frames take no real time, except while a coroutine waits on a download or other outside work.
            if (Coroutines.WaitingOnOutsideWork())
                System.Threading.Thread.Sleep(1);
        }

        // Runs n frames, stopping early once Application.Quit was called.
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++)
                Frame();
        }

        // Runs frames until done() is true (checked before each frame), Application.Quit is called or maxFrames ran.
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                    return true;
                if (Application.quitRequested)
                    return false;
                Frame();
            }
            return done();
        }

        // Sends OnApplicationPause(paused) to every active script, as the player does when the app goes to background.
        public static void SendApplicationPause(bool paused)
        {
            SceneRegistry.SendToAll(i => i.OnApplicationPause, new object[] { paused });
        }

        // Destroys every object, resets Time, in-memory PlayerPrefs, loaded resources and the quit flag.
        public static void Reset()
        {
            Coroutines.Clear();
            Invokes.Clear();
            SceneRegistry.Reset();
            Coroutines.Clear();
            Invokes.Clear();
            Resources.ClearCache();
            Time.Reset();
            PlayerPrefs.ResetInMemory();
            Application.quitRequested = false;
            s_QuitSent = false;
        }
    }

    public sealed class Time
    {
        static float s_Time;
        static float s_UnscaledTime;
        static float s_Realtime;
        static int s_FrameCount;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = -1f;

        internal static void BeginFrame(float step)
        {
            if (s_FrameCount > 0)
            {
                s_Time += step * s_TimeScale;
                s_UnscaledTime += step;
                s_Realtime += step;
            }
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_Realtime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = -1f;
        }

        public static float time { get { return s_Time; } }

        public static float unscaledTime { get { return s_UnscaledTime; } }

        public static float timeSinceLevelLoad { get { return s_Time; } }

        public static float deltaTime { get { return StandInDriver.DeltaTime * s_TimeScale; } }

        public static float unscaledDeltaTime { get { return StandInDriver.DeltaTime; } }

        public static float smoothDeltaTime { get { return deltaTime; } }

        // Deterministic: advances by the frame step each frame.
        public static float realtimeSinceStartup { get { return s_Realtime; } }

        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Math.Max(0f, value); }
        }

        // FixedUpdate runs once per frame, so by default this is the frame step.
        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime >= 0f ? s_FixedDeltaTime : StandInDriver.DeltaTime; }
            set { s_FixedDeltaTime = value; }
        }
    }
}
