/*
 * Fires while stage time is in [minTimeInclusive, maxTimeExclusive), never at or below zero even
 * with a minimum of 0.
 */
using UnityEngine;

public class StageTimeTrigger : AIBehavior.BaseTrigger
{
	public float minTimeInclusive;
	public float maxTimeExclusive;

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		var stageTime = BattleManager.Instance.stageTime;
		return stageTime > 0 && stageTime >= minTimeInclusive && stageTime < maxTimeExclusive;
	}
}
