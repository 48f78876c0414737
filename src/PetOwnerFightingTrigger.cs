/*
 * Once a Pet component is found, sets the inherited listen target to the pet's owner.
 */
using UnityEngine;

public class PetOwnerFightingTrigger : FightingingTrigger
{
	private Pet pet;

	protected override void SetupListenTarget(AIBehavior.AIBehaviors fsm)
	{
		if (fsm.gameObject.GetComponentAndAssignOnce<Pet>(ref pet))
		{
			listenTarget = pet.owner;
		}
	}
}
