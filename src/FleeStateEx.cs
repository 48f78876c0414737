/*
 * Character state that, on entry, takes the closest opponent and either keeps stepping straight
 * away from it every frame or walks to one checked point a random distance from it along the away
 * direction. Init works out the flat away direction and the facing. The master stores the
 * opponent's network ID in initParam, and a slave rebuilds the same target from param.intParam. A
 * MoveTo flee ends once its move completes. A MoveAway flee keeps going until the base PreAction
 * returns false.
 */
using UnityEngine;

public class FleeStateEx : CharacterBaseState {
    [System.Serializable]
    public class MoveToInfo {
        public float distanceToTargetMin = 1f;
        public float distanceToTargetMax = 2f;
    }

    public enum FacingMode {
        FaceToTarget,
        BackToTarget
    }

    public enum MoveMode {
        MoveAway,
        MoveTo
    }

    /// <summary>
    /// FaceToTarget keeps the opponent in view while backing off; BackToTarget turns the character
    /// away from it.
    /// </summary>
    public FacingMode facingMode;
    public MoveMode moveMode;
    public MoveToInfo moveToInfo;

    /// <summary>
    /// Defaults to the character's forward, so with no opponent a MoveAway flee walks straight
    /// ahead.
    /// </summary>
    private Vector3 moveDir;
    private Vector3 moveTarget;
    private bool moveCompleted;


    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        moveDir = fsm.transform.forward;
        moveTarget = Vector3.zero;
        moveCompleted = false;
        FightableCharacter target = null;
        if (syncAgent.isSlave) {
            if (param != null) {
                target = CharacterManager.GetCharacterByNetworkID(param.intParam);
            }
        } else {
            target = FindOpponent(float.MaxValue, CharacterFindMode.Closest);
            if (target) {
                initParam.intParam = target.networkID;
            }
        }
        if (target != null) {
            // Y is cleared before normalizing, so the direction runs from the opponent to this
            // character along the ground, however high either one stands.
            moveDir = CommonExtern.ClearYAndNormalize(fsm.transform.position - target.transform.position);
            if (facingMode == FacingMode.FaceToTarget) {
                // The negated direction points back at the opponent, so the character faces it
                // while moving away.
                moveAgent.LookTo(-moveDir);
            }
            else {
                moveAgent.LookTo(moveDir);
            }
            if (moveMode == MoveMode.MoveTo) {
                float distance = Random.Range(moveToInfo.distanceToTargetMin, moveToInfo.distanceToTargetMax);
                // When CalcValidPosition returns false there is nowhere to go, so the move is
                // marked complete at once and the next PreAction ends the state.
                moveCompleted = !moveAgent.CalcValidPosition(target.transform.position, distance, moveDir, 10, out moveTarget);
            }
        }
        else {
            // With no opponent a MoveTo flee has no point to head for and finishes at once.
            moveCompleted = (moveMode == MoveMode.MoveTo);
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
        // A slave keeps running and takes its ending from the master's sync.
        if (syncAgent.isSlave) {
            return true;
        }
        if (moveMode == MoveMode.MoveTo) {
            return !moveCompleted;
        } else {
            return true;
        }
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm) {
        base.DoAction(fsm);
        float speed = GetRealTimeSpeed();
        if (moveMode == MoveMode.MoveAway) {
            // Moves by speed times frame time each frame, e.g. speed 4 over a 0.02 s frame moves
            // 0.08 units.
            moveAgent.Move(moveDir * speed * Time.deltaTime);
        } else {
            moveAgent.MoveTo(moveTarget, speed, rotationSpeed, OnMoveToCompleted);
        }
    }

    private void OnMoveToCompleted(bool reached) {
        // Set whether or not the point was reached, so a failed move also ends the state.
        moveCompleted = true;
    }
}
