// Stand-in for Cinema Director's Cutscene (Cinema Suite): no tracks play; the running time advances with frames and the start and finish events fire.
using System;
using UnityEngine;

namespace CinemaDirector
{
    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public class CutsceneEventArgs : EventArgs
    {
    }

    public enum CutsceneState
    {
        Inactive,
        Playing,
        Paused,
    }

    public class Cutscene : MonoBehaviour
    {
        // Length in seconds; 0 ends the cutscene on the first frame after it starts.
        [SerializeField]
        private float duration = 0f;
        [SerializeField]
        private float playbackSpeed = 1f;

        // The game's own tag naming the cutscene in its stage events.
        public string cutsceneTag;

        private CutsceneState state = CutsceneState.Inactive;
        private float runningTime;

        public event CutsceneHandler CutsceneStarted;
        public event CutsceneHandler CutsceneFinished;

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public float PlaybackSpeed
        {
            get { return playbackSpeed; }
            set { playbackSpeed = value; }
        }

        public float RunningTime
        {
            get { return runningTime; }
            set { runningTime = Mathf.Clamp(value, 0f, duration); }
        }

        public CutsceneState State
        {
            get { return state; }
        }

        /// <summary>
        /// Starts from the beginning (or resumes when paused) and reports the start at once.
        /// </summary>
        public void Play()
        {
            if (state == CutsceneState.Playing)
                return;
            bool fresh = state == CutsceneState.Inactive;
            state = CutsceneState.Playing;
            if (fresh)
            {
                runningTime = 0f;
                if (CutsceneStarted != null)
                    CutsceneStarted(this, new CutsceneEventArgs());
            }
        }

        public void Pause()
        {
            if (state == CutsceneState.Playing)
                state = CutsceneState.Paused;
        }

        /// <summary>
        /// Stops and rewinds without reporting a finish.
        /// </summary>
        public void Stop()
        {
            state = CutsceneState.Inactive;
            runningTime = 0f;
        }

        void Update()
        {
            if (state != CutsceneState.Playing)
                return;
            runningTime += Time.deltaTime * playbackSpeed;
            if (runningTime >= duration)
            {
                runningTime = duration;
                state = CutsceneState.Inactive;
                if (CutsceneFinished != null)
                    CutsceneFinished(this, new CutsceneEventArgs());
            }
        }
    }
}
