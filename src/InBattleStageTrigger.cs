/*
 * Fires whenever BattleManager reports being in a battle stage.
 */
using UnityEngine;

public class InBattleStageTrigger : AIBehavior.BaseTrigger
{
	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
        return BattleManager.Instance.IsInBattleStage();
	}
}
