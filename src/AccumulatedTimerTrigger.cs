/*
 * Timer trigger that latches: once the base timer fires, later evaluations skip the timer and
 * return true in TriggerAlways mode or false in TriggerOnce mode, until the owning character's
 * onSpawned event restarts the timer and clears the latch.
 */
using UnityEngine;

public class AccumulatedTimerTrigger : AIBehavior.TimerTrigger
{
	public enum Mode
	{
		TriggerOnce,
		TriggerAlways,
	}
	public Mode triggerMode;

	bool isInitialized;
	bool isTriggered;
	Character character;

	protected override void Init (AIBehavior.AIBehaviors fsm)
	{
		if (!isInitialized)
		{
			isInitialized = true;
			ResetStatus();

			if (fsm.gameObject.GetComponentAndAssignOnce(ref character))
			{
				character.onSpawned += ResetStatus;
			}
		}
	}

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		if (isTriggered)
		{
			return (triggerMode != Mode.TriggerOnce);
		}

		isTriggered = base.Evaluate(fsm);
		return isTriggered;
	}

	void ResetStatus()
	{
		ResetTimer(Time.time, GetDuration());
		isTriggered = false;
	}
}
