/*
 * Gates a state's availability on a timestamp: TriggerCooldown sets targetTime to now plus
 * cooldownTime, at state start or end depending on cooldownMode, and Available is true once
 * Time.time reaches it. Example: cooldownTime 3 with ResetOnEnd and an end at 10 s makes it
 * available again at 13 s.
 */
using UnityEngine;
using AIBehavior;

public abstract class CooldownBaseState : AnimationBasedState {
	public enum CooldownMode {
		ResetOnStart,
		ResetOnEnd,
	}

	public bool cooldownable;
	public float cooldownTime;
	public CooldownMode cooldownMode = CooldownMode.ResetOnEnd;
	public bool resetBeforeFirstTimeUse = true;

	private float targetTime;

	protected override void Awake () {
		base.Awake();
		// Starts a cooldown at Awake so the state is unavailable for its first cooldownTime
		// seconds; otherwise targetTime is 0 and it is ready at once.
		if ( cooldownable && resetBeforeFirstTimeUse ) {
			TriggerCooldown();
		}
	}

	public override bool Available () {
		return CooldownFinished();
	}

	protected override void Init ( AIBehaviors fsm, AIBehavior.BaseState.InitParam param ) {
		base.Init ( fsm, param );

		if ( cooldownable && cooldownMode == CooldownMode.ResetOnStart ) {
			TriggerCooldown();
		}
	}

	protected override void StateEnded ( AIBehaviors fsm ) {
		if ( cooldownable && cooldownMode == CooldownMode.ResetOnEnd ) {
			TriggerCooldown();
		}
		base.StateEnded ( fsm );
	}

	public virtual bool CooldownFinished() {
		return !cooldownable || Time.time >= targetTime;
	}

	private void TriggerCooldown() {
		targetTime = Time.time + cooldownTime;
	}
}
