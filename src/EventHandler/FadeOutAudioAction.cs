/*
 * Action that asks the sound manager to fade out the music that is playing.
 */
namespace EventHandler
{
    using System;

    public class FadeOutAudioAction : BaseAction
    {
        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            SoundManager.Instance.FadeOutMusic();
        }
    }
}
