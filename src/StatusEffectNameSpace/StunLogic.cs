/*
 * Forces the character's state machine into a named state and adds extra transition rules while
 * the logic runs. It removes those rules again on finish. OnUpdate always reports that the logic
 * should keep running.
 */
using UnityEngine;
using AIBehavior;


namespace StatusEffectNameSpace
{
    public class StunLogic : CharacterBaseLogic
    {
        public string stunState;
        public TransitionRule[] transitionRules = new TransitionRule[0];

        public override void OnStart()
        {
            fsm.ChangeActiveStateByName(stunState);
            // The same rule objects are removed in OnFinish, so this array must not be reassigned
            // while the logic is active.
            fsm.transitionRules.AddRange(transitionRules);
        }
        public override void OnFinish()
        {
            foreach (TransitionRule tr in transitionRules)
            {
                // List.Remove drops the first matching reference, so each added rule is removed
                // once.
                fsm.transitionRules.Remove(tr);
            }
        }

        public override bool OnUpdate()
        {
            return true;
        }

    }
}
