/*
 * Changes the character's HP once or repeatedly while the status effect runs, with delay, interval
 * and ChangeOnce timing. The amount is accumulatedValue, optionally scaled by max HP, current HP,
 * or the maker's attack captured at start. A loss goes through damage correction, the buff damage
 * bonus and a per-status efficiency, then is applied either with or without defence. A gain is
 * scaled by the effect's HP recovery bonus.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class ChangeHPLogic : CharacterBaseLogic
    {
        public float value;
        public bool valueAsPercentage = true;

        public CalcBy calcBy;
        public Option option;
        public float interval;
        public float delay;

        public bool changeByFrame = false;

        public bool ignoreDefence;
        /// <summary>
        /// Passed as minHP to the calls that apply a loss; healing does not use it.
        /// </summary>
        public float minRemainingHP = 0f;

        /// <summary>
        /// The maker's attack is read once in OnStart, so later changes to it don't affect the
        /// amount; it is zero when there is no maker.
        /// </summary>
        private float makerAtt;

        public enum CalcBy
        {
            MaxHP,
            CurrentHP,
            MakerAttack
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
                value = statusEffect.effectData.changeHP;
            }

            // Uses Unity's object truth test, so a destroyed maker also gives zero.
            makerAtt = maker ? maker.attack : 0f;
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
                // In frame mode, delay and interval are measured in animation frames.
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
                    // At most one change per update; the leftover time is carried over to the next
                    // interval.
                    if (ticker >= interval)
                    {
                        ChangeHP();
                        ticker -= interval;
                    }
                }
            }
            else
            {
                if (ticker > delay)
                {
                    ChangeHP();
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

        void ChangeHP()
        {
            if(character.syncAgent.isSlave)
            {
                return;
            }
            if(character.isDead)
            {
                return;
            }
            float hpDelt = GetChangeHP();

            if (hpDelt < 0)
            {
                // CorrectDamage takes a positive damage amount, so the loss is negated on the way
                // in and negated again on the way out.
                var finalHpDelt = character.CorrectDamage(-hpDelt);
                hpDelt = -finalHpDelt;
                // The bonus is clamped so the multiplier never drops below zero; for example, -0.3
                // gives 0.7 and -1.5 gives 0.
                hpDelt *= Mathf.Max(0f, 1f + character.enhancement.buffDamBonusEnhancement);

                DamBuffData damBuffData = character.GetBuffDamStatusEffectOnAttack();
                // Only the first node whose statusName matches this status effect is applied.
                for (int i = 0; i < damBuffData.damDataMap.Count; i++)
                {
                    DamBuffNodeData node = damBuffData.damDataMap[i];
                    if (statusEffect.name == node.statusName)
                    {
                        hpDelt *= Mathf.Max(0f, 1f + node.efficiency);
                        break;
                    }
                }
                // With ignoreDefence the loss goes straight to ChangeHP; otherwise
                // ChangeHPDefensively handles it.
                if (ignoreDefence)
                {
                    character.ChangeHP(hpDelt, maker, minHP:minRemainingHP);
                }
                else
                {
                    character.ChangeHPDefensively(hpDelt, maker, minHP: minRemainingHP);
                }

            }
            else
            {
                // Healing is scaled by the assist data's recovery bonus, with the multiplier
                // floored at zero.
                hpDelt *= Mathf.Max(0, 1f + statusEffect.assistData.hpRecoveryBonus);
                character.ChangeHP(hpDelt, maker);
            }
        }

        float GetChangeHP()
        {
            return valueAsPercentage ? accumulatedValue * GetCalcByValue() : accumulatedValue;
        }

        float GetCalcByValue()
        {
            switch (calcBy)
            {
                case CalcBy.MaxHP:
                    return character.maxHP;
                case CalcBy.CurrentHP:
                    // CurrentHP is read at every change, so repeated drops shrink; for example,
                    // -0.1 takes 100 and then 90 from 1000 HP.
                    return character.curHP;
                case CalcBy.MakerAttack:
                    return makerAtt;
                default:
                    break;
            }

            // A calcBy outside the switch gives a base of zero, so percentage mode changes
            // nothing.
            return 0f;
        }
    }
}
