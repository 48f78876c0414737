/*
 * Condition that becomes true when a stage event message carries its eventID. Init clears the
 * flag, and OnDestroy removes the listener.
 */
namespace EventHandler
{
    using System;

    public class StageEventConditon : BaseCondition
    {
        public string eventID;
        private bool triggered;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<string>("OnStageEvent", new Callback<string>(this.OnStageEvent));
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<string>("OnStageEvent", new Callback<string>(this.OnStageEvent));
        }

        private void OnStageEvent(string eventID)
        {
            // Repeated matching events simply keep the flag set, and other IDs leave it unchanged
            // instead of clearing it.
            if (this.eventID == eventID)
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
