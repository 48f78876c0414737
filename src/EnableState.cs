/*
 * Switches collision and rendering on or off at state start, end, or both, for any object and not
 * only characters. With a Character on the FSM's object the switch goes through EnableCollider and
 * EnableRender; otherwise the colliders and renderers of the object and its children are gathered
 * at Init and each has its enabled flag set.
 */
using UnityEngine;
using System;
using AIBehavior;
using ZENVOVIO;

public class EnableState : AnimationBasedState {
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
	
	private Character character;
	private Collider[] colliders;
	private Renderer[] renderers;

	protected override void Init ( AIBehaviors fsm, InitParam param ) {
		base.Init ( fsm, param );
		// Colliders and renderers are fetched only when no Character is found, so for characters
		// Change must take the Character branch.
		if ( !UtilEx.GetComponentAndAssignOnce<Character>( fsm.gameObject, ref character ) ) {
			UtilEx.GetComponentsInChildrenAndAssignOnce<Collider>( fsm.gameObject, ref colliders );
			UtilEx.GetComponentsInChildrenAndAssignOnce<Renderer>( fsm.gameObject, ref renderers );
		}
		if ( changeAtStart ) {
			Change( fsm.gameObject, startOption );
		}
	}

	protected override void StateEnded ( AIBehaviors fsm ) {
		if ( changeAtEnd ) {
			Change( fsm.gameObject, endOption );
		}
		base.StateEnded ( fsm );
	}

	private void Change ( GameObject go, ChangeOption option ) {
		if ( character != null ) {
			if ( option.colliderMode != EnableMode.NoChange ) {
				character.EnableCollider( option.colliderMode == EnableMode.Enable );
			}
			if ( option.rendererMode != EnableMode.NoChange ) {
				character.EnableRender( option.rendererMode == EnableMode.Enable );
			}
		} else {
			if ( option.colliderMode != EnableMode.NoChange ) {
				foreach ( var collider in colliders ) {
					collider.enabled = ( option.colliderMode == EnableMode.Enable );
				}
			}
			if ( option.rendererMode != EnableMode.NoChange ) {
				foreach ( var renderer in renderers ) {
					renderer.enabled = ( option.rendererMode == EnableMode.Enable );
				}
			}
		}
	}
		
}
