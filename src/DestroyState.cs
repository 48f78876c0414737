/*
 * Finishes a character: a fightable one is handed to OnDeadStateEnd and any other is destroyed
 * outright. OnStateEnd waits for the base to finish, while Delay and DisableAndDelay also stop
 * once delayTime elapses, the latter hiding render, collider and shadow at entry.
 */
using UnityEngine;
using AIBehavior;

public class DestroyState : CharacterBaseState {
	public enum ExecutionMode
	{
		OnStateEnd,
		Delay,
		DisableAndDelay,
	}
	
	public ExecutionMode executionMode;
	public float delayTime;

	protected override void Init ( AIBehaviors fsm, InitParam param ) {
		base.Init ( fsm, param );
		if ( executionMode == ExecutionMode.DisableAndDelay ) {
			character.EnableRender( false );
			character.EnableCollider( false );
			character.EnableShadow( false );
		}
	}

	protected override bool PreAction ( AIBehaviors fsm ) {
		if ( !base.PreAction( fsm ) ) {
			return false;
		}
		// Example: delayTime 1.5 in Delay mode finishes at 1.5 s even if the animation is still
		// running.
		if ( executionMode != ExecutionMode.OnStateEnd && stateTime >= delayTime ) {
			return false;
		}
		return true;
	}

	protected override void OnStateFinished ( AIBehaviors fsm ) {	
		base.OnStateFinished( fsm );
		DestroyGameobject( fsm );
	}

	private void DestroyGameobject ( AIBehaviors fsm ) {
		if ( fightableCharacter != null ) {
			fightableCharacter.OnDeadStateEnd();
		} else {
			Destroy( fsm.gameObject );
		}
	}
}
