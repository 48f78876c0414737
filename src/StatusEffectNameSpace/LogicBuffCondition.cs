/*
 * A condition that checks a character's status effects in one of five ways chosen by checkType. It
 * can test for any debuff, any action-blocking effect, any or all names in specifiedBuffs, or
 * whether any timesBuff entry has reached its stack count. Evaluate hands the first two cases to
 * the character and the rest to two helpers. A checkType outside the enum returns false. The args
 * parameter is not read.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class LogicBuffCondition : LogicConditionBase 
    {
        public enum CheckType 
        { 
            OwnsAnyDebuff = 0,       // 任一debuff
            OwnsAnyBlockBuff,        // 行动阻断类
            OwnsAnySpecifiedBuff,    // 任一指定buff
            OwnsAllSpecifiedBuffs,   // 所有指定buff
            OwnsBuffTimesCheck
        }

        public CheckType checkType;
        public string[] specifiedBuffs;
        /// <summary>
        /// Pairs a buff name with the minimum stack count CheckBuffTimes requires.
        /// </summary>
        [System.Serializable]
        public class BuffElemet
        {
            public string buffName;
            public int buffTimes;

        }
        public BuffElemet[] timesBuff;
        public override bool Evaluate(FightableCharacter character, ConditionArgs args) 
        {
            switch (checkType)
            {
                case CheckType.OwnsAnyDebuff:
                    return character.ContainsDebuff();

                case CheckType.OwnsAnyBlockBuff:
                    return character.IsBlocked();

                case CheckType.OwnsAnySpecifiedBuff:
                    return CheckSpecifiedBuffs(character, true);

                case CheckType.OwnsAllSpecifiedBuffs:
                    return CheckSpecifiedBuffs(character, false);
                case CheckType.OwnsBuffTimesCheck:
                    return CheckBuffTimes(character);
                default:
                    break;
            }
            return false;
        }

        private bool CheckSpecifiedBuffs(FightableCharacter character, bool any)
        {
            // An empty list passes in both modes.
            if (specifiedBuffs.Length == 0)
            {
                return true;
            }

            // Any-mode returns at the first match and all-mode at the first miss. For example,
            // with [A, B] and only B present, any-mode returns true at B and all-mode returns
            // false at A.
            foreach (var buffName in specifiedBuffs)
            {
                var result = character.ContainsStatusEffect(buffName);
                if (any)
                {
                    if (result)
                    {
                        return true;
                    }
                }
                else if (!result)
                {
                    return false;
                }
            }

            // Reaching here means any-mode found no match (false) or all-mode found every name
            // (true).
            return any ? false : true;
        }
        /// <summary>
        /// 判断BUFF叠加层数
        /// </summary>
        private bool CheckBuffTimes(FightableCharacter character)
        {
            // As with specifiedBuffs, an empty timesBuff passes.
            if (timesBuff.Length == 0)
            {
                return true;
            }
            foreach (var buffName in timesBuff)
            {
                StatusEffect buff = character.GetStatusEffect(buffName.buffName);
                // One entry is enough. For example, entry (X, 3) passes when X has 3 or more
                // stacks, and a buff the character lacks simply fails its entry.
                if (buff != null && buff.accumulatedTimes >= buffName.buffTimes)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
