/*
 * Fires whenever GameStatusManager reports that loading has completed.
 */
using UnityEngine;

public class LoadingCompletedTrigger : AIBehavior.BaseTrigger {

	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
		return GameStatusManager.Instance.isLoadingCompleted;
	}
}
