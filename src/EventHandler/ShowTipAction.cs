/*
 * Tip version of the shared show action, which routes its open, close and already-triggered checks
 * to the dialogue manager's tip calls by tipID.
 */
namespace EventHandler
{
    using System;

    public class ShowTipAction : ShowDialogueActionBase
    {
        public string tipID;

        protected override bool IsTriggered()
        {
            return DialogueManager.IsTipTriggered(this.tipID);
        }

        protected override void OnClose()
        {
            DialogueManager.CloseTip(this.tipID);
        }

        protected override void OnOpen()
        {
            DialogueManager.ShowTip(this.tipID, this.openCondition == CoditionType.NeverTriggered);
        }
    }
}
