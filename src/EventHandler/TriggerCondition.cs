/*
 * Condition that passes when the trigger with its triggerID is entered or exited, as chosen by
 * triggerFlag. The listeners set pending flags, and Evaluate consumes them.
 */
namespace EventHandler
{
    using System;

    public class TriggerCondition : BaseCondition
    {
        public int triggerID;
        public TriggerFlag triggerFlag;
        /// <summary>
        /// Pending flags set by the listeners. Each one stays set until an evaluation for the
        /// matching direction reads it.
        /// </summary>
        private bool enterTrigger;
        private bool exitTrigger;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<int>("OnTriggerEnter", new Callback<int>(this.TriggerEnterListener));
            Messenger.AddListener<int>("OnTriggerExit", new Callback<int>(this.TriggerExitListener));
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<int>("OnTriggerEnter", new Callback<int>(this.TriggerEnterListener));
            Messenger.RemoveListener<int>("OnTriggerExit", new Callback<int>(this.TriggerExitListener));
        }

        protected override bool Evaluate()
        {
            // A true result clears the flag it used, so each enter or exit message gives at most
            // one passing evaluation. The flag for the direction that was not selected is set but
            // never read.
            if ((this.triggerFlag == TriggerFlag.Enter) && this.enterTrigger)
            {
                this.enterTrigger = false;
                return true;
            }
            if ((this.triggerFlag == TriggerFlag.Exit) && this.exitTrigger)
            {
                this.exitTrigger = false;
                return true;
            }
            return false;
        }

        protected override void Init()
        {
        }

        private void TriggerEnterListener(int triggerID)
        {
            if (this.triggerID == triggerID)
            {
                this.enterTrigger = true;
            }
        }

        private void TriggerExitListener(int triggerID)
        {
            if (this.triggerID == triggerID)
            {
                this.exitTrigger = true;
            }
        }
    }
}
