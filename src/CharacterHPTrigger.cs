/*
 * Fires when the fightable character's current HP compares true against a threshold, absolute or a
 * fraction of max HP. With triggerOnce, a true result latches and later evaluations return false
 * until OnReset, the listener callback registered on the character, clears it.
 */
using UnityEngine;

public class CharacterHPTrigger : CharacterBaseTrigger, ICharactertListener
{
	public enum CompareType
	{
		LessThan,
		LessThanOrEquals,
		GreaterThan,
		GreaterThanOrEquals,
		Equals,
	}
	public CompareType compareType = CompareType.LessThanOrEquals;

	public float value;
	public bool valueAsPercentage = true;

	public bool triggerOnce;
	bool triggered;

	protected override void Init (AIBehavior.AIBehaviors fsm)
	{
		base.Init (fsm);

		if (triggerOnce && fightableCharacter)
		{
			fightableCharacter.RegisterCharacterListener(this);
		}
	}

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		if (fightableCharacter == null)
		{
			return false;
		}

		if (triggerOnce && triggered)
		{
			return false;
		}

		triggered = Compare();
		return triggered;
	}

	bool Compare()
	{
		var curHP = fightableCharacter.curHP;
		// As a fraction, 0.3 with maxHP 200 gives 60, so LessThanOrEquals fires at 60 HP or below.
		var value = (valueAsPercentage) ? this.value * fightableCharacter.maxHP : this.value;

		switch (compareType)
		{
		case CompareType.Equals:
			return curHP == value;

		case CompareType.LessThan:
			return curHP < value;

		case CompareType.LessThanOrEquals:
			return curHP <= value;

		case CompareType.GreaterThan:
			return curHP > value;

		case CompareType.GreaterThanOrEquals:
			return curHP >= value;

		default: break;
		}

		return false;
	}

	public void OnReset ()
	{
		triggered = false;
	}
}
