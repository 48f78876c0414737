namespace EventHandler
{
    using System;

    /// <summary>
    /// Dialogue version of the shared show action, which routes its open, close and
    /// already-triggered checks to the dialogue manager by dialogueID.
    /// </summary>
    public class ShowDialogueAction : ShowDialogueActionBase
    {
        public string dialogueID;

        protected override bool IsTriggered()
        {
            return DialogueManager.IsDialogueTriggered(this.dialogueID);
        }

        protected override void OnClose()
        {
            DialogueManager.CloseDialogue(this.dialogueID);
        }

        protected override void OnOpen()
        {
            // The second argument is true only when the open condition is NeverTriggered.
            DialogueManager.ShowDialogue(this.dialogueID, this.openCondition == CoditionType.NeverTriggered);
        }
    }
}
