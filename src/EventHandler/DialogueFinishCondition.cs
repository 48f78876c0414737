/*
 * Condition that becomes true when a finished-dialogue message names its dialogueID; the flag
 * stays set until Init clears it.
 */
namespace EventHandler
{
    using System;

    public class DialogueFinishCondition : BaseCondition
    {
        public string dialogueID;
        private bool triggered;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<string>("OnFinishDialogue", new Callback<string>(this.OnFinishDialogue));
        }

        private void OnFinishDialogue(string dialogueID)
        {
            // Uses string equality on the ID, so a null dialogueID matches only a null argument.
            // Once the flag is set, later messages change nothing.
            if (!this.triggered && (this.dialogueID == dialogueID))
            {
                this.triggered = true;
            }
        }

        protected override bool Evaluate()
        {
            return this.triggered;
        }

        protected override void Init()
        {
            this.triggered = false;
        }
    }
}
