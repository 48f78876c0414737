/*
 * Changes one attribute (HP, SP, TP or fury) of the chosen character by either a flat amount or a
 * ratio of a chosen source value. Init runs after the owning effect is attached and may replace
 * the serialized value with one from config. Execute computes the change and routes it to the
 * character's matching change method. HP losses first pass through bonus and per-effect efficiency
 * multipliers, unless defence is ignored.
 */
using System;
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class ChangeAttrAction : LogicActionBase
    {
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

        public enum ValueSource
        {
            Current,
            Max,
            Damage,
            ActualDamage,
            AttackerAttack,
        }

        public AttrName attrName = AttrName.HP;
        public ValueType valueType = ValueType.Ratio;
        public ValueSource valueSource = ValueSource.Current;
        public float value = 0;
        public bool ignoreDefence = false;

        /// <summary>
        /// Must run through HandleInit so that effectData can reach the owning status effect before
        /// InitValue reads it.
        /// </summary>
        protected override void Init(FightableCharacter character)
        {
            base.Init(character);
            InitValue();
        }

        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            switch (attrName)
            {
                case AttrName.HP:
                    float hpChange = GetChange(character.curHP, character.maxHP, args);
                    // Only a negative change that respects defence takes this path. A zero or
                    // positive change, and any change with ignoreDefence set, goes straight to
                    // ChangeHP.
                    if (hpChange < 0f && !ignoreDefence) // reduce hp
                    {
                        // Factors are clamped at zero, so the loss can shrink to nothing but never
                        // turn into a heal. For example, -100 with a 0.2 bonus becomes -120, and a
                        // bonus of -1.5 gives a factor of 0.
                        hpChange *= Mathf.Max(0f, 1f + (float)character.enhancement.buffDamBonusEnhancement);
                        DamBuffData damF = character.GetBuffDamStatusEffectOnAttack();
                        for(int i = 0; i < damF.damDataMap.Count; i++)
                        {
                            DamBuffNodeData damNode = damF.damDataMap[i];
                            // Only the first node whose statusName matches this effect's name
                            // applies. With efficiency -0.5, -120 becomes -60.
                            if (statusEffect.name == damNode.statusName)
                            {
                                hpChange *= Mathf.Max(0f, 1f + (float)damNode.efficiency);
                                break;
                            }
                        }
                        
                        character.ChangeHPDefensively(hpChange, null);
                    }
                    else
                    {
                        character.ChangeHP(hpChange,null);
                    }
                    break;
                case AttrName.SP:
                    float spChange = GetChange(character.curSP, character.maxSP, args);
                    // The sign of the change picks the ChangeStatus tag, so a zero change is
                    // tagged as recovery.
                    if (spChange < 0f) // reduce sp
                    {
                        character.ChangeSP(spChange, ChangeStatus.DamSPCommon);
                    }
                    else
                    {
                        character.ChangeSP(spChange, ChangeStatus.RecSPCommon);
                    }
                    break;
                case AttrName.TP:
                    // TP and fury changes are passed through whatever their sign, with no defence
                    // or bonus scaling.
                    character.ChangeTP(GetChange(character.curTP, character.maxTP, args), ChangeStatus.RecTPCommon);
                    break;
                case AttrName.Fury:
                    character.ChangeFuryValue(GetChange(character.furyValue, FightableCharacter.MAX_FURY_VALUE, args));
                    break;
            }
        }

        /// <summary>
        /// When config data exists, it overwrites the serialized value with the config field for
        /// the selected attribute. Without config data, the serialized value stays as it was.
        /// </summary>
        public void InitValue()
        {
            if (effectData == null) { return; }//处理参数代码map表
            switch (attrName)
            {
                case AttrName.HP:
                    value = (float)effectData.attrActValueHP;
                    break;
                case AttrName.SP:
                    value = (float)effectData.attrActValueSP;
                    break;
                case AttrName.TP:
                    value = (float)effectData.attrActValueTP;
                    break;
                case AttrName.Fury:
                    value = (float)effectData.attrActValueFury;
                    break;
                default:
 
                    break;
            }
        }

        /// <summary>
        /// In Ratio mode the result is source times value. For example, Max as the source with
        /// maxHP 1000 and value -0.1 gives -100. In Value mode the source is ignored and value is
        /// returned as is.
        /// </summary>
        float GetChange(float curVal, float maxVal, ActionArgs args)
        {
            if (valueType == ValueType.Ratio)
            {
                float source = GetSource(curVal, maxVal, args);
                return source * value;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Current and Max come from the character, while the three damage sources come from the
        /// action arguments filled by the triggering event. Any other enum value yields 0, which
        /// makes a ratio change zero.
        /// </summary>
        float GetSource(float curVal, float maxVal, ActionArgs args)
        {
            switch (valueSource)
            {
                case ValueSource.Current:
                    return curVal;
                case ValueSource.Max:
                    return maxVal;
                case ValueSource.Damage:
                    return args.damage;
                case ValueSource.ActualDamage:
                    return args.actualDamage;
                case ValueSource.AttackerAttack:
                    return args.attackerAttack;
            }
            return 0;
        }
    }
}
