/*
 * Changes the character's fury once or repeatedly while the status effect runs. OnUpdate advances
 * a ticker in seconds or in animation frames. The first change comes after delay and later ones
 * every interval in ChangeByInterval mode; in ChangeOnce mode the logic reports done after its
 * first change. Each stack adds value to accumulatedValue again, and every change applies that
 * total.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class ChangeFuryLogic : CharacterBaseLogic
    {
        public float value;
        /// <summary>
        /// When true, value is a fraction of the CalcBy base rather than an absolute amount of
        /// fury.
        /// </summary>
        public bool valueAsPercentage = true;

        public CalcBy calcBy;
        public Option option;
        public float interval;
        public float delay;

        public bool changeByFrame = false;

        /// <summary>
        /// Draining is skipped once fury is at or below this value; when positive, a drain is also
        /// clamped so that it ends exactly on it.
        /// </summary>
        public float minRemainingFury = 0f;

        public enum CalcBy
        {
            MaxFury,
            CurrentFury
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
                value = statusEffect.effectData.changeFury;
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
                // In frame mode, delay and interval are measured in animation frames instead of
                // seconds.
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
                    // At most one change happens per update, and the leftover time is carried over
                    // so the schedule does not drift.
                    if (ticker >= interval)
                    {
                        ChangeFury();
                        ticker -= interval;
                    }
                }
            }
            else
            {
                // A strict comparison: the first change waits for the first update whose total
                // time is more than delay.
                if (ticker > delay)
                {
                    ChangeFury();
                    isStarted = true;
                    ticker -= delay;
                }
            }

            // False only in ChangeOnce mode, after its change has been applied.
            return !(isStarted && option == Option.ChangeOnce);
        }

        public override void OnAccumulate()
        {
            base.OnAccumulate();
            accumulatedValue += value;
        }

        void ChangeFury()
        {
            // No change is applied on a character whose sync agent is a slave, or on a dead one.
            if (character.syncAgent.isSlave)
            {
                return;
            }

            if (character.isDead)
            {
                return;
            }
            if (accumulatedValue < 0)
            {
                if (character.furyValue <= minRemainingFury)
                {
                    return;
                }
                var changeFury = GetChangeFury();
                if (minRemainingFury > 0)
                {
                    // Example: with min 20 and fury 30, a change of -25 would leave 5, so it is
                    // clamped to -10.
                    if (changeFury + character.furyValue < minRemainingFury)
                    {
                        changeFury = minRemainingFury - character.furyValue;
                    }
                }
                character.ChangeFuryValue(changeFury);
            }
            else
            {
                character.ChangeFuryValue(GetChangeFury());
            }

        }

        float GetChangeFury()
        {
            return valueAsPercentage ? accumulatedValue * GetTargetFury() : accumulatedValue;
        }

        float GetTargetFury()
        {
            // MaxFury uses a fixed maximum of 100; for example, a value of 0.1 gives 10 fury per
            // change.
            return calcBy == CalcBy.MaxFury ? 100f : character.furyValue;
        }
    }
}
