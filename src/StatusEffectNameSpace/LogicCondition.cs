/*
 * Serializable condition data checked against a character. LogicCondition dispatches on type to a
 * buff, value or battle check, and None always passes. ValueCondition compares an HP, SP or fury
 * ratio with a target, BuffCondition asks the character about debuffs or blocking, and
 * BattleCondition reads event flags from CheckArgs.
 */
using UnityEngine;
using BehaviorSignal;

namespace StatusEffectNameSpace
{
    /// <summary>
    /// Event flags for BattleCondition; Reset clears them so the same instance can be reused.
    /// </summary>
    public class CheckArgs
    {
        public bool isParried = false;

        public void Reset()
        {
            isParried = false;
        }
    }

    [System.Serializable]
    public class LogicCondition
    {
        public ConditionType type = ConditionType.None;

        public ValueCondition valueCondition;

        public BuffCondition buffCondition;

        public BattleCondition battleCondition;

        /// <summary>
        /// args may be left out; only BattleCondition reads it, and it then fails.
        /// </summary>
        public bool Check(FightableCharacter character, CheckArgs args = null)
        {
            switch (type)
            {
                case ConditionType.None:
                    return true;
                case ConditionType.BuffCondition:
                    return buffCondition.Check(character);
                case ConditionType.ValueCondition:
                    return valueCondition.Check(character);
                case ConditionType.BattleCondition:
                    return battleCondition.Check(character, args);
                default:
                    break;
            }
            // Any type outside the switch fails.
            return false;
        }
    }

    [System.Serializable]
    public class BuffCondition
    {
        public enum Type
        {
            AnyDebuff,
            AnyBlockBuff
        }

        public Type type = Type.AnyDebuff;

        public bool Check(FightableCharacter character)
        {
            switch (type)
            {
                case Type.AnyDebuff:
                    return character.ContainsDebuff();
                case Type.AnyBlockBuff:
                    // AnyBlockBuff is judged by the character's blocked state.
                    return character.IsBlocked();
                default:
                    break;
            }
            return false;
        }
    }

    [System.Serializable]
    public class ValueCondition
    {
        public enum ValueType
        {
            HP,
            SP,
            Fury
        }

        public enum CompareType
        {
            Equal,
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual
        }

        public ValueType valueType = ValueType.HP;
        public CompareType compareType;
        /// <summary>
        /// Compared with the ratio of current to maximum; for example, 0.3 with LessOrEqual passes
        /// at 300 of 1000 HP.
        /// </summary>
        public float targetRatio;

        /// <summary>
        /// When false, every check on a character with zero or less HP fails, whatever the value
        /// type.
        /// </summary>
        public bool checkEvenDying;

        public bool Check(FightableCharacter character)
        {
            if (character.curHP <= 0 && !checkEvenDying)
            {
                return false;
            }

            var ratio = GetCurrentRatio(character);
            switch (compareType)
            {
                case CompareType.Equal:
                    // An exact float comparison, so Equal fits ratios that are reached exactly,
                    // such as 1 at full HP.
                    return ratio == targetRatio;
                case CompareType.Less:
                    return ratio < targetRatio;
                case CompareType.LessOrEqual:
                    return ratio <= targetRatio;
                case CompareType.Greater:
                    return ratio > targetRatio;
                case CompareType.GreaterOrEqual:
                    return ratio >= targetRatio;
                default:
                    break;
            }
            return false;
        }

        public float GetCurrentRatio(FightableCharacter character)
        {
            switch (valueType)
            {
                case ValueType.HP:
                    // The 1f factor makes the division floating point even if the HP fields are
                    // integers.
                    return character.curHP * 1f / character.maxHP;
                case ValueType.SP:
                    return character.curSP * 1f / character.maxSP;
                case ValueType.Fury:
                    // Fury is measured against a fixed 100, the same maximum ChangeFuryLogic uses
                    // for MaxFury.
                    return character.furyValue / 100f;
                default:
                    break;
            }
            return 0;
        }
    }

    [System.Serializable]
    public class BattleCondition
    {
        public enum Type
        {
            OnParried
        }

        public Type type = Type.OnParried;

        public bool Check(FightableCharacter character, CheckArgs args)
        {
            switch (type)
            {
                case Type.OnParried:
                    // Without args, OnParried is always false.
                    return args!=null && args.isParried;
                default:
                    break;
            }
            return false;
        }
    }
}
