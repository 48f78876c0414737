/*
 * Trigger that fires once the Reward on the same object reports isPicked, and never fires without
 * one.
 */
using AIBehavior;
using UnityEngine;

public class IsRewardPickedTrigger : BaseTrigger {
    private Reward reward;

    protected override void Init(AIBehaviors fsm) {
        base.Init(fsm);
        fsm.gameObject.GetComponentAndAssignOnce<Reward>(ref reward);
    }

    protected override bool Evaluate(AIBehaviors fsm) {
        return reward != null && reward.isPicked;
    }
}
