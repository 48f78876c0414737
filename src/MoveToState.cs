/*
 * State that walks the character to a point offset from a target transform given by Setup, which
 * the master must call before entering. The master encodes the target in initParam as a network ID
 * for a Character, or otherwise as a GameObject name, together with the offset and the relative
 * flag. A slave decodes these to find the same target. Each frame the state re-issues MoveTo
 * toward the target's current offset point. It finishes when the move completes or the target is
 * within the threshold, and then it switches to callbackState if one was given.
 */
using UnityEngine;

public class MoveToState : CharacterBaseState {
    private AIBehavior.BaseState callbackState;
    private Transform targetTr;
    private Vector3 offsetToTarget;
    private bool relativeOffset;
    private bool moveCompleted;


    /// <summary>
    /// The threshold is measured to the target's own position, not to the offset point.
    /// </summary>
    public float adjustedDistanceThresholdToTarget { get; private set; }

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        moveCompleted = false;
        if (syncAgent.isSlave) {
            // The INT flag wins over STR; with neither set, targetTr keeps its value.
            if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.INT)) {
                FightableCharacter target = CharacterManager.GetCharacterByNetworkID(param.intParam);
                if (!target) {
                    targetTr = null;
                    return;
                }
                targetTr = target.transform;
            } else if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.STR)) {
                // GameObject.Find only sees active objects and returns the first one with the
                // name, so the slave can pick a different object if names repeat.
                GameObject go = GameObject.Find(param.strParam);
                if (!go) {
                    targetTr = null;
                    return;
                }
                targetTr = go.transform;
            }
            relativeOffset = param.boolParam;
            offsetToTarget = param.vec3Param;
        } else {
            // Without a target from Setup nothing is written, and PreAction ends the state on its
            // first Action.
            if (!targetTr) {
                return;
            }
            Character target = targetTr.GetComponent<Character>();
            if (target) {
                initParam.intParam = target.networkID;
            } else {
                // Objects that are not characters are sent by name and resolved on the slave with
                // GameObject.Find.
                initParam.strParam = targetTr.gameObject.name;
            }
            initParam.boolParam = relativeOffset;
            initParam.vec3Param = offsetToTarget;
        }
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm) {
        if (!base.PreAction(fsm)) {
            return false;
        }
        return UtilEx.IsValid(targetTr) && !moveCompleted;
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm) {
        base.DoAction(fsm);
        if (!targetTr) {
            return;
        }
        Vector3 targetPos;
        if (relativeOffset) {
            // The offset is turned into the target's local frame, e.g. (0,0,2) lands 2 units in
            // front of the target whichever way it faces; otherwise it is added in world space.
            targetPos = targetTr.position + targetTr.TransformDirection(offsetToTarget);
        }
        else {
            targetPos = targetTr.position + offsetToTarget;
        }
        moveAgent.MoveTo(targetPos, GetRealTimeSpeed(), rotationSpeed, OnMoveToCompleted);
        float distance = Vector3.Distance(targetTr.position, fsm.transform.position);
        // Example: threshold 1.5 and distance 1.2 complete the move this frame, even if the offset
        // point is still farther away.
        if (distance <= adjustedDistanceThresholdToTarget) {
            OnMoveToCompleted(true);
        }
    }

    protected override void OnStateFinished(AIBehavior.AIBehaviors fsm) {
        base.OnStateFinished(fsm);
        moveAgent.Stop();
        if (callbackState != null) {
            // The switch happens after the agent has stopped.
            fsm.ChangeActiveState(callbackState);
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm) {
        moveAgent.Stop();
        base.StateEnded(fsm);
    }

    protected virtual void OnMoveToCompleted(bool reached) {
        // On a slave completion is ignored, so the state runs until its target is invalid or the
        // state is ended from outside.
        if (!syncAgent.isSlave) {
            moveCompleted = true;
        }
    }

    /// <summary>
    /// Stores what Init reads on the master, so it must come before the state is entered.
    /// </summary>
    public void Setup(Transform target, Vector3 offsetToTarget, bool relativeOffset, float distanceThresholdToTarget, AIBehavior.BaseState callbackState) {
        targetTr = target;
        this.offsetToTarget = offsetToTarget;
        this.relativeOffset = relativeOffset;
        this.adjustedDistanceThresholdToTarget = distanceThresholdToTarget;
        this.callbackState = callbackState;
    }
}
