/*
 * Converts a measured amount of one character attribute into a gain or loss on another, at most
 * once until re-armed. OnStart initialises the conditions and then ValueInit, which loads the
 * amounts from effectData. On each update, while the logic is still armed and any condition
 * passes, CalculateOriginal counts the whole units of the source attribute. SetOriginal may then
 * spend those units, and SetTarget applies targetValue per unit to a resource or to an
 * enhancement. The exchange then stays locked until OnFinish unregisters the enhancements and
 * re-arms it.
 */
using UnityEngine;
using ActionLogic;
using AIBehavior;
using BehaviorSignal;

namespace StatusEffectNameSpace
{
    public class AttributeExchangeLogic : CharacterBaseLogic
    {
        /// <summary>
        /// Conditions are OR-ed: any one passing is enough to trigger, and an empty array triggers
        /// on the first update.
        /// </summary>
        public LogicConditionBase[] conditions = new LogicConditionBase[0];
        /// <summary>
        /// Source attribute whose units are counted; originalType and originalValue below set the
        /// size of one unit.
        /// </summary>
        public OriginalAttribute originalAttr;
        public ValueType originalType;
        /// <summary>
        /// Size of one unit: an absolute amount in Value mode, or a fraction of the attribute's
        /// base in Ratio mode. ValueInit replaces it from effectData when that exists.
        /// </summary>
        public float originalValue;
        /// <summary>
        /// When set, SetOriginal deducts the consumed units from the source; otherwise the source
        /// is only measured.
        /// </summary>
        public bool cutDown;

        public TargetAttribute targetAttr;
        public ChangeType targetChangeType;
        public ValueType targetType;
        /// <summary>
        /// Amount applied to the target for each unit counted by CalculateOriginal.
        /// </summary>
        public float targetValue;
        /// <summary>
        /// Caps the total amount SetTarget applies in one exchange; zero or below means no cap.
        /// </summary>
        public float limitValue;

        /// <summary>
        /// Cleared once an exchange fires, and set again by ValueInit and OnFinish, so at most one
        /// exchange happens between them.
        /// </summary>
        bool IsAvailable;

        /// <summary>
        /// Sum of every enhancement change made by SetEnhancement since the last ValueInit; it is
        /// registered on the character under the status effect's name.
        /// </summary>
        CharacterEnhancement accumulatedEnhancement = new CharacterEnhancement();

        public enum OriginalAttribute
        {
            HP,
            SP,
            TP,
            Fury,
            attack,
            defence
        }
        public enum ValueType
        {
            Ratio,
            Value,
        }

        public enum ChangeType
        {
            Increase,
            Decrease
        }

        public enum TargetAttribute
        {
            HP,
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
            hpRecoveryBonusEnhancement
        }
   
        public override void OnStart()
        {
            foreach (var condition in conditions)
            {
                condition.HandleInit(character, statusEffect);
            }
            // Runs after the conditions are initialised. It also re-arms the exchange and clears
            // the enhancement totals of any earlier run.
            ValueInit();
        }

        public void ValueInit()
        {
            IsAvailable = true;
            // Without effectData, the values set on the component stay in use.
            if (effectData != null)
            {
                originalValue = effectData.attributeOriginalValue;
                targetValue = effectData.attributeTargetValue;
                limitValue = effectData.limitValue;
            }
            accumulatedEnhancement.Reset();
        }

        public override bool OnUpdate()
        {
            if (IsAvailable)
            {
                if (EvaluateConditions())
                {
                    // Order matters: the units are counted before SetOriginal spends the source,
                    // so the target amount comes from the value before the deduction.
                    int num = CalculateOriginal();
                    SetOriginal(num);
                    SetTarget(num);
                    IsAvailable = false;
                }
            }
            // Always true, so this logic never asks to finish on its own.
            return true;
        }

        /// <summary>
        /// ORs the conditions with no extra arguments; an empty array counts as passing.
        /// </summary>
        bool EvaluateConditions()
        {
            if (conditions.Length == 0)
            {
                return true;
            }

            foreach (var condition in conditions)
            {
                if (condition.HandleEvaluate(character, ConditionArgs.INVALID))
                {
                    return true;
                }
            }
            return false;
        }

        public override void OnFinish()
        {
            // Removes whatever SetEnhancement registered and re-arms, so a restarted effect can
            // exchange again.
            character.UnregisterEnhancement(statusEffect.name);
            IsAvailable = true;
        }

        /// <summary>
        /// Returns the floored number of whole units the character holds. In Value mode a unit is
        /// originalValue. In Ratio mode a unit is originalValue times a base: maxHP, maxSP or
        /// maxTP, or the current fury, attack or defence. Example: Ratio 0.1 with maxHP 1000 and
        /// curHP 350 gives a unit of 100 and a result of 3.
        /// </summary>
        public int CalculateOriginal()
        {
            float calcValue = originalValue;
            switch (originalAttr)
            {
                case OriginalAttribute.HP:
                    // For HP and SP, the raw originalValue is compared first in both modes; a
                    // current value below it yields zero units.
                    if (character.curHP < originalValue)
                    {
                        return 0;
                    }
                    if (originalType == ValueType.Ratio)
                    {
                        calcValue = originalValue * character.maxHP;
                        if (character.curHP < calcValue)
                        {
                            return 0;
                        }
                    }
                    return Mathf.FloorToInt(character.curHP / calcValue);
                case OriginalAttribute.SP:
                    if (character.curSP < originalValue)
                    {
                        return 0;
                    }
                    if (originalType == ValueType.Ratio)
                    {
                        calcValue = originalValue * character.maxSP;
                        if (character.curSP < calcValue)
                        {
                            return 0;
                        }
                    }
                    return Mathf.FloorToInt(character.curSP / calcValue);
                case OriginalAttribute.TP:
                    if (originalType == ValueType.Ratio)
                    {
                        calcValue = originalValue * character.maxTP;
                        if (character.curTP < calcValue)
                        {
                            return 0;
                        }
                    }
                    return Mathf.FloorToInt(character.curTP / calcValue);
                case OriginalAttribute.Fury:
                    if (originalType == ValueType.Ratio)
                    {
                        // The Fury base is the current fury itself, so with positive fury the
                        // quotient reduces to 1 / originalValue. For example, 0.25 gives 4 units,
                        // and any originalValue above 1 gives 0.
                        calcValue = originalValue * character.furyValue;
                        if (character.furyValue < calcValue)
                        {
                            return 0;
                        }
                    }
                    return Mathf.FloorToInt(character.furyValue / calcValue);
                case OriginalAttribute.attack:
                    if (originalType == ValueType.Ratio)
                    {
                        // Same reduction as Fury: in Ratio mode the attack result depends only on
                        // originalValue, as long as attack is positive.
                        calcValue = originalValue * character.attack;
                        if (character.attack < calcValue)
                        {
                            return 0;
                        }
                    }
                    return Mathf.FloorToInt(character.attack / calcValue);
                case OriginalAttribute.defence:
                    if (originalType == ValueType.Ratio)
                    {
                        calcValue = originalValue * character.defence;
                        if (character.defence < calcValue)
                        {
                            return 0;
                        }
                    }
                    return Mathf.FloorToInt(character.defence / calcValue);
                // Any other attribute yields zero units; SetOriginal then does nothing and
                // SetTarget applies zero.
                default:
                    break;
            }
            return 0;
        }

        public void SetOriginal(int value)
        {
            if (!cutDown || value == 0)
            {
                return;
            }
            // The cost is originalValue per unit, made negative; in Ratio mode it is then scaled
            // by the same base CalculateOriginal used for the unit.
            var num = originalValue * value;
            num = -num;
            // Example: SP in Ratio mode with originalValue 0.1, 3 units and maxSP 200 gives -0.3 *
            // 200 = -60 SP. Attack and defence sources reach the default branch and are not
            // deducted.
            switch (originalAttr)
            {
                case OriginalAttribute.HP:
                    if (originalType == ValueType.Ratio)
                    {
                        num *= character.maxHP;
                    }
                    character.ChangeHP(num);
                    break;
                case OriginalAttribute.SP:
                    if (originalType == ValueType.Ratio)
                    {
                        num *= character.maxSP;
                    }
                    character.ChangeSP(num, ChangeStatus.RecSPCommon);
                    break;
                case OriginalAttribute.TP:
                    if (originalType == ValueType.Ratio)
                    {
                        num *= character.maxTP;
                    }
                    character.ChangeTP(num, ChangeStatus.RecTPCommon);
                    break;
                case OriginalAttribute.Fury:
                    if (originalType == ValueType.Ratio)
                    {
                        num *= character.furyValue;
                    }
                    character.ChangeFuryValue(num);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns the unit count into an amount, caps it at limitValue, and negates it for Decrease
        /// before applying it. For HP, SP, TP and Fury, Ratio mode multiplies the amount by the
        /// target's current value. Example: targetValue 0.05 with 3 units and limit 0.1 gives 0.15,
        /// capped to 0.1; on HP in Ratio mode with curHP 500 that adds 50.
        /// </summary>
        public void SetTarget(int num)
        {
            var value = targetValue * num;
            // The cap is checked on the unsigned amount, before Decrease makes it negative.
            if (limitValue > 0 && limitValue < value)
            {
                value = limitValue;
            }
            if (targetChangeType == ChangeType.Decrease)
            {
                value = -value;
            }
            switch (targetAttr)
            {
                case TargetAttribute.HP:
                    if (targetType == ValueType.Ratio)
                    {
                        value = character.curHP * value;
                    }
                    character.ChangeHP(value);
                    break;
                case TargetAttribute.SP:
                    if (targetType == ValueType.Ratio)
                    {
                        value = character.curSP * value;
                    }
                    character.ChangeSP(value, ChangeStatus.RecSPCommon);
                    break;
                case TargetAttribute.TP:
                    if (targetType == ValueType.Ratio)
                    {
                        value = character.curTP * value;
                    }
                    character.ChangeTP(value, ChangeStatus.RecTPCommon);
                    break;
                case TargetAttribute.Fury:
                    if (targetType == ValueType.Ratio)
                    {
                        value = character.furyValue * value;
                    }
                    character.ChangeFuryValue(value);
                    break;
                default:
                    // Each remaining enum name is used as a case label in SetEnhancement, so enum
                    // members and labels must be renamed together.
                    var attrName = targetAttr.ToString();
                    SetEnhancement(attrName, value);
                    break;
            }
        }

        /// <summary>
        /// Processed according to the attrName.
        /// example:
        ///     when attrName is critRatioEnhancement, need change the accumulatedEnhancement.critRatioEnhancement
        ///     when attrName is attackEnhancement, need change the accumulatedEnhancement.attackEnhancement
        /// </summary>
        /// <param name="attrName"></param>
        /// <param name="value"></param>
        public void SetEnhancement(string attrName, float value)
        {
            // Attack and defence in Value mode are divided by the current stat to become a ratio;
            // for example, +20 with attack 400 adds 0.05. All other fields take the amount as
            // given, whatever targetType is.
            switch (attrName)
            {
                case "attackEnhancement":
                    if (targetType == ValueType.Value)
                    {
                        value /= character.attack;
                    }
                    accumulatedEnhancement.attackEnhancement += value;
                    break;
                case "defenceEnhancement":
                    if (targetType == ValueType.Value)
                    {
                        value /= character.defence;
                    }
                    accumulatedEnhancement.defenceEnhancement += value;
                    break;
                case "critRatioEnhancement":
                    accumulatedEnhancement.critRatioEnhancement += value;
                    break;
                case "blockRatioEnhancement":
                    accumulatedEnhancement.blockRatioEnhancement += value;
                    break;
                case "damResistEnhancement":
                    accumulatedEnhancement.damResistEnhancement += value;
                    break;
                case "damResistEnhancement2":
                    accumulatedEnhancement.damResistEnhancement2 += value;
                    break;
                case "damBonusEnhancement":
                    accumulatedEnhancement.damBonusEnhancement += value;
                    break;
                case "spRecoveryEnhancement":
                    accumulatedEnhancement.spRecoveryEnhancement += value;
                    break;
                case "hpRecoveryBonusEnhancement":
                    accumulatedEnhancement.hpRecoveryBonusEnhancement += value;
                    break;
                default:
                    break;
            }
            // The whole accumulated set is registered under the status effect's name after every
            // change, including changes that reach the default branch.
            character.RegisterEnhancement(statusEffect.name, accumulatedEnhancement);
        }
    }
}
