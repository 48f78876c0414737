/*
 * Base for status-effect logic that acts on a FightableCharacter. Setup finds the affected
 * character on the object and the maker from the effect. Both Setup and IsAvailable reject a
 * missing or dead character.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public abstract class CharacterBaseLogic : BaseSubLogic
    {
        protected FightableCharacter character;
        protected FightableCharacter maker;

        public override bool Setup(GameObject go, StatusEffect effect)
        {
            if (!base.Setup(go, effect))
            {
                return false;
            }
            character = go.GetComponent<FightableCharacter>();
            // maker stays null when the effect has no maker or the maker has no
            // FightableCharacter, so subclasses must allow for a null maker.
            maker = effect.maker ? effect.maker.GetComponent<FightableCharacter>() : null;
            return (character != null) && (!character.isDead);
        }

        public override bool IsAvailable()
        {
            // Checked again after Setup, so a character that dies later makes the logic
            // unavailable.
            return base.IsAvailable() && character && !character.isDead;
        }      
    }
}
