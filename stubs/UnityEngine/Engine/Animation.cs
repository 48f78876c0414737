// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and the Animator: no poses, but playing states advance with frame time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public partial class AnimationClip : Object
    {
        private float m_Length;

        public float frameRate = 60f;
        public WrapMode wrapMode = WrapMode.Default;

        // Unity derives this from the curves; the stand-in's placeholder clips carry it as data.
        public float length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }
    }

    public partial class AnimationState
    {
        internal Animation m_Owner;
        internal bool m_Enabled;
        private float m_FadeTarget = 1f;
        private float m_FadeSpeed;

        public AnimationClip clip;
        public string name;
        public float time;
        public float speed = 1f;
        public float weight;
        public int layer;
        public WrapMode wrapMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        internal AnimationState Copy(Animation owner)
        {
            AnimationState copy = (AnimationState)MemberwiseClone();
            copy.m_Owner = owner;
            return copy;
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // A state is a tracked reference: it tests true while it exists.
        public static implicit operator bool(AnimationState state)
        {
            return state != null;
        }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float normalizedTime
        {
            get
            {
                float len = length;
                return len > 0f ? time / len : 0f;
            }
            set { time = value * length; }
        }

        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (wrapMode != WrapMode.Default)
                {
                    return wrapMode;
                }
                if (m_Owner != null && m_Owner.wrapMode != WrapMode.Default)
                {
                    return m_Owner.wrapMode;
                }
                return WrapMode.Once;
            }
        }

        internal void Start(float fadeLength)
        {
            if (!m_Enabled)
            {
                time = speed < 0f ? length : 0f;
                weight = fadeLength > 0f ? 0f : 1f;
            }
            m_Enabled = true;
            FadeTo(1f, fadeLength);
        }

        internal void Halt()
        {
            m_Enabled = false;
            time = 0f;
            weight = 0f;
            m_FadeSpeed = 0f;
        }

        internal void FadeTo(float target, float fadeLength)
        {
            m_FadeTarget = target;
            if (fadeLength <= 0f)
            {
                weight = target;
                m_FadeSpeed = 0f;
                if (target <= 0f)
                {
                    Halt();
                }
            }
            else
            {
                m_FadeSpeed = 1f / fadeLength;
            }
        }

        // One frame of playback.
        internal void Advance(float deltaTime)
        {
            if (!m_Enabled)
            {
                return;
            }
            time += deltaTime * speed;
            if (m_FadeSpeed > 0f)
            {
                float step = m_FadeSpeed * deltaTime;
                weight = Mathf.Abs(m_FadeTarget - weight) <= step ? m_FadeTarget : weight + Mathf.Sign(m_FadeTarget - weight) * step;
                if (weight == m_FadeTarget)
                {
                    m_FadeSpeed = 0f;
                    if (m_FadeTarget <= 0f)
                    {
                        Halt();
                        return;
                    }
                }
            }
            WrapMode mode = EffectiveWrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
            {
                return;
            }
            float len = length;
            if (mode == WrapMode.ClampForever)
            {
                time = Mathf.Clamp(time, 0f, len);
                return;
            }
            // Once/Clamp: the state stops at the clip's end and rewinds.
            if ((speed >= 0f && time >= len) || (speed < 0f && time <= 0f))
            {
                Halt();
            }
        }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_States = new List<AnimationState>();
        // The component these states belong to; a memberwise copy makes its own.
        private Animation m_StatesOwner;
        // Clips given as data (a prefab's list, as Unity serializes it); each becomes a state under its name.
        private AnimationClip[] m_Animations;

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode = WrapMode.Default;

        private List<AnimationState> States
        {
            get
            {
                if (m_StatesOwner != this)
                {
                    List<AnimationState> copies = new List<AnimationState>(m_States.Count);
                    foreach (AnimationState state in m_States)
                    {
                        copies.Add(state.Copy(this));
                    }
                    m_States = copies;
                    m_StatesOwner = this;
                }
                if (m_Animations != null)
                {
                    AnimationClip[] clips = m_Animations;
                    m_Animations = null;
                    foreach (AnimationClip c in clips)
                    {
                        if (c != null && Find(c.name) == null)
                        {
                            m_States.Add(new AnimationState(this, c, c.name));
                        }
                    }
                }
                return m_States;
            }
        }

        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState state in States)
            {
                if (state.name == name)
                {
                    return state;
                }
            }
            return null;
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.m_Enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.m_Enabled;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = Find(name);
            return state != null ? state.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                throw new NullReferenceException("AddClip: clip is null");
            }
            AnimationState state = Find(newName);
            if (state != null)
            {
                state.clip = clip;
                return;
            }
            States.Add(new AnimationState(this, clip, newName));
        }

        // The default clip plays under its own name, added on first use.
        private AnimationState DefaultState()
        {
            if (clip == null)
            {
                return null;
            }
            AnimationState state = Find(clip.name);
            if (state == null)
            {
                state = new AnimationState(this, clip, clip.name);
                States.Add(state);
            }
            return state;
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            AnimationState state = DefaultState();
            if (state == null)
            {
                return false;
            }
            return Play(state.name, mode);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = Find(animation);
            if (target == null)
            {
                return false;
            }
            foreach (AnimationState state in States)
            {
                if (state != target && (mode == PlayMode.StopAll || state.layer == target.layer))
                {
                    state.Halt();
                }
            }
            target.Start(0f);
            return true;
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        // The target fades in while the others in its layer fade out and then stop.
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState target = Find(animation);
            if (target == null)
            {
                return;
            }
            foreach (AnimationState state in States)
            {
                if (state != target && state.m_Enabled && (mode == PlayMode.StopAll || state.layer == target.layer))
                {
                    state.FadeTo(0f, fadeLength);
                }
            }
            target.Start(fadeLength);
        }

        public void Stop()
        {
            foreach (AnimationState state in States)
            {
                state.Halt();
            }
        }

        public void Stop(string name)
        {
            AnimationState state = Find(name);
            if (state != null)
            {
                state.Halt();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(States).GetEnumerator();
        }

        private void OnEnable()
        {
            if (playAutomatically && clip != null)
            {
                Play();
            }
        }

        // Called each frame by the stand-in's lifecycle.
        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState state in States.ToArray())
            {
                state.Advance(dt);
            }
        }
    }

    // Holds its speed; no state machine runs.
    public partial class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>
        /// Plays nothing, unlike Unity, which switches the Animator to the named state.
        /// </summary>
        public void Play(string stateName)
        {
        }
    }
}
