/*
 * AI trigger on a projectile that compares the projectile's owner with the local player; each flag
 * set in ownedByTargets is tested in turn, and any match fires it.
 */
using System;
using UnityEngine;

public class ProjectileOwnedByTrigger : AIBehavior.BaseTrigger
{
	[Flags]
	public enum OwnedByTarget
	{
		LocalPlayer = 1,
		LocalPlayerFriend = 2,
		LocalPlayerOpponent = 4,
	}
	[EnumFlag]
	public OwnedByTarget ownedByTargets;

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
		if ( !controller || !controller.owner )
			return false;

		var local = CharacterManager.selfPlayer;
		if ( !local )
			return false;

		// The flags are alternatives: with LocalPlayer|LocalPlayerFriend (3), the trigger fires
		// for the local player's own projectiles or for those of any friendly faction.
		if ( ( ownedByTargets & OwnedByTarget.LocalPlayer ) != 0 && controller.owner.gameObject == local.gameObject )
			return true;

		if ( ( ownedByTargets & OwnedByTarget.LocalPlayerFriend ) != 0 && FactionManager.Instance.IsFriendlyFaction( local, controller.owner ) )
			return true;

		// The owner != local test keeps the local player's own projectiles out of the opponent
		// case.
		if ( ( ownedByTargets & OwnedByTarget.LocalPlayerOpponent ) != 0 && controller.owner != local && FactionManager.Instance.IsAgainstFaction( local, controller.owner ) )
			return true;

		return false;
	}
}
