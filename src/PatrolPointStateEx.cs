/*
 * Patrol state that moves the character to a valid position near a scene object named targetName.
 * The master finds the object, asks the move agent for a valid position near it up to three times,
 * starts the move, and writes the position to initParam.vec3Param. A slave moves to that position.
 * On the master the state finishes when the move completes or when no position was found.
 */
using UnityEngine;

public class PatrolPointStateEx : CharacterBaseState {
    private const int MAX_ATTEMPT_COUNT = 3;

    public string targetName;

    private Vector3 targetPosition;
    private bool isTargetReached;

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        if (syncAgent.isSlave) {
            if (param != null) {
                // The slave moves to the position the master wrote into vec3Param.
                targetPosition = initParam.vec3Param;
                moveAgent.MoveTo(targetPosition, movementSpeed, rotationSpeed, OnMoveToCompleted);
            }
            isTargetReached = false;
        } else {
            // Starting as reached means that if every attempt fails, PreAction returns false and
            // the state finishes at once.
            isTargetReached = true;
            // Attempts stop at the first success, and only then is the position shared with
            // slaves.
            for (int i = 0; i < MAX_ATTEMPT_COUNT; i ++) {
                if (CalculateTarget(fsm.transform.position)) {
                    initParam.vec3Param = targetPosition;
                    break;
                }
            }
        }
    }


    private GameObject FindPlacePoint() {
        GameObject go = SceneManager.FindObject(targetName);
        return go;
    }

    private bool CalculateTarget(Vector3 curPos) {
        GameObject go = FindPlacePoint();
        if (!go) {
            return false;
        }
        Vector3 center = go.transform.position;
        if (moveAgent.CalcValidPosition(center, out targetPosition)) {
            moveAgent.MoveTo(targetPosition, movementSpeed, rotationSpeed, OnMoveToCompleted);
            isTargetReached = false;
            return true;
        } else {
            return false;
        }
    }

    private void OnMoveToCompleted(bool reached) {
        if (!syncAgent.isSlave) {
            // Slaves ignore completion and run until the state is ended from outside.
            isTargetReached = true;
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm) {
        moveAgent.Stop();
        base.StateEnded(fsm);
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm) {
        if (!base.PreAction(fsm)) {
            return false;
        }
        return !isTargetReached;
    }

    protected override void OnStateFinished(AIBehavior.AIBehaviors fsm) {
        base.OnStateFinished(fsm);
        moveAgent.Stop();
    }
}
