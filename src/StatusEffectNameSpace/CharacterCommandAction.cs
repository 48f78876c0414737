/*
 * Forwards the configured command to the chosen character, but only when the command reports
 * itself valid.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    // 通知角色执行指定的行为
    public class CharacterCommandAction : LogicActionBase
    {
        public CharacterCommand command;

        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            if (command.IsValid)
            {
                character.SendCharacterCommand(command);
            }
        }
    }
}
