/*
 * Waits for the local player to come into range, then moves the reward toward them and marks it
 * picked on arrival. Until a target appears, the base timer decides how long the state lasts. Once
 * a target is found, duration no longer applies and the state runs until arrival.
 */
using AIBehavior;
using System;
using UnityEngine;

public class RewardPickingState : RewardBaseState {
    public float moveSpped = 10f;
    public float moveAcceleration = 1f;

    private Vector3 heightOffset;
    private float sqrPickingThreshold;
    private Transform pickingTarget;
    private float moveTime;

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param) {
        base.Init(fsm, param);

        // Randomized on each entry, so rewards aim at slightly different heights and pick
        // distances. For example, threshold 1.1 is compared as 1.21 against squared distance.
        heightOffset = Vector3.up * UnityEngine.Random.Range(0.8f, 1.2f);
        float threshold = UnityEngine.Random.Range(0.8f, 1.2f);
        sqrPickingThreshold = threshold * threshold;
        pickingTarget = null;
        moveTime = 0f;
    }

    protected override void StateEnded(AIBehaviors fsm) {
        base.StateEnded(fsm);
        
        reward.EnableCollider(true);
        reward.moveAgent.EnableGravity(true);
    }

    protected override bool PreAction(AIBehaviors fsm) {
        if (DetectPickingTarget()) {
            moveTime += Time.deltaTime;
            Move();
            // Distance is tested on the ClearY vector. Arrival calls OnPicked and returns false to
            // end the state.
            if ((pickingTarget.position - reward.transform.position).ClearY().sqrMagnitude < sqrPickingThreshold) {
                reward.OnPicked();
                return false;
            }
            return true;
        }
        return base.PreAction(fsm);
    }

    bool DetectPickingTarget() {
        if (pickingTarget == null) {
            GameObject go = reward.GetPickingTarget();
            if (go != null) {
                pickingTarget = go.transform;

                // Gravity and collider stay off while chasing and are restored in StateEnded.
                reward.moveAgent.EnableGravity(false);
                reward.EnableCollider(false);
            }
        }
        return pickingTarget != null;
    }

    void Move() {
        Vector3 dir = pickingTarget.position + heightOffset - reward.transform.position;
        dir.Normalize();
        float speed = moveSpped + moveAcceleration + moveTime;
        reward.moveAgent.Move(dir * speed * Time.deltaTime);
    }
}
