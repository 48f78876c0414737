/*
 * Changes the character's SP once or repeatedly while the status effect runs. Timing follows
 * delay, interval and ChangeOnce, counted in seconds or animation frames. Each change applies
 * accumulatedValue, which grows by value with each stack, either directly or as a fraction of max
 * or current SP. A loss is reported as DamSPCommon and kept at or above minRemainingSP; a gain is
 * reported as RecSPCommon.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class ChangeSPLogic : CharacterBaseLogic
    {
        public float value;
        /// <summary>
        /// When true, value is a fraction of max or current SP, depending on calcBy.
        /// </summary>
        public bool valueAsPercentage = true;

        public CalcBy calcBy;
        public Option option;
        public float interval;
        public float delay;

        public bool changeByFrame = false;

        /// <summary>
        /// Draining is skipped once SP is at or below this value; when positive, a drain is also
        /// clamped so that it ends exactly on it.
        /// </summary>
        public float minRemainingSP = 0f;

        public enum CalcBy
        {
            MaxSP,
            CurrentSP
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
                value = statusEffect.effectData.changeSP;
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
                        ChangeSP();
                        ticker -= interval;
                    }
                }
            }
            else
            {
                // The first change comes once the total time is strictly more than delay.
                if (ticker > delay)
                {
                    ChangeSP();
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

        void ChangeSP()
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
                if (character.curSP <= minRemainingSP)
                {
                    return;
                }
                var changeSP = GetChangeSP();
                if (minRemainingSP > 0)
                {
                    // Example: with min 10 and curSP 25, a change of -30 would end at -5, so it is
                    // clamped to -15.
                    if (changeSP + character.curSP < minRemainingSP)
                    {
                        changeSP = minRemainingSP - character.curSP;
                    }
                }
                character.ChangeSP(changeSP, ChangeStatus.DamSPCommon);
            }
            else
            {
                character.ChangeSP(GetChangeSP(), ChangeStatus.RecSPCommon);
            }
          
        }

        float GetChangeSP()
        {
            return valueAsPercentage ? accumulatedValue * GetTargetSP() : accumulatedValue;
        }

        float GetTargetSP()
        {
            // CurrentSP is read at every change, so repeated percentage drains shrink as SP falls.
            return calcBy == CalcBy.MaxSP ? character.maxSP : character.curSP;
        }
    }
}
