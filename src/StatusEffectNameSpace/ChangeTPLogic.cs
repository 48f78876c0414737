/*
 * Changes the character's TP once or repeatedly while the status effect runs. Timing follows
 * delay, interval and ChangeOnce, counted in seconds or animation frames. Each change applies
 * accumulatedValue, which grows by value with each stack, either directly or as a fraction of max
 * or current TP. A loss is kept at or above minRemainingTP; changes in both directions are
 * reported as RecTPCommon.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class ChangeTPLogic : CharacterBaseLogic
    {
        public float value;
        /// <summary>
        /// When true, value is a fraction of max or current TP, depending on calcBy.
        /// </summary>
        public bool valueAsPercentage = true;

        public CalcBy calcBy;
        public Option option;
        public float interval;
        public float delay;

        public bool changeByFrame = false;

        /// <summary>
        /// Draining is skipped once TP is at or below this value; when positive, a drain is also
        /// clamped so that it ends exactly on it.
        /// </summary>
        public float minRemainingTP = 0f;

        public enum CalcBy
        {
            MaxTP,
            CurrentTP
        }

        public enum Option
        {
            ChangeByInterval,
            ChangeOnce,
        }

        private float accumulatedValue;
        private float ticker;
        private bool isStarted;

        public override bool doneable
        {
            get
            {
                return true;
            }
        }

        public override void OnStart()
        {
            if (statusEffect.effectData != null)
            {
                value = statusEffect.effectData.changeTP;
            }

            // Every start resets the total to a single stack.
            accumulatedValue = value;

            ticker = 0;
            isStarted = false;
        }

        public override void OnFinish()
        {
        }

        public override bool OnUpdate()
        {
            if (changeByFrame)
            {
                ticker += character.GetCurrentStateAnimationFrameDiff();
            }
            else
            {
                ticker += Time.deltaTime;
            }
            
            if (isStarted)
            {
                if (option == Option.ChangeByInterval)
                {
                    // At most one change per update, with the leftover time carried over.
                    if (ticker >= interval)
                    {
                        ChangeTP();
                        ticker -= interval;
                    }
                }
            }
            else
            {
                // The first change comes once the total time is strictly more than delay.
                if (ticker > delay)
                {
                    ChangeTP();
                    isStarted = true;
                    ticker -= delay;
                }
            }

            // False only in ChangeOnce mode, after its change.
            return !(isStarted && option == Option.ChangeOnce);
        }

        public override void OnAccumulate()
        {
            base.OnAccumulate();
            accumulatedValue += value;
        }

        void ChangeTP()
        {
            if (character.syncAgent.isSlave)
            {
                return;
            }
            // A dead character, or one whose sync agent is a slave, is not changed.
            if (character.isDead)
            {
                return;
            }
            if (accumulatedValue < 0)
            {
                if (character.curTP <= minRemainingTP)
                {
                    return;
                }
                var changeTP = GetChangeTP();
                if (minRemainingTP > 0)
                {
                    // Example: with min 5 and curTP 12, a change of -10 would end at 2, so it is
                    // clamped to -7.
                    if (changeTP + character.curTP < minRemainingTP)
                    {
                        changeTP = minRemainingTP - character.curTP;
                    }
                }
                character.ChangeTP(changeTP, ChangeStatus.RecTPCommon);
            }
            else
            {
                character.ChangeTP(GetChangeTP(), ChangeStatus.RecTPCommon);
            }
        }

        float GetChangeTP()
        {
            return valueAsPercentage ? accumulatedValue * GetTargetTP() : accumulatedValue;
        }

        float GetTargetTP()
        {
            // CurrentTP is read at every change, so repeated percentage drains shrink as TP falls.
            return calcBy == CalcBy.MaxTP ? character.maxTP : character.curTP;
        }
    }
}
