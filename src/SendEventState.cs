/*
 * Broadcasts eventName through Messenger when the state starts, if sendOnInit is set, and when it
 * finishes, if sendOnEnd is set; with both set it fires twice, and by default it fires only at the
 * end.
 */
using UnityEngine;

public class SendEventState : AnimationBasedState {
    public string eventName;
    public bool sendOnInit = false;
    public bool sendOnEnd = true;

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        if (sendOnInit) {
            Messenger.Broadcast(eventName);
        }
    }

    protected override void OnStateFinished(AIBehavior.AIBehaviors fsm) {
        base.OnStateFinished(fsm);
        if (sendOnEnd) {
            Messenger.Broadcast(eventName);
        }
    }
}
