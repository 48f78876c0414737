/*
 * Patrol state that walks to a random point on a ring around a center, which is either the born
 * position or the current position. The master picks the center with SetupPatrolInfo. Then, up to
 * three times, it draws a radius and a turned direction, checks the point, starts the move and
 * stores the point in initParam.vec3Param for slaves. On the master the state finishes when the
 * move completes or when no valid point was found.
 */
using UnityEngine;

public class PatrolStateEx : CharacterBaseState {
    private const int MAX_ATTEMPT_COUNT = 3;

    public enum CenterMode {
        BornPosition,
        CurrentPosition
    }

    public CenterMode centerMode;

    public float patrolRadiusMin = 1f;
    public float patrolRadiusMax = 2f;
    public float patrolAngleMin = 60f;
    public float patrolAngleMax = 180f;

    /// <summary>
    /// Set on each master entry by SetupPatrolInfo, which subclasses may override to choose another
    /// center.
    /// </summary>
    protected Vector3 patrolCenter;

    private Vector3 targetPosition;
    private bool isTargetReached;

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        if (syncAgent.isSlave) {
            if (param != null) {
                targetPosition = initParam.vec3Param;
                moveAgent.MoveTo(targetPosition, movementSpeed, rotationSpeed, OnMoveToCompleted);
            }
            isTargetReached = false;
        } else {
            // Starting as reached ends the state at once if all three attempts fail.
            isTargetReached = true;
            SetupPatrolInfo(character);
            for (int i = 0; i < MAX_ATTEMPT_COUNT; i ++) {
                if (CalculateTarget(fsm.transform.position)) {
                    initParam.vec3Param = targetPosition;
                    break;
                }
            }
        }
    }


    protected virtual void SetupPatrolInfo(Character owner) {
        if (centerMode == CenterMode.BornPosition) {
            patrolCenter = owner.initialPosition;
        } else {
            patrolCenter = owner.transform.position;
        }
    }

    private bool CalculateTarget(Vector3 curPos) {
        float radius = Random.Range(patrolRadiusMin, patrolRadiusMax);
        Vector3 dirToCenter = CalculateDirToCenter(patrolCenter, curPos);
        // Example: center at the origin, character at (3,0,0), angle 90 and radius 1.5 give a
        // point 1.5 units from the center, 90 degrees around from the character's bearing.
        Vector3 center = patrolCenter + dirToCenter * radius;
        // CalcValidPosition may fail for a drawn point, and the caller then draws again.
        if (moveAgent.CalcValidPosition(center, out targetPosition)) {
            moveAgent.MoveTo(targetPosition, movementSpeed, rotationSpeed, OnMoveToCompleted);
            isTargetReached = false;
            return true;
        } else {
            return false;
        }
    }

    private Vector3 CalculateDirToCenter(Vector3 center, Vector3 curPos) {
        // The integer Random.Range(0, 2) gives 0 or 1, so the sign is a coin flip; with 60 to 180,
        // the turn is never within 60 degrees of the current bearing.
        float angle = Random.Range(patrolAngleMin, patrolAngleMax) * (Random.Range(0, 2) == 0 ? -1f : 1f);
        // Standing exactly on the center, or only above or below it, has no flat direction, so the
        // character's forward is turned instead.
        if (center != curPos) {
            Vector3 dir = CommonExtern.ClearY(curPos - center);
            if (dir.sqrMagnitude > 0f) {
                return CommonExtern.RotateByUp(dir.normalized, angle);
            }
        }
        return CommonExtern.RotateByUp(character.transform.forward, angle);
    }

    private void OnMoveToCompleted(bool reached) {
        // Slaves ignore completion and run until the state is ended from outside.
        if (!syncAgent.isSlave) {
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
