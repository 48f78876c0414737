// Stand-in for FMOD Studio's event API (namespace FMOD.Studio): silent event instances that keep their state.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING,
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    /// <summary>
    /// One event instance. Nothing sounds: start moves it to STARTING and the system's next update to
    /// PLAYING; stop with fade-out moves it to STOPPING and the next update to STOPPED. A released
    /// instance becomes invalid once it is stopped.
    /// </summary>
    public class EventInstance
    {
        private readonly string path;
        private PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        private float volume = 1f;
        private bool paused;
        private bool released;
        private bool invalid;
        private ATTRIBUTES_3D attributes;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal EventInstance(string path)
        {
            this.path = path;
        }

        public RESULT getPath(out string path)
        {
            path = invalid ? null : this.path;
            return invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT start()
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            state = PLAYBACK_STATE.STARTING;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            if (state != PLAYBACK_STATE.STOPPED)
                state = mode == STOP_MODE.IMMEDIATE ? PLAYBACK_STATE.STOPPED : PLAYBACK_STATE.STOPPING;
            if (released && state == PLAYBACK_STATE.STOPPED)
                invalid = true;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            released = true;
            if (state == PLAYBACK_STATE.STOPPED)
                invalid = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = invalid ? PLAYBACK_STATE.STOPPED : this.state;
            return invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            this.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = !invalid && this.paused;
            return invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = invalid ? 0f : this.volume;
            return invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>
        /// Any name is stored and read back here, whereas FMOD returns ERR_EVENT_NOTFOUND for a
        /// parameter name the event does not define.
        /// </summary>
        public RESULT setParameterValue(string name, float value)
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterValue(string name, out float value)
        {
            value = 0f;
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            return parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>
        /// The attributes are only kept so they can be read back and nothing is positioned, unlike
        /// FMOD, which uses them to place the event's sound in 3D.
        /// </summary>
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (invalid)
                return RESULT.ERR_INVALID_HANDLE;
            this.attributes = attributes;
            return RESULT.OK;
        }

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            attributes = this.attributes;
            return invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        internal bool isInvalid { get { return invalid; } }

        // What the Studio system's update does to an instance: pending transitions complete.
        // A paused instance holds its state.
        internal void Advance()
        {
            if (invalid || paused)
                return;
            if (state == PLAYBACK_STATE.STARTING)
                state = PLAYBACK_STATE.PLAYING;
            else if (state == PLAYBACK_STATE.STOPPING)
                state = PLAYBACK_STATE.STOPPED;
            if (released && state == PLAYBACK_STATE.STOPPED)
                invalid = true;
        }
    }

    public static class UnityUtil
    {
        public static void ERRCHECK(RESULT result)
        {
            if (result != RESULT.OK)
                Debug.LogWarning("FMOD Error (" + result + ")");
        }

        public static VECTOR toFMODVector(this Vector3 vec)
        {
            VECTOR temp;
            temp.x = vec.x;
            temp.y = vec.y;
            temp.z = vec.z;
            return temp;
        }

        public static ATTRIBUTES_3D to3DAttributes(Vector3 pos)
        {
            ATTRIBUTES_3D attributes = new ATTRIBUTES_3D();
            attributes.forward = Vector3.forward.toFMODVector();
            attributes.up = Vector3.up.toFMODVector();
            attributes.position = pos.toFMODVector();
            return attributes;
        }
    }
}
