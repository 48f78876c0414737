/*
 * Gives the character the status flags in statusMask for the life of the effect: they are added on
 * start and the same mask is removed on finish.
 */
using UnityEngine;
using BehaviorSignal;

namespace StatusEffectNameSpace
{
    public class CharacterStatusLogic : CharacterBaseLogic
    {
        [EnumFlag]
        public CharacterStatusMask statusMask;

        public override void OnStart()
        {
            character.AddStatus(statusMask);
        }

        public override void OnFinish()
        {
            character.RemoveStatus(statusMask);
        }

        public override bool OnUpdate()
        {
            return true;
        }
    }
}
