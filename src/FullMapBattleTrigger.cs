/*
 * Fires whenever BattleManager reports that the battle is full-map.
 */
using UnityEngine;

public class FullMapBattleTrigger : AIBehavior.BaseTrigger
{
	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		return BattleManager.Instance.isFullMapBattle;
	}
}
