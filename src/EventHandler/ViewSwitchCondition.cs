/*
 * Condition that turns true on the first view-loaded message when loadView is set, or on the first
 * clear-view message when unloadView is set. Both options may be enabled at once.
 */
namespace EventHandler
{
    using System;

    public class ViewSwitchCondition : BaseCondition
    {
        public bool loadView = true;
        public bool unloadView;
        /// <summary>
        /// This flag is never reset here, so once caught the condition stays true for the object's
        /// lifetime.
        /// </summary>
        private bool eventCaught;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<string>("ViewLoaded", new Callback<string>(this.OnViewLoaded));
            Messenger.AddListener<object>("ClearView", new Callback<object>(this.OnViewUnloaded));
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<string>("ViewLoaded", new Callback<string>(this.OnViewLoaded));
            Messenger.RemoveListener<object>("ClearView", new Callback<object>(this.OnViewUnloaded));
        }

        private void OnViewLoaded(string viewType)
        {
            // The view type argument is ignored, so any view load counts.
            if (this.loadView)
            {
                this.eventCaught = true;
            }
        }

        private void OnViewUnloaded(object viewType)
        {
            if (this.unloadView)
            {
                this.eventCaught = true;
            }
        }

        protected override bool Evaluate()
        {
            return this.eventCaught;
        }

        protected override void Init()
        {
        }
    }
}
