/// <summary>
/// Fires once the projectile's target is no longer valid; without a controller it never fires.
/// </summary>
public class ProjectileTargetDeadTrigger : AIBehavior.BaseTrigger
{
	private ProjectileController controller;

	protected override void Init( AIBehavior.AIBehaviors fsm )
	{
		base.Init( fsm );

		if ( !fsm.gameObject.GetComponentAndAssignOnce( ref controller ) )
		{
			DebugEx.LogFormatted( "[{0}] is needed for [{1}] of [{2}]", typeof( ProjectileController ), GetType(), fsm.gameObject.name );
		}
	}

	protected override bool Evaluate( AIBehavior.AIBehaviors fsm )
	{
		return controller && !controller.target.IsValid();
	}
}
