/*
 * Destroys the projectile's game object as soon as this state is initialised.
 */
using UnityEngine;


using AIBehavior;

public class ProjectileDeadState : GameObjectBaseState
{
	protected override void Init (AIBehaviors fsm, BaseState.InitParam param)
	{
		// 销毁子弹
		GameObject.Destroy(fsm.gameObject);
	}
}
