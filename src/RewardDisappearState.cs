/*
 * Final reward state after a pick. Because stopOtherFXs is true, entry clears earlier effects; it
 * then hides the reward and disables its collider and movement, and plays hit effects on the
 * picking player. When the state finishes, the object goes back to the "Reward" pool, or is
 * destroyed if no such pool exists.
 */
using AIBehavior;
using UnityEngine;

public class RewardDisappearState : RewardBaseState {
    public StateFX[] stateFXsOnTarget;

    protected override bool stopOtherFXs {
        get {
            return true;
        }
    }

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param) {
        base.Init(fsm, param);

        /// 隐藏渲染、碰撞，禁用运动行为
        reward.EnableRender(false);
        reward.EnableCollider(false);
        reward.moveAgent.enabled = false;

        /// 播放命中FX
        GameObject target = reward.GetPickingTarget();
        // Falls back to the reward itself when no local player is in range.
        if (target == null) {
            target = fsm.gameObject;
        }
        StateComponent.PlayFX(target, 0, ref stateFXsOnTarget);
    }

    protected override void StateEnded(AIBehaviors fsm) {
        StateComponent.StopFX(ref stateFXsOnTarget, int.MaxValue);
        base.StateEnded(fsm);
    }

    protected override void OnStateFinished(AIBehaviors fsm) {
        base.OnStateFinished(fsm);

        reward.ClearFXs();

        if (PathologicalGames.PoolManager.Pools.ContainsKey("Reward")) {
            PathologicalGames.PoolManager.Pools["Reward"].Despawn(fsm.transform);
        }
        else {
            GameObject.Destroy(fsm.gameObject);
        }
    }
}
