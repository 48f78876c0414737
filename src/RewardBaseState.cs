/*
 * Base for reward states. On entry it finds the Reward, optionally clears its effects, resets a
 * timer and starts the state's effects and audio. Each update advances the timer until duration
 * passes, and on end the effects and audio stop.
 */
using AIBehavior;
using UnityEngine;

public class RewardBaseState : GameObjectBaseState {
    public StateFX[] stateFXs;
    public AudioInfo[] audioInfos;
    public float duration = 1f;

    protected Reward reward;
    protected float currentTime;

    protected virtual bool stopOtherFXs {
        get {
            return false;
        }
    }

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param) {
        base.Init(fsm, param);

        // Without a Reward, the rest of entry is skipped: no timer reset and no effects.
        if (!fsm.gameObject.GetComponentAndAssignOnce<Reward>(ref reward)) {
            DebugEx.LogErrorFormatted("{0} is needed for {1}", typeof(Reward), GetType());
            return;
        }

        if (stopOtherFXs) {
            reward.ClearFXs();
        }

        currentTime = 0f;

        StateComponent.PlayFX(fsm.gameObject, 0, ref stateFXs);
        StateComponent.PlayAudio(fsm.gameObject, 0, 0, ref audioInfos);
    }

    protected override bool PreAction(AIBehaviors fsm) {
        if (!base.PreAction(fsm)) {
            return false;
        }

        // Returns false once elapsed time exceeds duration. For example, with duration 1 and steps
        // of 0.4, times 0.4 and 0.8 continue and 1.2 stops.
        currentTime += deltaTime;
        return currentTime <= duration;
    }

    protected override void StateEnded(AIBehaviors fsm) {
        StateComponent.StopFX(ref stateFXs, int.MaxValue);
        StateComponent.StopAudio(ref audioInfos, int.MaxValue);
        base.StateEnded(fsm);
    }
}
