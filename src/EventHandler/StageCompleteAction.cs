/*
 * Action that broadcasts stage completion, then broadcasts a battle-end message carrying the fixed
 * result value 7.
 */
namespace EventHandler
{
    using System;

    public class StageCompleteAction : BaseAction
    {
        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            Messenger.Broadcast("OnStageComplete");
            Messenger.Broadcast<double>("OnBattleEnd", 7d);
        }
    }
}
