/*
 * Base for actions that open or close a dialogue-style UI after an optional delay. Subclasses
 * supply the open, close and already-triggered operations, while this class decides when opening
 * is allowed.
 */
namespace EventHandler
{
    using System;
    using System.Collections;
    using UnityEngine;

    public abstract class ShowDialogueActionBase : BaseAction
    {
        public Mode mode;
        public CoditionType openCondition;
        public float delay;

        protected ShowDialogueActionBase()
        {
        }

        protected virtual bool CheckCondition()
        {
            // None always allows opening, and StageNotCompleted allows it only while the battle
            // manager reports the current stage incomplete. NeverTriggered allows it only if the
            // subclass reports the item was never triggered, and any other value blocks opening.
            switch (this.openCondition)
            {
                case CoditionType.None:
                    return true;

                case CoditionType.StageNotCompleted:
                    return !Singleton<BattleManager>.Instance.IsCurrentStageCompoleted();

                case CoditionType.NeverTriggered:
                    return !this.IsTriggered();
            }
            return false;
        }

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            base.StartCoroutine(this.ExecuteImpl());
        }

        private IEnumerator ExecuteImpl()
        {
            // Without a positive delay, the mode is handled immediately, inside the call to
            // Execute, because the coroutine runs synchronously until its first yield.
            if (this.delay > 0f)
            {
                yield return new WaitForSeconds(this.delay);
            }
            if (this.mode == Mode.Open)
            {
                if (this.CheckCondition())
                {
                    this.OnOpen();
                }
            }
            else
            {
                // Closing ignores openCondition.
                this.OnClose();
            }
        }

        protected abstract bool IsTriggered();
        protected abstract void OnClose();
        protected abstract void OnOpen();

        public enum CoditionType
        {
            None,
            StageNotCompleted,
            NeverTriggered
        }

        public enum Mode
        {
            Open,
            Close
        }
    }
}
