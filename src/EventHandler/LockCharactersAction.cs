/*
 * Action that passes its locked flag on, locking the AI of all characters when true and unlocking
 * it when false.
 */
namespace EventHandler
{
    using System;

    public class LockCharactersAction : BaseAction
    {
        public bool locked = true;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            CharacterManager.LockAllCharactersAI(this.locked);
        }
    }
}
