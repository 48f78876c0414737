/*
 * Base for triggers needing the owning Character: Init caches it and, when it is a
 * FightableCharacter, a typed reference too.
 */
using UnityEngine;

public abstract class CharacterBaseTrigger : AIBehavior.BaseTrigger
{
	protected Character character;
	protected FightableCharacter fightableCharacter;

	protected override void Init (AIBehavior.AIBehaviors fsm)
	{
		base.Init (fsm);

		if(!fsm.gameObject.GetComponentAndAssignOnce(ref character))
		{
			DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]",
			                          typeof(Character), GetType(), fsm.gameObject.name);

			return;
		}

		// Null when the character is not a FightableCharacter.
		fightableCharacter = character as FightableCharacter;
	}
}
