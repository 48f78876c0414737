/*
 * Event handler that polls its conditions on each update and limits how many times it fires. It
 * can gate firing on a random chance and delay execution, then runs only the actions whose group
 * matches the passing condition's group.
 */
namespace EventHandler
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class EventHandlerHandlerEx : EventHandlerHandler
    {
        /// <summary>
        /// Remaining firings. A value of zero or less is never decremented, so the handler never
        /// finishes and fires without limit.
        /// </summary>
        public int repeatTimes = 1;
        public float probability;
        public float actionDelay;
        
        private bool isFinished;

        public override void Init(EventHandlerManager ehm)
        {
            this.isFinished = false;
        }

        public override bool HandleUpdate(EventHandlerManager ehm)
        {
            if (this.isEnabled && !this.isFinished)
            {
                bool availableCondition = false;
                foreach (BaseCondition condition in this.condtions)
                {
                    // Each passing condition uses up one repeat even when the probability roll
                    // then fails. Once the count reaches zero, the remaining conditions in this
                    // same pass are skipped: with repeatTimes 2 and three passing conditions, only
                    // the first two fire.
                    if (!this.isFinished && condition.HandleEvaluate())
                    {
                        availableCondition = true;
                        if (this.repeatTimes > 0)
                        {
                            this.repeatTimes--;
                            if (this.repeatTimes <= 0)
                            {
                                this.isFinished = true;
                            }
                        }
                        // A probability of zero or less means the actions always run; otherwise
                        // MathHelper.TestRatio decides. A positive delay schedules the actions on
                        // a coroutine instead of running them now.
                        if ((this.probability <= 0f) || MathHelper.TestRatio(this.probability))
                        {
                            if (this.actionDelay <= 0f)
                            {
                                this.ExecuteActions(condition);
                            }
                            else
                            {
                                base.StartCoroutine(this.ExecuteActions(condition, this.actionDelay));
                            }
                        }
                    }
                }
                return availableCondition;
            }
            return false;
        }

        private IEnumerator ExecuteActions(BaseCondition condition, float delay)
        {
            yield return new WaitForSeconds(delay);
            this.ExecuteActions(condition);
        }

        private void ExecuteActions(BaseCondition condition)
        {
            // Actions run between the condition's before and after hooks. The game manager is then
            // told that this handler executed.
            condition.BeforeExcuteAction();
            foreach (BaseAction action in this.actions)
            {
                if (action && (action.group == condition.group))
                {
                    action.Execute(this);
                }
            }
            condition.AfterExcuteAction();
            ZENVOVIO.GameManager.Instance.OnEventExecute(this);
        }
    }
}
