// Stand-in for UnityEngine's particle components (ParticleSystem, ParticleSystemRenderer, legacy ParticleEmitter): play state only, no particles.
using System;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        private enum PlayState
        {
            Stopped,
            Playing,
            Paused
        }

        /// <summary>
        /// Every system starts as playing whatever its settings, whereas in Unity that depends on
        /// Play On Awake.
        /// </summary>
        private PlayState m_State = PlayState.Playing;

        public bool enableEmission = true;

        public bool isPlaying
        {
            get { return m_State == PlayState.Playing; }
        }

        public bool isPaused
        {
            get { return m_State == PlayState.Paused; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                ps.m_State = PlayState.Playing;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                if (ps.m_State == PlayState.Playing)
                {
                    ps.m_State = PlayState.Paused;
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                ps.m_State = PlayState.Stopped;
            }
        }

        private ParticleSystem[] Affected(bool withChildren)
        {
            if (withChildren && gameObject != null)
            {
                return gameObject.GetComponentsInChildren<ParticleSystem>(true);
            }
            return new ParticleSystem[] { this };
        }
    }

    public partial class ParticleSystemRenderer : Renderer
    {
    }

    public partial class ParticleEmitter : Component
    {
        public bool enabled = true;
    }
}
