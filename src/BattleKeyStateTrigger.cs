/*
 * Fires when InputManager reports the configured battle key in the configured state, and only for
 * the local player's active object.
 */
using UnityEngine;

public class BattleKeyStateTrigger : AIBehavior.BaseTrigger
{
	public BattleKeyType battleKeyType = BattleKeyType.Attack;
	public BattleKeyState battleKeyState = BattleKeyState.KeyDown;

	Player player;

	protected override void Init(AIBehavior.AIBehaviors fsm) {
		base.Init(fsm);

		// On a non-Player object this only logs; player stays null and Evaluate returns false.
		if (!fsm.gameObject.GetComponentAndAssignOnce(ref player))
		{
			DebugEx.LogFormatted("{0} is only available to {1}.", GetType(), typeof(Player));
		}
	}

	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
		if (player != null && player.isSelf && player.gameObject.activeSelf)
		{
			return InputManager.Instance.IsBattkeKeyInState(battleKeyType, battleKeyState);
		}

		return false;
	}
}
