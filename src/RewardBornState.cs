/*
 * Spawn motion for a reward. On entry it picks a random facing, a random per-axis scale and a
 * random curve, and turns gravity off. Each update it moves the reward by the curve's displacement
 * between the previous and current normalized time. When the timer runs out, it applies the last
 * piece up to time 1, and gravity returns at state end.
 */
using AIBehavior;
using System;
using UnityEngine;

public class RewardBornState : RewardBaseState {
    [Serializable]
    public class CurveFactor {
        public Vector3 min = Vector3.one;
        public Vector3 max = Vector3.one;
    }

    public string[] curveIDs = new string[1];
    public CurveFactor curveFactor = new CurveFactor();

    private string curveID;
    private Vector3 curveScale = Vector3.one;

    private float curNormalizedTime;
    private float prevNormalizedTime;

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param) {
        base.Init(fsm, param);

        /// 初始化朝向
        fsm.gameObject.transform.forward = MathHelper.RandomForward();

        /// 曲线参数
        curveScale = new Vector3(UnityEngine.Random.Range(curveFactor.min.x, curveFactor.max.x),
            UnityEngine.Random.Range(curveFactor.min.y, curveFactor.max.y),
            UnityEngine.Random.Range(curveFactor.min.z, curveFactor.max.z));
        curveID = GetCurveID();
        curNormalizedTime = 0f;
        prevNormalizedTime = 0f;

        reward.moveAgent.EnableGravity(false);
    }

    /// <summary>
    /// An empty array gives an empty id. The integer Random.Range excludes its upper bound, so any
    /// index from 0 to Length-1 can be chosen.
    /// </summary>
    string GetCurveID() {
        if (curveIDs.Length > 0) {
            return curveIDs[UnityEngine.Random.Range(0, curveIDs.Length)];
        }
        return string.Empty;
    }

    protected override void StateEnded(AIBehaviors fsm) {
        base.StateEnded(fsm);
        reward.moveAgent.EnableGravity(true);
    }

    protected override bool PreAction(AIBehaviors fsm) {
        if (!base.PreAction(fsm)) {
            // Completes the curve from the last applied time to 1, so the total move matches the
            // whole curve. For example, with prev 0.8 the final step moves 0.8 to 1.
            Move(prevNormalizedTime, 1f);
            return false;
        }
        // For example, currentTime 0.3 over duration 1.5 gives 0.2.
        curNormalizedTime = currentTime / duration;
        return true;
    }

    protected override void PostAction(AIBehaviors fsm) {
        base.PostAction(fsm);
        // Stored after the move so the next update's delta starts where this one ended.
        prevNormalizedTime = curNormalizedTime;
    }

    protected override void DoAction(AIBehaviors fsm) {
        base.DoAction(fsm);
        Move(prevNormalizedTime, curNormalizedTime);
    }

    void Move(float prevTime, float curTime) {
        Vector3 deltaPos;
        // Nothing moves when the curve manager returns false. The delta is scaled per axis by
        // curveScale.
        if (reward.curveManager.GetDeltaMoveByNormalizedTime(curveID, prevTime, curTime, out deltaPos)) {
            deltaPos.Scale(curveScale);
            reward.moveAgent.MoveRelatively(deltaPos);
        }
    }
}
