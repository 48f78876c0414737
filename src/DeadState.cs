/*
 * Two death states that, on entry, kill the character silently if still alive, strip status
 * effects, disable collision and stop movement, then run for at least duration seconds.
 * DeadStateEx also sends a Dead event when it is the master and calls OnDeadStateBegin on entry.
 * It also lets the body fall or settle onto ground found by downward raycasts.
 */
using UnityEngine;
using AIBehavior;
using CoCoAction;

public class DeadAttackState : AttackStateAI {
	public float duration;

	protected override void Init ( AIBehaviors fsm, InitParam param ) {
		base.Init ( fsm, param );

		if ( fightableCharacter != null && !fightableCharacter.isDead ) {
			// Skipped when already dead, so no second HP change is made.
			fightableCharacter.ChangeHP ( -fightableCharacter.curHP, null, ChangeStatus.KillSilently );
		}

		character.RemoveAllStatusEffects();
		character.EnableCollider( false );
		moveAgent.Stop();
	}

	protected override bool PreAction ( AIBehaviors fsm ) {
		// Either condition keeps it running, so duration is a minimum: with duration 2 and an
		// animation done at 1.2 seconds, the state lasts until 2.
		return base.PreAction( fsm ) || stateTime < duration;
	}

	protected override void OnStateFinished ( AIBehaviors fsm ) {	
		base.OnStateFinished( fsm );

		if ( fightableCharacter != null ) {
			fightableCharacter.OnDeadStateEnd();
		}
	}
}

public class DeadStateEx : CharacterBaseState {
	public const string rootBoneName = "Bip001";
	public const float fallAcceleration = 10f;
	public static LayerMask fallLayerMask = -1;

	public float duration;
	
	private Transform rootBone;
	private float heightRadius; // Center of "Bip001" to the head or feet.
	private float widthRadius; // Center of "Bip001" to the side (left or right).
	private float fallSpeed;

	protected override void Init ( AIBehaviors fsm, InitParam param ) {
		base.Init ( fsm, param );

		if ( syncAgent.isMaster ) {
			syncAgent.SendReliableEvent( "Dead", name );
		}

		if ( fightableCharacter != null ) {
			if ( !fightableCharacter.isDead ) {
				fightableCharacter.ChangeHP ( -fightableCharacter.curHP, null, ChangeStatus.KillSilently );
			}
			fightableCharacter.OnDeadStateBegin();
		}

		character.RemoveAllStatusEffects();
		character.EnableCollider( false );
		moveAgent.Stop();

		rootBone = fsm.transform.FindChild( rootBoneName );
		if ( rootBone == null ) {
			DebugEx.LogErrorFormatted( "Cannot find root bone [{0}] for dead state of [{1}]", rootBoneName, fsm.gameObject.name );
		}

		CharacterController cc = fsm.GetComponent<CharacterController>();
		if ( cc != null ) {
			// Probe radii are 80% of the controller's half height and radius; a height of 2 and
			// radius of 0.5 give 0.8 and 0.4, the same as the fallback.
			heightRadius = cc.height * 0.5f * 0.8f;
			widthRadius = cc.radius * 0.8f;
		} else {
			heightRadius = 0.8f;
			widthRadius = 0.4f;
		}

		fallSpeed = 0f;
	}

	protected override bool PreAction ( AIBehaviors fsm ) {
		// A negative duration ends the state at once, whatever the base reports.
		if ( duration < 0 ) {
			return false;
		}
		return base.PreAction( fsm ) || stateTime < duration;
	}

	protected override void DoAction ( AIBehaviors fsm ) {
		base.DoAction( fsm );

		if ( !fightableCharacter || !fightableCharacter.canFallOnDead || !rootBone ) {
			return;
		}

		// Probes start at the root bone's horizontal position but the object's own height, offset
		// along the bone's forward axis by heightRadius and its up axis by widthRadius, then cast
		// 1 unit down.
		Vector3 position = fsm.transform.position;
		Vector3 rootBonePos = rootBone.position;
		rootBonePos.y = position.y;
		Vector3 aboveHead = rootBonePos + rootBone.forward * heightRadius;
		Vector3 underFeet = rootBonePos + rootBone.forward * -heightRadius;
		Vector3 aboveLeft = rootBonePos + rootBone.up * widthRadius;
		Vector3 aboveRight = rootBonePos + rootBone.up * -widthRadius;
		if ( !Physics.Raycast( aboveHead, Vector3.down, 1f, fallLayerMask ) && !Physics.Raycast( underFeet, Vector3.down, 1f, fallLayerMask ) && !Physics.Raycast( aboveLeft, Vector3.down, 1f, fallLayerMask ) && !Physics.Raycast( aboveRight, Vector3.down, 1f, fallLayerMask ) ) {
			// Falls only when all four probes miss; speed grows by 10 per second, so after one
			// second the body drops about 10 units per second.
			fallSpeed += fallAcceleration * Time.deltaTime;
			moveAgent.MoveDirectly( Vector3.down * fallSpeed * Time.deltaTime );
			character.EnableShadow( false );
		} else {
			RaycastHit hitInfo;
			// Snaps onto the ground only before any fall has started; fallSpeed is not reset in
			// DoAction, so a body that has fallen is not snapped again. The ray reaches from 1
			// unit above to 1 unit below the object's height.
			if ( fallSpeed == 0f && Physics.Raycast( rootBonePos + Vector3.up, Vector3.down, out hitInfo, 2f, fallLayerMask ) ) {
				position.y = hitInfo.point.y;
				fsm.transform.position = position;
				if ( character.shadow && character.shadow.activeSelf ) {
					character.ResetShadowPosition( hitInfo.point );
				}
			}
		}
	}

	protected override void OnStateFinished ( AIBehaviors fsm ) {	
		base.OnStateFinished( fsm );

		if ( fightableCharacter != null ) {
			fightableCharacter.OnDeadStateEnd();
		}
	}
}
