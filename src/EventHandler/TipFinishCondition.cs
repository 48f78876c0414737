/*
 * Condition that becomes true when a finished-tip message names its tipID and stays true until
 * Init clears it. Later messages are ignored while it is set.
 */
namespace EventHandler
{
    using System;

    public class TipFinishCondition : BaseCondition
    {
        public string tipID;
        private bool triggered;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<string>("OnFinishTip", new Callback<string>(this.OnFinishTip));
        }

        private void OnFinishTip(string tipID)
        {
            if (!this.triggered && (this.tipID == tipID))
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
