/*
 * Removes status effects from the chosen character in one of four modes. It can remove every named
 * effect, all debuffs, one randomly chosen named effect that the character actually has, or every
 * effect carrying any of the given tags. The random mode collects candidates in a static scratch
 * list that all instances share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class RemoveBuffAction : LogicActionBase
    {
        public enum Mode
        {
            RemoveSpecifiedBuffs,
            RemoveAllDebuffs,
            RemoveOneOfSpecifiedBuffs,
            RemoveAllBuffsByTag,
        }

        public Mode mode = Mode.RemoveSpecifiedBuffs;
        public string[] buffNames;
        public string[] buffTags;

        /// <summary>
        /// Static, so every instance uses the same list. It must be empty on entry and is cleared
        /// after each use in RemoveOneOfSpecifiedBuffs.
        /// </summary>
        static List<string> ownedBuffs = new List<string>();

        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            switch (mode)
            {
                case Mode.RemoveSpecifiedBuffs:
                    // Each listed name is passed on whether or not the character has it.
                    foreach (string name in buffNames)
                    {
                        character.RemoveStatusEffect(name, false);
                    }
                    break;
                case Mode.RemoveAllDebuffs:
                    character.RemoveAllDebuffs(false);
                    break;
                case Mode.RemoveOneOfSpecifiedBuffs:
                    // Only names the character currently has become candidates. A name listed
                    // twice is added twice, which doubles its chance of being picked.
                    foreach (string name in buffNames)
                    {
                        if (character.ContainsStatusEffect(name))
                        {
                            ownedBuffs.Add(name);
                        }
                    }
                    // When nothing matched, the list was never filled, so skipping Clear leaves it
                    // empty for the next call.
                    if (ownedBuffs.Count > 0)
                    {
                        if (ownedBuffs.Count == 1)
                        {
                            character.RemoveStatusEffect(ownedBuffs[0], false);
                        }
                        else
                        {
                            // Random.Range with ints excludes the upper bound, so every collected
                            // index can be chosen.
                            character.RemoveStatusEffect(ownedBuffs[UnityEngine.Random.Range(0, ownedBuffs.Count)], false);
                        }
                        ownedBuffs.Clear();
                    }
                    break;
                case Mode.RemoveAllBuffsByTag:
                    foreach(string tag in buffTags)
                    {
                        character.RemoveBuffs(tag);
                    }
                    break;
            }
        }
    }
}
