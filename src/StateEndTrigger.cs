/*
 * Fires when the current state is a GameObjectBaseState that reports itself finished.
 */
using UnityEngine;

public class StateEndTrigger : AIBehavior.BaseTrigger {
	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
		var state = fsm.currentState as GameObjectBaseState;
		return state != null && state.isFinished;
	}
}
