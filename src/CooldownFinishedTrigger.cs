/*
 * Fires when the observed state's cooldown has finished; an unset or non-cooldown observed state
 * always fires.
 */
using UnityEngine;

public class CooldownFinishedTrigger : AIBehavior.BaseTrigger
{
	public AIBehavior.BaseState observingState;
	
	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
        var state = observingState as CooldownBaseState;
        if (state == null)
        {
            return true;
        }

        return state.CooldownFinished();
	}
}
