/*
 * Fires when the listened character attacks or is attacked, optionally only for one attack type.
 * Init subscribes once to onAttacking or onAttacked, the handler sets a flag, and Evaluate
 * consumes it, so several events between evaluations count as one. Subclasses pick another
 * character through SetupListenTarget.
 */
using UnityEngine;

public class FightingingTrigger : CharacterBaseTrigger
{
	public enum ListenMode
	{
		ListenAttacking,
		ListenAttacked,
	}
	public ListenMode listenMode;

	public bool listenAnyAttackType;
	public AttackType listenAttackType;

	bool triggered;
	bool isListening;
	protected FightableCharacter listenTarget {
		get;
		set;
	}

	protected override void Init (AIBehavior.AIBehaviors fsm)
	{
		base.Init(fsm);

		SetupListenTarget(fsm);

		if(listenTarget != null && !isListening)
		{
			if (listenMode == ListenMode.ListenAttacking)
			{
				listenTarget.onAttacking += OnTriggered;
			}
			else {
				listenTarget.onAttacked += OnTriggered;
			}
			
			isListening = true;
		}

		// Cleared on each entry, dropping events from while the state was inactive, since the
		// subscription stays in place.
		triggered = false;
	}

	protected virtual void SetupListenTarget(AIBehavior.AIBehaviors fsm)
	{
		listenTarget = fightableCharacter;
	}

	void OnDestroy()
	{
		if (listenTarget != null)
		{
			if (listenMode == ListenMode.ListenAttacking)
			{
				listenTarget.onAttacking -= OnTriggered;
			}
			else {
				listenTarget.onAttacked -= OnTriggered;
			}
		}
	}

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		if (listenTarget == null)
		{
			return false;
		}

		if (triggered)
		{
			// Consumed before the type check, so a non-matching event returns false and is gone.
			triggered = false;

			if (listenMode == ListenMode.ListenAttacking)
			{
				if (listenAnyAttackType)
				{
					return true;
				}

				var attackContext = listenTarget.lastAttackingContext;
				return listenAttackType == attackContext.attackType;
			}
			else {
				// A dead target never fires in attacked mode.
				if (listenTarget.isDead)
				{
					return false;
				}

				if (listenAnyAttackType)
				{
					return true;
				}

				var attackedContext = listenTarget.lastAttackedContext;

				return listenAttackType == attackedContext.attackType;
			}
		}

		return false;
	}

	void OnTriggered(FightContext context)
	{
		triggered = true;
	}
}
