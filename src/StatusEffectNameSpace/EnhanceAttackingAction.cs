/*
 * Pushes a configured attack enhancement onto the chosen character each time it runs. When config
 * data exists, the enhancement is first filled from that data during Init.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class EnhanceAttackingAction : LogicActionBase
    {
        public CharacterEnhancement enhancement;

        protected override void Init(FightableCharacter character)
        {
            base.Init(character);
            if (effectData != null)
            {
                // This runs once, at init, so every later Execute reuses the same filled
                // enhancement.
                enhancement.From(effectData, character);
            }
        }

        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            character.AddAttackingEnhancement(enhancement);
        }
    }
}
