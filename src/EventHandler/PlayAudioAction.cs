namespace EventHandler
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Action that waits delay seconds on a coroutine, then plays the configured clip as music at
    /// audioVolume.
    /// </summary>
    public class PlayAudioAction : BaseAction
    {
        public float delay;
        public FmodAudioClip clip;
        public float audioVolume = 1f;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            // The coroutine's first step always yields, so Execute returns at once and later
            // actions in the same pass run before the music starts.
            base.StartCoroutine(PlayAudio());
        }

        private IEnumerator PlayAudio()
        {
            yield return new WaitForSeconds(this.delay);
            SoundManager.Instance.PlayMusic(this.clip, this.audioVolume, 0f, 0f);
            yield return null;
        }
    }
}
