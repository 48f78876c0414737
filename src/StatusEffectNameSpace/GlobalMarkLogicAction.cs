/*
 * Runs each configured global mark action against the chosen character, in array order.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class GlobalMarkLogicAction : LogicActionBase
    {
        public GlobalMarkActionEx[] globalMarkActions;

        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            foreach (GlobalMarkActionEx action in globalMarkActions)
            {
                action.Execute(character);
            }
        }
    }
}
