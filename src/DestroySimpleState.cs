/*
 * Destroys the FSM's whole game object as soon as the state is entered.
 */
using UnityEngine;
using AIBehavior;
using ZENVOVIO;

public class DestroySimpleState : GameObjectBaseState {
	protected override void Init ( AIBehaviors fsm, AIBehavior.BaseState.InitParam param ) {
		base.Init ( fsm, param );
		Destroy( fsm.gameObject );
	}
}
