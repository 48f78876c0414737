/*
 * Fires once a named Messenger event has arrived since the state was last entered; the listener
 * lives from Awake to destroy and Init clears the flag.
 */
using UnityEngine;

public class EventReceivedTrigger : AIBehavior.BaseTrigger {
	public string eventName;

	private bool received = false;
	
	protected override void Init(AIBehavior.AIBehaviors fsm) {
		base.Init(fsm);

		received = false;
	}

	protected override void Awake() {
		base.Awake();

		Messenger.AddListener(eventName, OnEventReceived);
	}
	void OnDestroy() {
		Messenger.RemoveListener(eventName, OnEventReceived);
	}

	protected void OnEventReceived() {
		received = true;
	}

	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
		return received;
	}
}
