/*
 * Base state that runs a template each frame. Action calls PreAction, then DoAction and PostAction
 * while PreAction returns true. The first false sets isFinished and calls OnStateFinished once,
 * and after that Action does nothing until Init resets the flag. stateTime builds up frame time
 * inside PreAction.
 */
using UnityEngine;

public class GameObjectBaseState : AIBehavior.BaseState {
    public bool isFinished { get; private set; }

    public float stateTime { get; private set; }

    public override bool Available() {
        return true;
    }

    protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param) {
        if (param != null) {
            // A null param leaves initParam as it was.
            initParam.CopyFrom(param);
        }
        isFinished = false;
        stateTime = 0f;
    }

    protected override bool Reason(AIBehavior.AIBehaviors fsm) {
        return true;
    }

    protected override void Action(AIBehavior.AIBehaviors fsm) {
        // This guard makes OnStateFinished run only once per entry.
        if (isFinished) {
            return;
        }
        if (PreAction(fsm)) {
            DoAction(fsm);
            PostAction(fsm);
        }
        else {
            // Once finished, the state never runs DoAction again until it is entered anew.
            isFinished = true;
            OnStateFinished(fsm);
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm) {
    }

    protected virtual bool PreAction(AIBehavior.AIBehaviors fsm) {
        // stateTime only advances when overrides call this base PreAction.
        stateTime += Time.deltaTime;
        return true;
    }

    protected virtual void PostAction(AIBehavior.AIBehaviors fsm) {
    }

    protected virtual void DoAction(AIBehavior.AIBehaviors fsm) {
    }

    protected virtual void OnStateFinished(AIBehavior.AIBehaviors fsm) {
    }

    public virtual void Pause() {
    }

    public virtual void Resume() {
    }
}
