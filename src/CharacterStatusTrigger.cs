/*
 * Fires when the fightable character's ContainsStatus check passes for statusMask; non-fightable
 * characters never fire.
 */
using UnityEngine;

public class CharacterStatusTrigger : CharacterBaseTrigger
{
	[EnumFlag]
	public CharacterStatusMask statusMask;

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		if (fightableCharacter == null)
		{
			return false;
		}

		return fightableCharacter.ContainsStatus(statusMask);
	}
}
