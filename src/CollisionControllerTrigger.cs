/*
 * AI trigger that fires when any bit of its collisionMask flags is also set in the collisionMask
 * of the CollisionAttackController found on the same object in Init; without that controller it
 * logs and never fires.
 */
using UnityEngine;

/// <summary>
/// 碰撞检测控制器的 面具trigger
/// </summary>
public class CollisionControllerTrigger : AIBehavior.BaseTrigger
{
	[EnumFlag]
	public CollisionAttackController.CollisionMask collisionMask;

	private CollisionAttackController controller;

	protected override void Init( AIBehavior.AIBehaviors fsm )
	{
		base.Init( fsm );

		if ( !fsm.gameObject.GetComponentAndAssignOnce( ref controller ) )
		{
			DebugEx.LogFormatted( "[{0}] is needed for [{1}] of [{2}]", typeof( CollisionAttackController ), GetType(), fsm.gameObject.name );
		}
	}

	protected override bool Evaluate( AIBehavior.AIBehaviors fsm )
	{
		if ( controller != null )
		{
			return ( ( collisionMask & controller.collisionMask ) != 0 );
		}

		return false;
	}

}
