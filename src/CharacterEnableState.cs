/*
 * Switches the character's colliders and rendering on or off when the state starts, ends, or both,
 * with each option field choosing enable, disable or no change independently.
 */
using UnityEngine;
using System;
using AIBehavior;
using ZENVOVIO;

public class CharacterEnableState : CharacterBaseState {
	public enum EnableMode
	{
		NoChange,
		Enable,
		Disable,
	}
	
	[Serializable]
	public class ChangeOption {
		public EnableMode colliderMode;
		public EnableMode rendererMode;
	}

	public bool changeAtStart;
	public ChangeOption startOption;
	public bool changeAtEnd;
	public ChangeOption endOption;

	protected override void Init ( AIBehaviors fsm, InitParam param ) {
		base.Init ( fsm, param );
		if ( changeAtStart ) {
			Change( fsm.gameObject, startOption );
		}
	}

	protected override void StateEnded ( AIBehaviors fsm ) {
		// Applied before base.StateEnded, so the change lands before the base teardown and
		// cooldown run.
		if ( changeAtEnd ) {
			Change( fsm.gameObject, endOption );
		}
		base.StateEnded ( fsm );
	}

	private void Change ( GameObject go, ChangeOption option ) {
		if ( option.colliderMode != EnableMode.NoChange ) {
			character.EnableCollider( option.colliderMode == EnableMode.Enable );
		}
		if ( option.rendererMode != EnableMode.NoChange ) {
			character.EnableRender( option.rendererMode == EnableMode.Enable );
		}
	}
}
