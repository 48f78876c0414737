/*
 * Base state for projectile state machines. On init it binds the ProjectileController on the FSM's
 * object, and actions are skipped while none is bound. Each action plays timed effects and audio
 * and runs global and mark actions over the window from the previous to the current state time;
 * PostAction then records the state time for the next window. Effects and audio stop when the
 * state ends, and a start action marked stop-on-switch is unregistered when switching to another
 * state.
 */
using UnityEngine;


using AIBehavior;

public class ProjectileBaseState : GameObjectBaseState
{
	public ProjectileFX[] projectileFXs;
	public ProjectileAudioInfo[] audioInfos;

	public bool enableGlobalAction;
	public StartGlobalAction	startGlobalAction;
	public StopGlobalAction		stopGlobalAction;
	public GlobalMarkAction[]	globalMarkActions;

	protected ProjectileController	projController;
	protected float	prevStateTime;

	protected override void Init(AIBehaviors fsm, BaseState.InitParam param)
	{
		base.Init(fsm, param);

		if (!UtilEx.GetComponentAndAssignOnce<ProjectileController>(fsm.gameObject, ref this.projController))
			DebugEx.LogErrorFormatted("{0} is needed for {1}", typeof(ProjectileController), this.GetType());

		// -1 before the first tick, so a time of 0 still counts as crossed on that tick.
		this.prevStateTime = -1f;
	}
	
	protected override void StateEnded (AIBehaviors fsm)
	{
		StateComponent.StopFX(ref this.projectileFXs);
		StateComponent.StopAudio(ref this.audioInfos);
		
		base.StateEnded (fsm);
	}

	protected override bool PreAction (AIBehaviors fsm)
	{
		return base.PreAction(fsm) && this.projController != null;
	}

	protected override void PostAction(AIBehaviors fsm)
	{
		base.PostAction(fsm);

		// Makes the next tick's window start exactly where this one ended, so no time point is
		// matched twice.
		this.prevStateTime = this.stateTime;
	}

	protected override void DoAction (AIBehaviors fsm)
	{
		base.DoAction (fsm);

		// 播放特效和音效
		StateComponent.PlayFX(this.gameObject, this.stateTime, ref this.projectileFXs);
		StateComponent.PlayAudio (this.gameObject, this.stateTime, ref this.audioInfos);

		this.UpdateGlobalAction();

		this.UpdateGlobalMarkActions();
	}

	protected bool IsTimeJustMatched(float time)
	{
		// True only on the tick whose window reaches time; e.g. prev 0.4 and now 0.6 match 0.5,
		// but the next tick (prev 0.6) does not.
		return this.stateTime >= time && this.prevStateTime < time;
	}

	public override void BeforeSwitchState (BaseState newState)
	{
		base.BeforeSwitchState (newState);

		if (this.enableGlobalAction && newState != this && this.startGlobalAction.lifecycle == StartGlobalAction.Lifecycle.StopOnSwitchToNewState)
			this.projController.projectile.UnregisterStateGlobalAction(this.startGlobalAction.actionName);
	}

	private void UpdateGlobalAction()
	{
		if (this.enableGlobalAction)
		{
			this.startGlobalAction.Execute(this.projController.projectile, this.prevStateTime, this.stateTime);
			this.stopGlobalAction.Execute(this.projController.projectile, this.prevStateTime, this.stateTime);
		}
	}

	private void UpdateGlobalMarkActions()
	{
		foreach (var action in this.globalMarkActions)
			action.Execute(this.projController.projectile, this.prevStateTime, this.stateTime);
	}
}
