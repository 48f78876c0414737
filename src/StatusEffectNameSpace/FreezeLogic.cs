/*
 * Locks the character for the duration of the effect and adds this logic's transition rules to the
 * state machine. On finish it unlocks the character and removes those rules. If nextState is set
 * and the character is alive, it then switches to that state.
 */
using UnityEngine;
using AIBehavior;
using System.Collections.Generic;

namespace StatusEffectNameSpace
{
    public class FreezeLogic : CharacterBaseLogic
    {
        public string nextState;
        public TransitionRule[] transitionRules = new TransitionRule[0];

        public override void OnStart()
        {
            fsm.transitionRules.AddRange(transitionRules);
            character.LockCharacter(true);
        }

        public override void OnFinish()
        {
            character.LockCharacter(false);
            foreach (var rule in transitionRules)
            {
                fsm.transitionRules.Remove(rule);
            }
            // A dead character keeps its current state; an empty nextState skips the switch.
            if (!string.IsNullOrEmpty(nextState) && !character.isDead)
            {
                fsm.ChangeActiveStateByName(nextState, null);
            }
        }

        public override bool OnUpdate()
        {
            return true;
        }
    }
}
