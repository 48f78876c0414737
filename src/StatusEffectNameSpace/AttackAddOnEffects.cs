/*
 * Adds status effects to the other side of an attack. OnStart hooks OnAttacking to the owner's
 * onAttacking event, and OnFinish unhooks it, so the two calls must stay paired. On each attack,
 * OnAttacking checks the condition, the attack type and the chance, then applies one random entry
 * or all entries of addOnEffects to context.character.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class AttackAddOnEffects : CharacterBaseLogic 
    {
        public enum Option
        {
            RandomEffect = 0,
            AllEffects,
        }

        public LogicCondition condition;
        public AttackType attackType;
        public float triggerRatio;
        public Option option;
        public string[] addOnEffects;

        public override void OnStart()
        {
            // When effect data is present, its triggerRatio replaces the value set in the
            // inspector.
            if (statusEffect.effectData != null) {
                triggerRatio = (float)statusEffect.effectData.triggerRatio;
            }
            character.onAttacking += this.OnAttacking;
        }

        public override void OnFinish()
        {
            character.onAttacking -= this.OnAttacking;
        }

        public override bool OnUpdate()
        {
            return true;
        }

        public override bool IsAvailable()
        {
            return base.IsAvailable() && condition.Check(character, null);
        }

        public void OnAttacking(FightContext context)
        {
            if (!condition.Check(character, null))
            {
                return;
            }
           
            // The hit is ignored unless its attack type matches exactly and it has a target
            // character.
            if (context.attackType != attackType || context.character == null)
            {
                return;
            }
            
            if (MathHelper.TestRatio(triggerRatio))
            {
                if (option == Option.RandomEffect)
                {
                    if (addOnEffects.Length > 0)
                    {
                        // Integer Random.Range leaves out the upper bound, so the index falls
                        // between 0 and Length - 1. The owner's GameObject is passed as the
                        // source.
                        context.character.AddStatusEffect(addOnEffects[Random.Range(0, addOnEffects.Length)], character.gameObject);
                    }
                }
                else {
                    foreach (string item in addOnEffects)
                    {
                        context.character.AddStatusEffect(item, character.gameObject);
                    }
                }
            }
        }
    }
}
