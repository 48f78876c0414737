/*
 * Fires whenever BattleManager reports that the boss stage is active.
 */
using UnityEngine;

public class BossStageTrigger : AIBehavior.BaseTrigger
{
	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
        return BattleManager.Instance.isInBossStage;
	}
}
