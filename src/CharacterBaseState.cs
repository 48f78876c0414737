/*
 * Base for character AI states that bind to the Character on the FSM's game object and drive
 * frame-timed effects from the animation. Init applies speed, shadow and base-FX settings and
 * plays any state text dialogue or skill sound. Each DoAction steps invincibility,
 * attack-detection ignoring, curve movement, 3D dialogue, character commands, global actions and
 * global marks in that order. StateEnded undoes the shadow, base-FX, status and invincibility
 * changes, while cooldown gating comes from CooldownBaseState.
 */
using System;
using UnityEngine;
using AIBehavior;
using CoCoAction;

public abstract class CharacterBaseState : CooldownBaseState {
	/// <summary>
	/// Frame window during which the character ignores attack detection; endFrame counts only when
	/// above beginFrame, otherwise the status is cleared at state end.
	/// </summary>
	[Serializable]
	public class IgnoreAttackDetectionInfo {
		public int beginFrame;
		public int endFrame;
	}

	[Serializable]
	public class CharacterCommandContext {
		public CharacterCommand command;
		public int delayFrame;
	}

	[Serializable]
	public class Diagloue3DInfo {
		public string dialogueID;
		public int delayFrame;
		public Dialogue3DOptions options;

		/// <summary>
		/// A valid 3D dialogue also suppresses the state text dialogue in
		/// TryTriggerStateTextDialogue.
		/// </summary>
		public bool isValid { get { return !string.IsNullOrEmpty( dialogueID ); } }
	}

	/// <summary>
	/// Same window rule as IgnoreAttackDetectionInfo: an endFrame not above startFrame leaves the
	/// override in place until StateEnded restores it.
	/// </summary>
	[Serializable]
	public class InvincibleFrameInfo {
		public int startFrame;
		public int endFrame;
	}

	[Serializable]
	public class ChangeBaseFXStatus {
		public enum Mode {
			None,
			Enabled,
			Disabled,
		}

		public Mode modeOnStart;
		public Mode modeOnEnd;
	}

	/// <summary>
	/// Applied only when overrideInvincibleStatus is set, from invincibleFrameInfo.startFrame on.
	/// </summary>
	[EnumFlag]
	public InvincibleStatusMask invincibleStatus;
	public InvincibleFrameInfo invincibleFrameInfo;
	public bool overrideInvincibleStatus;

	public string curveID;
	public bool lookToCurveDirOnEnd;
	public bool disableShadow;

	public Diagloue3DInfo dialogue3D;
	public CharacterCommandContext[] characterCommands;
	public IgnoreAttackDetectionInfo[] ignoreAttackDetectionInfos;
	public ChangeBaseFXStatus changeBaseFXStatus;

	/// <summary>
	/// Gates startGlobalAction, stopGlobalAction and the unregister in BeforeSwitchState;
	/// globalMarkActions run regardless.
	/// </summary>
	public bool enableGlobalAction = false;
	public StartGlobalAction startGlobalAction;
	public StopGlobalAction stopGlobalAction;
	public GlobalMarkAction[] globalMarkActions;

	public bool isRidingState = false;
	public string overridedRidingStateName;

	protected Character character;
	protected FightableCharacter fightableCharacter;
	protected AnimCurveManager curveMgr;
	/// <summary>
	/// Serialized movementSpeed captured in Awake, so each Init scales from the authored value
	/// instead of compounding the previous adjustment.
	/// </summary>
	protected float originMoveSpeed;
	/// <summary>
	/// Last non-zero curve step, in the FSM's local space since StateEnded passes it through
	/// TransformDirection; zero means no curve motion happened.
	/// </summary>
	private Vector3 lastCurveDir;

	/// <summary>
	/// On a sync slave triggers are disabled and missing animations are not logged; without a
	/// Character triggers stay on and logging is on.
	/// </summary>
	protected override bool disableTriggers { get { return character ? character.syncAgent.isSlave : false; } }
	protected override bool logOnMissAnim { get { return character ? !character.syncAgent.isSlave : true; } }

	public virtual bool syncOnDirChange { get { return false; } }
	public virtual bool syncOnPosChange { get { return false; } }
	public virtual bool allowMandatorySync { get { return false; } }

	protected CharacterMoveAgent moveAgent { get { return character.moveAgent; } }
	protected CharacterSyncAgent syncAgent { get { return character.syncAgent; } }
	protected StatusController statusController { get { return character.statusController; } }

	protected override void Awake () {
		base.Awake ();
		originMoveSpeed = movementSpeed;
	}

	protected override void Init ( AIBehaviors fsm, InitParam param ) {
		base.Init ( fsm, param );

		// Without a Character the rest of setup is skipped, and PreAction then reports false.
		if ( !UtilEx.GetComponentAndAssignOnce<Character>( fsm.gameObject, ref character ) ) {
			DebugEx.LogErrorFormatted( "{0} is needed for {1} of game object [{2}]", typeof( Character ), GetType(), fsm.gameObject.name );
			return;
		}

		UtilEx.GetComponentAndAssignOnce<AnimCurveManager>( fsm.gameObject, ref curveMgr );
		// Only fightable characters get invincibility, attack-detection ignoring, base FXs and
		// adjusted speed; their first window check runs here on entry, before any DoAction.
		fightableCharacter = character as FightableCharacter;
		if ( fightableCharacter != null ) {
			UpdateInvincible();
			UpdateIgnoreAttackDetectionInfos();
		}
		if ( disableShadow ) {
			character.EnableShadow( false );
		}

		UpdateBaseFXStatus( changeBaseFXStatus.modeOnStart );
		// Example: an authored speed of 4 goes through GetAdjustedMoveSpeed on each entry, and the
		// result is pushed to the Character along with rotationSpeed.
		movementSpeed = GetRealTimeSpeed();
		character.movementSpeed = movementSpeed;
		character.rotationSpeed = rotationSpeed;
		// Cleared per entry so StateEnded never turns toward a direction left over from an earlier
		// run.
		lastCurveDir = Vector3.zero;

		TryTriggerStateTextDialogue();
		TryTriggerStateSkillSound();
	}

	protected override void StateEnded ( AIBehaviors fsm ) {
		UpdateBaseFXStatus( changeBaseFXStatus.modeOnEnd );
		if ( disableShadow ) {
			character.EnableShadow( true );
		}
		// Removes the attack-detection status even if an end frame already did, covering windows
		// whose end was never reached.
		if ( fightableCharacter != null ) {
			fightableCharacter.RemoveStatus( CharacterStatusMask.IgnoreAttackDetection );
			if ( overrideInvincibleStatus ) {
				fightableCharacter.RestoreInvinbleStatus();
			}
		}
		// Turns the character to face the last curve step, converted from local to world space.
		if ( lookToCurveDirOnEnd && lastCurveDir != Vector3.zero ) {
			moveAgent.LookTo( fsm.transform.TransformDirection( lastCurveDir ) );
		}

		syncAgent.enableAutoDetect = true;
		base.StateEnded ( fsm );
	}

	protected override bool PreAction ( AIBehaviors fsm ) {
		return base.PreAction( fsm ) && character != null;
	}

	protected override void DoAction ( AIBehaviors fsm ) {
		base.DoAction( fsm );

		UpdateInvincible();
		UpdateIgnoreAttackDetectionInfos();
		MoveByCurve();
		ShowDialogue3D();
		SendCharacterCommmands();
		UpdateGlobalAction();
		UpdateGlobalMarkActions();
	}

	protected override void OnStateFinished ( AIBehaviors fsm ) {	
		base.OnStateFinished( fsm );
	}

	protected virtual float GetRealTimeSpeed() {
		return fightableCharacter ? fightableCharacter.GetAdjustedMoveSpeed( originMoveSpeed ) : originMoveSpeed;
	}

	private void UpdateBaseFXStatus ( ChangeBaseFXStatus.Mode mode ) {
		if ( fightableCharacter && mode != ChangeBaseFXStatus.Mode.None ) {
			fightableCharacter.EnableBaseFXs( mode == ChangeBaseFXStatus.Mode.Enabled );
		}
	}

	protected bool IsCurveValid() {
		return curveMgr != null && !string.IsNullOrEmpty( curveID );
	}

	protected virtual void MoveByCurve () {
		// A slave copy of a state that syncs position changes skips local curve movement.
		if ( syncAgent.isSlave && syncOnPosChange ) {
			return;
		}
		if ( !IsCurveValid() ) {
			return;
		}

		Vector3 deltaMove;
		// The curve's displacement between the previous and current animation times is applied
		// relative to the character; a zero step leaves lastCurveDir unchanged.
		if ( curveMgr.GetDeltaMoveByFrame( curveID, prevAnimTime, curAnimTime, animFrameRate, out deltaMove ) ) {
			if ( deltaMove != Vector3.zero ) {
				moveAgent.MoveRelatively( deltaMove );
				lastCurveDir = deltaMove;
			}
		}
	}

	// The state name is used for context here.
	// Because states will be selected according to the context.
	// So text dialogues are also considered as states.
	private void TryTriggerStateTextDialogue() {
		// The text dialogue stands in for a configured 3D dialogue, so it is skipped when
		// dialogue3D is valid.
		if ( dialogue3D.isValid ) {
			return;
		}

		string text = character.GetStateDialogueText( name );
		if ( !string.IsNullOrEmpty( text ) && GameGlobalSettings.Instance.CanTriggerStateTextDialogue( name ) ) {
			character.OpenDialogue3DWithText( text, false );
		}
	}

	private void TryTriggerStateSkillSound() {
		if ( character == null ) {
			return;
		}

		string skillSound = character.GetStateSkillSound( name );
		if ( !string.IsNullOrEmpty( skillSound ) ) {
			GameObject sourceGO = character.gameObject;
			if ( sourceGO ) {
				StateSkillSound skillSoundComp = CommonExtern.AddComponentSafe<StateSkillSound>( sourceGO );
				if ( skillSoundComp != null ) {
					skillSoundComp.PlayeSound( character, skillSound );
				}
			}
		}
	}

	private void ShowDialogue3D () {
		if ( dialogue3D.isValid && IsFrameJustMatched( dialogue3D.delayFrame ) ) {
			character.OpenDiagloue3D( dialogue3D.dialogueID, dialogue3D.options );
		}
	}

	private void SendCharacterCommmands () {
		// Each entry fires once when the animation crosses its delayFrame: with delayFrame 10,
		// prev 8 and cur 11 it sends even though frame 10 was skipped, and the next update
		// starting at 11 does not repeat it. Null entries are skipped.
		foreach ( var ctx in characterCommands ) {
			if ( ctx == null ) {
				continue;
			}
			// NOTE!!!
			// Need to check "IsValid" first, before "curAnimFrame >= ctx.delayFrame && prevAnimFrame < ctx.delayFrame"
			// Because command could be changed according to controlled character. 
			// And then the frame (e.g. prevAnimFrame) could not be equal to (ctx.delayFrame - 1) right before command matches the current controlled character.
			if ( ctx.command.IsValid && curAnimFrame >= ctx.delayFrame && prevAnimFrame < ctx.delayFrame ) {
				character.SendCharacterCommand( ctx.command );
			}
		}
	}

	/// <summary>
	/// Both overloads return null for non-fightable characters; this one passes a null predicate,
	/// and the defaults search any distance for the closest opponent.
	/// </summary>
	protected FightableCharacter FindOpponent ( float radius = float.MaxValue, CharacterFindMode mode = CharacterFindMode.Closest ) {
		return FindOpponent( null, radius, mode );
	}

	protected FightableCharacter FindOpponent ( Predicate<FightableCharacter> predicate, float radius = float.MaxValue, CharacterFindMode mode = CharacterFindMode.Closest ) {
		return fightableCharacter != null ? FactionManager.Instance.FindOpponent( fightableCharacter, predicate, radius, mode ) : null;
	}

	private void UpdateInvincible () {
		if ( fightableCharacter == null || !overrideInvincibleStatus ) {
			return;
		}

		if ( IsFrameJustMatched( invincibleFrameInfo.startFrame ) ) {
			fightableCharacter.OverrideInvincibleStatus( invincibleStatus );
		}
		// Example: startFrame 5 and endFrame 20 override at 5 and restore at 20; with endFrame 0
		// the override stays until StateEnded restores it.
		if ( invincibleFrameInfo.endFrame > invincibleFrameInfo.startFrame && IsFrameJustMatched( invincibleFrameInfo.endFrame ) ) {
			fightableCharacter.RestoreInvinbleStatus();
		}
	}

	private void UpdateIgnoreAttackDetectionInfos () {
		if ( fightableCharacter == null ) {
			return;
		}

		// All windows share one status flag, so any end frame reached removes it even if another
		// window is still open.
		foreach ( var info in ignoreAttackDetectionInfos ) {
			if ( IsFrameJustMatched( info.beginFrame ) ) {
				fightableCharacter.AddStatus( CharacterStatusMask.IgnoreAttackDetection );
			}
			if ( info.endFrame > info.beginFrame && IsFrameJustMatched( info.endFrame ) ) {
				fightableCharacter.RemoveStatus( CharacterStatusMask.IgnoreAttackDetection );
			}
		}
	}

	public override void BeforeSwitchState ( BaseState newState ) {
		base.BeforeSwitchState( newState );
		// Lifecycle Always keeps the registered action alive past this state; switching back into
		// the same state does not unregister it.
		if ( enableGlobalAction && newState != this && startGlobalAction.lifecycle == StartGlobalAction.Lifecycle.StopOnSwitchToNewState ) {
			character.UnregisterStateGlobalAction( startGlobalAction.actionName );
		}
	}

	private void UpdateGlobalAction () {
		if ( enableGlobalAction ) {
			// Start is evaluated before stop, so when both hit the same frame the stop runs after
			// the action was registered.
			startGlobalAction.Execute( character, prevAnimFrame, curAnimFrame );
			stopGlobalAction.Execute( character, prevAnimFrame, curAnimFrame );
		}
	}

	private void UpdateGlobalMarkActions () {
		foreach ( GlobalMarkAction gma in globalMarkActions ) {
			gma.Execute( character, prevAnimFrame, curAnimFrame );
		}
	}
}
