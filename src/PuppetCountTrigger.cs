/*
 * Compares the character's subordinate count with expectedCount; with 2 and LessThanOrEquals it
 * fires for zero to two subordinates, and an undefined mode gives false.
 */
using UnityEngine;

public class PuppetCountTrigger : CharacterBaseTrigger
{
	public enum Mode
	{
		Equals,
		LessThanOrEquals,
		GreaterThanOrEquals,
	}

	public Mode mode;
	public int expectedCount;

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		var count = character.GetSubordinateCount();
		switch (mode)
		{
		case Mode.Equals:
			return count == expectedCount;

		case Mode.LessThanOrEquals:
			return count <= expectedCount;

		case Mode.GreaterThanOrEquals:
			return count >= expectedCount;
		}

		return false;
	}
}
