/*
 * Adds status effects to the chosen character when its owning status effect fires this action. It
 * either adds every listed name or one name picked at random. Each name then goes through a shared
 * helper that picks between a config-driven buff and a plain status effect.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class AddBuffAction : LogicActionBase
    {
        public enum Mode
        {
            AddAllSpecifiedBuffs,
            AddOneOfSpecifiedBuffs,
        }

        public Mode mode = Mode.AddAllSpecifiedBuffs;
        public string[] buffNames = null;
        public bool loadDataFromConfig = true;

        /// <summary>
        /// Mode picks how many names are used: every entry in turn, or exactly one entry when the
        /// array is non-empty.
        /// </summary>
        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            switch (mode)
            {
                case Mode.AddAllSpecifiedBuffs:
                    foreach (string buffName in buffNames)
                    {
                        AddBuff(character, buffName);
                    }
                    break;
                case Mode.AddOneOfSpecifiedBuffs:
                    if(buffNames.Length > 0)
                    {
                        // Random.Range with int arguments excludes the upper bound, so with three
                        // names the index is 0, 1 or 2; an empty array adds nothing.
                        AddBuff(character, buffNames[Random.Range(0, buffNames.Length)]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Skips null or empty names. When loadDataFromConfig is set and config data exists, it
        /// uses the effect's level and BuffType.None; otherwise it adds the effect by name alone.
        /// Both paths pass the owner object of the owning effect.
        /// </summary>
        void AddBuff(FightableCharacter character, string buffName)
        {
            if (string.IsNullOrEmpty(buffName)) { return; }

            if (loadDataFromConfig && effectData != null)
            {
                character.AddBuff(buffName, effectData.level, BuffType.None, ownerObject);
            }
            else
            {
                character.AddStatusEffect(buffName, ownerObject);
            }
        }
    }
}
