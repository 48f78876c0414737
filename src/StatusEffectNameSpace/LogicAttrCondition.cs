/*
 * Tests one attribute of a character (HP, SP, TP or fury) against a threshold. The attribute is
 * used either as a raw value or as a fraction of its maximum. In Interval mode, the instance
 * remembers the previous reading and compares the drop since that reading instead of the level. As
 * with the actions, Init runs after the owning effect is bound and may take the threshold from
 * config.
 */
using System;
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class LogicAttrCondition : LogicConditionBase
    {
        public enum CompareType
        {
            Equal,
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual,
        }

        public enum AttrName
        {
            HP,
            SP,
            TP,
            Fury,
        }

        public enum ValueType
        {
            Ratio,
            Value,
        }

        public enum AttrValue
        {
            Current,
            Max,
        }

        public enum ConditionType
        {
            Once,
            Interval,
        }


        public CompareType compareType = CompareType.Equal;
        public AttrName attrName = AttrName.HP;
        public AttrValue attrValue = AttrValue.Current;
        public ValueType valueType = ValueType.Ratio;
        public float value = 0;
        public bool checkEvenDying = false;

        public bool CompareWithRaise = false;

        public ConditionType conditionType = ConditionType.Once;

        /// <summary>
        /// Last reading, kept between Evaluate calls in Interval mode; a value of 0 or below means
        /// no reading has been stored yet.
        /// </summary>
        float beforeValue = 0f;

        public override bool canInvertResult
        {
            get
            {
                return false;
            }
        }

        protected override void Init(FightableCharacter character)
        {
            base.Init(character);
            InitValue();
        }

        /// <summary>
        /// A character with curHP at or below 0 fails the test unless checkEvenDying is set. This
        /// runs before the attribute choice, so it also applies to SP, TP and fury checks.
        /// </summary>
        public override bool Evaluate(FightableCharacter character, ConditionArgs args)
        {
            if (character.curHP <= 0 && !checkEvenDying)
            {
                return false;
            }
            switch (attrName)
            {
                case AttrName.HP:
                    return Check(character.curHP, character.maxHP);
                case AttrName.SP:
                    return Check(character.curSP, character.maxSP);
                case AttrName.TP:
                    return Check(character.curTP, character.maxTP);
                case AttrName.Fury:
                    return Check(character.furyValue, FightableCharacter.MAX_FURY_VALUE);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Replaces the serialized threshold with the config field matching attrName, and only when
        /// config data exists.
        /// </summary>
        public void InitValue()
        {
            if (effectData == null) { return; }
            switch (attrName)
            {
                case AttrName.HP:
                    value = (float)effectData.attrConValueHP;
                    break;
                case AttrName.SP:
                    value = (float)effectData.attrConValueSP;
                    break;
                case AttrName.TP:
                    value = (float)effectData.attrConValueTP;
                    break;
                case AttrName.Fury:
                    value = (float)effectData.attrConValueFury;
                    break;
                default:
                    
                    break;
            }
        }

        /// <summary>
        /// attrValue chooses current or max. Ratio mode always divides by maxVal, even when the max
        /// itself is being compared.
        /// </summary>
        public bool Check(float curVal, float maxVal)
        {
            float attrVal = attrValue == AttrValue.Current ? curVal : maxVal;
            if (conditionType == ConditionType.Interval)
            {
                // The first reading only stores the value and fails. Any later reading at or below
                // 0 also re-seeds the stored value on the next call.
                if (beforeValue <= 0)
                {
                    beforeValue = attrVal;
                    return false;
                }
                else
                {
                    // temp is the drop since the previous reading, so 800 then 650 gives 150. A
                    // rise or no change fails unless CompareWithRaise is set. With maxHP 1000,
                    // Ratio mode turns 150 into 0.15, and GreaterOrEqual 0.1 then passes.
                    float temp = beforeValue - attrVal;
                    beforeValue = attrVal;
                    attrVal = temp;
                    if (attrVal <= 0 && !CompareWithRaise)
                    {
                        return false;
                    }
                }
            }
            if (valueType == ValueType.Ratio)
            {
                attrVal = attrVal / maxVal;
            }
            switch (compareType)
            {
                case CompareType.Equal:
                    // Equal compares floats exactly, so ratio thresholds rarely match after a
                    // division.
                    return attrVal == value;
                case CompareType.Less:
                    return attrVal < value;
                case CompareType.LessOrEqual:
                    return attrVal <= value;
                case CompareType.Greater:
                    return attrVal > value;
                case CompareType.GreaterOrEqual:
                    return attrVal >= value;
            }
            return false;
        }
    }
}
