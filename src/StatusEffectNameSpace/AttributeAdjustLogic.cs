/*
 * Scales a change to one attribute by how far an observed attribute (HP, SP, TP or Fury) is from
 * its maximum. In OnUpdate, TargetChangeValue turns the gap into a whole number of steps using
 * observeValue. SetTargetValue then multiplies those steps by targetValue, caps the result and
 * applies it. HP, SP, TP and Fury targets are changed directly on the character. Other targets go
 * into accumulatedEnhancement, which is registered under the status effect's name and dropped in
 * OnFinish.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class AttributeAdjustLogic : CharacterBaseLogic
    {
        /// <summary>
        /// Any one of these conditions is enough. An empty array counts as always met.
        /// </summary>
        public LogicConditionBase[] conditions = new LogicConditionBase[] { };

        public enum ValueType
        {
            Ratio = 0,
            Value,
        }

        public enum ObserveAttribute
        {
            HP = 0,
            SP,
            TP,
            Fury,
        }

        public ValueType observeType;
        public ChangeType observeChangeType;
        public float observeValue;
        public ObserveAttribute observeAttr;

        public enum ChangeType
        {
            Increase = 0,
            Decrease,
        }
        public enum TargetAttribute
        {
            HP = 0,
            SP,
            TP,
            Fury,
            attackEnhancement,
            defenceEnhancement,
            critRatioEnhancement,
            blockRatioEnhancement,
            damResistEnhancement,
            damResistEnhancement2,
            damBonusEnhancement,
            spRecoveryEnhancement,
            hpRecoveryBonusEnhancement,
        }
        public ValueType targetType;
        public ChangeType targetChangeType;
        public float targetValue;
        public TargetAttribute targetAttr;

        public float limitValue;

        private bool buffEnable = false;
        private static Dictionary<string, int> aql;
        /// <summary>
        /// Holds the enhancement total built up during one update. It is reset before each rebuild
        /// so that values do not stack across updates.
        /// </summary>
        private CharacterEnhancement accumulatedEnhancement = new CharacterEnhancement();

        public override void OnStart()
        {
            foreach (LogicConditionBase cond in conditions)
            {
                cond.HandleInit(character, statusEffect);
            }
            
            // Effect data, when present, replaces the step size, the per-step amount and the cap
            // set in the inspector.
            if (effectData != null)
            {
                observeValue = (float)effectData.attributeOriginalValue;
                targetValue = (float)effectData.attributeTargetValue;
                limitValue = (float)effectData.limitValue;
            }
            accumulatedEnhancement.Reset();
        }

        public override bool OnUpdate()
        {
            // The first time the conditions pass, the effect is turned on and applied. After that,
            // buffEnable stays true, and every later update goes to the else branch whether or not
            // the conditions still pass. That branch drops the registered enhancement, resets the
            // total and applies it again. HP, SP, TP and Fury targets are therefore changed again
            // on each of those updates.
            if (EvaluateConditions() && buffEnable == false)
            {
                buffEnable = true;
                int newValue = TargetChangeValue();
                // Zero steps applies nothing, including when the character is dead.
                if (newValue > 0)
                {
                    this.SetTargetValue(newValue);
                }
            }
            else if (buffEnable)
            {
                character.UnregisterEnhancement(statusEffect.name);
                accumulatedEnhancement.Reset();

                int newValue = TargetChangeValue();
                if (newValue > 0)
                {
                    this.SetTargetValue(newValue);
                }
            }

            return true;
        }

        bool EvaluateConditions()
        {
            if (conditions.Length == 0)
            {
                return true;
            }

            foreach (LogicConditionBase cond in conditions)
            {
                if (cond.HandleEvaluate(character, ConditionArgs.INVALID))
                {
                    return true;
                }
            }

            return false;
        }

        public override void OnFinish()
        {
            character.UnregisterEnhancement(statusEffect.name);
        }

        public int TargetChangeValue()
        {
            // A dead character always gives zero steps.
            if (character.curHP <= 0)
            {
                return 0;
            }

            switch (observeAttr)
            {
                case ObserveAttribute.HP:
                    return this.Calculate(character.maxHP, character.curHP);
                case ObserveAttribute.SP:
                    return this.Calculate(character.maxSP, character.curSP);
                case ObserveAttribute.TP:
                    return this.Calculate(character.maxTP, character.curTP);
                case ObserveAttribute.Fury:
                    return this.Calculate(FightableCharacter.MAX_FURY_VALUE, character.furyValue);
            }

            return 0;
        }

        /// <summary>
        /// The gap is max minus current, or that gap divided by the max when observeType is Ratio.
        /// Decrease counts only when the current value is below the max (a positive gap), and
        /// Increase only when it is above (a negative gap). Anything else returns 0. Example with
        /// Value: maxHP 1000, curHP 700 and Decrease give a gap of 300, and with observeValue 100
        /// the result is floor(300 / 100) = 3 steps.
        /// </summary>
        public int Calculate(float maxVal, float curVal)
        {
            float valueChange = maxVal - curVal;
            if (observeType == ValueType.Ratio)
                valueChange /= maxVal;

            if ((observeChangeType == ChangeType.Increase && valueChange >= 0) ||
                (observeChangeType == ChangeType.Decrease && valueChange <= 0))
            {
                return 0;
            }

            return Mathf.FloorToInt(Mathf.Abs(valueChange) / observeValue);
        }

        public void SetTargetValue(int value)
        {
            // Example: 3 steps × targetValue 0.05 = 0.15. With limitValue 0.1, this is capped to
            // 0.1. The cap is skipped when limitValue is 0 or less. It applies to the size before
            // the sign is flipped and before any Ratio scaling.
            float val = value * targetValue;
            if (limitValue > 0.0f && limitValue < val)
            {
                val = limitValue;
            }
            if (targetChangeType == ChangeType.Decrease)
                val = -val;
            switch (targetAttr)
            {
                case TargetAttribute.HP:
                    if (targetType == ValueType.Ratio)
                    {
                        // With Ratio, the amount is a fraction of the maximum. For example, -0.1
                        // with maxHP 1000 changes HP by -100.
                        val *= character.maxHP;
                    }
						character.ChangeHP(val);
                    break;
                case TargetAttribute.SP:
                    if (targetType == ValueType.Ratio)
                    {
                        val *= character.maxSP;
                    }
                    character.ChangeSP(val, ChangeStatus.RecSPCommon);
                    break;
                case TargetAttribute.TP:
                    if (targetType == ValueType.Ratio)
                    {
                        val *= character.maxTP;
                    }
                    character.ChangeTP(val, ChangeStatus.RecTPCommon);
                    break;
                case TargetAttribute.Fury:
                    if (targetType == ValueType.Ratio)
                    {
                        val *= FightableCharacter.MAX_FURY_VALUE;
                    }
                    character.ChangeFuryValue(val);
                    break;
                default:
                    // The remaining targets are enhancement fields, and the enum member's name is
                    // used as the key for the switch below, so enum names and case labels must
                    // match.
                    string str = targetAttr.ToString();
                    this.SetEnhancementValue(str, val);
                    break;
            }
        }
        public void SetEnhancementValue(string attrname, float num)
        {
            switch (attrname)
            {
                case "attackEnhancement":
                    accumulatedEnhancement.attackEnhancement += num;
                    break;
                case "defenceEnhancement":
                    accumulatedEnhancement.defenceEnhancement += num;
                    break;
                case "critRatioEnhancement":
                    accumulatedEnhancement.critRatioEnhancement += num;
                    break;
                case "blockRatioEnhancement":
                    accumulatedEnhancement.blockRatioEnhancement += num;
                    break;
                case "damResistEnhancement":
                    accumulatedEnhancement.damResistEnhancement += num;
                    break;
                case "damResistEnhancement2":
                    accumulatedEnhancement.damResistEnhancement2 += num;
                    break;
                case "damBonusEnhancement":
                    accumulatedEnhancement.damBonusEnhancement += num;
                    break;
                case "spRecoveryEnhancement":
                    accumulatedEnhancement.spRecoveryEnhancement += num;
                    break;
                case "hpRecoveryBonusEnhancement":
                    accumulatedEnhancement.hpRecoveryBonusEnhancement += num;
                    break;
            }
            // Registered again after each addition, so the character receives the running total
            // under this effect's name.
            character.RegisterEnhancement(statusEffect.name, accumulatedEnhancement);
        }
    }
}
