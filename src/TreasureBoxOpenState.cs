/*
 * When a treasure box's open animation state finishes, asks RewardManager for its reward. The
 * callback for such a request only clears it and spawns nothing locally.
 */
using AIBehavior;
using UnityEngine;

public class TreasureBoxOpenState : AnimationBasedState {
    private TreasureBox treasureBox;

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param) {
        base.Init(fsm, param);
        if (!fsm.gameObject.GetComponentAndAssignOnce<TreasureBox>(ref treasureBox)) {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]", typeof(TreasureBox), GetType(), fsm.gameObject.name);
        }
    }

    protected override void OnStateFinished(AIBehaviors fsm) {
        base.OnStateFinished(fsm);
        RewardManager.RequestTreasureBoxReward(treasureBox);
    }
}
