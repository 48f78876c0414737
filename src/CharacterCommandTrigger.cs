/*
 * Fires once the character raises a command equal to listeningCommand, staying true until the flag
 * is reset on state entry or exit as resetMode selects.
 */
using UnityEngine;

public class CharacterCommandTrigger : CharacterBaseTrigger
{
	public enum ResetMode
	{
		resetOnInit,
		resetOnUninit,
	}
	public ResetMode resetMode;

	public string listeningCommand;

	bool isListening;
	bool triggered;

	protected override void Init(AIBehavior.AIBehaviors fsm)
	{
		base.Init (fsm);
		if (!isListening)
		{
			character.onCharacterCommand += OnCommandTrggered;
			isListening = true;
		}

		if (resetMode == ResetMode.resetOnInit)
		{
			triggered = false;
		}
	}

	protected override void Uninit (AIBehavior.AIBehaviors fsm)
	{
		// resetOnInit unsubscribes on exit, so commands sent while the state is inactive are
		// missed; resetOnUninit keeps listening until destroy and clears the flag here instead.
		if (resetMode == ResetMode.resetOnInit)
		{
			character.onCharacterCommand -= OnCommandTrggered;
			isListening = false;
		}
		else {
			triggered = false;
		}

		base.Uninit (fsm);
	}

	void OnDestroy()
	{
		if (character && isListening)
		{
			character.onCharacterCommand -= OnCommandTrggered;
		}
	}

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		return triggered;
	}

	public void OnCommandTrggered(string command)
	{
		if (listeningCommand == command)
		{
			triggered = true;
		}
	}
}
