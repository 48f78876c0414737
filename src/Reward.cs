/*
 * A dropped reward object. Setup gives it per-drop data and restarts its state machine, and its
 * RewardBaseState states drive its motion and effects. OnPicked reports the pick to RewardManager
 * and sets isPicked, which IsRewardPickedTrigger reads. GetPickingTarget finds and caches the
 * local player within pickingRadius, and Init preloads the effects of the reward states.
 */
using AIBehavior;

using UnityEngine;

[RequireComponent(typeof(CharacterMoveAgent))]
[RequireComponent(typeof(AnimCurveManager))]
public class Reward : GameplayObject {
    public delegate void OnPickingTargetDetected(Transform target);

    public OnPickingTargetDetected onPickingTargetDetected;

    public float pickingRadius = 10f;

    public AnimCurveManager curveManager { get; private set; }
    public CharacterMoveAgent moveAgent { get; private set; }
    public bool isPicked { get; private set; }

    private float sqrPickingRadius;
    private GameObject pickingTarget;

    private RewardData rewardData = new RewardData();
    private AIBehaviors fsm;

    protected override void Awake() {
        base.Awake();
        moveAgent = GetComponent<CharacterMoveAgent>();
        curveManager = GetComponent<AnimCurveManager>();
        fsm = GetComponent<AIBehaviors>();

        // Squared once here so distance checks need no square root; for example, 10 gives 100.
        // Changing pickingRadius after Awake has no effect.
        sqrPickingRadius = pickingRadius * pickingRadius;

        isPicked = false;
    }

    public void Init() {
        PreloadFXs();
    }


    protected virtual void PreloadFXs() {
        var states = fsm.GetAllStates();
        foreach (var state in states) {
            // The "as" cast yields null for states that are not RewardBaseState, and
            // PreloadStateFXs skips those.
            PreloadStateFXs(state as RewardBaseState);
        }
    }

    protected virtual void PreloadStateFXs(RewardBaseState state) {
        if (state == null) {
            return;
        }
        CharacterUtils.PreloadBaseFXs(state.stateFXs);
    }
    
    /// <summary>
    /// Copies fields rather than keeping data, because RewardManager passes the shared config row.
    /// Resetting the pick flag and cached target lets a pooled instance start fresh.
    /// </summary>
    public void Setup(RewardData data) {
        rewardData.guid = data.guid;
        rewardData.itemID = data.itemID;
        rewardData.rewardID = data.rewardID;
        isPicked = false;
        pickingTarget = null;
        fsm.ChangeActiveState(fsm.initialState);
    }

    /// <summary>
    /// Once a target is found it is returned until Setup clears it. Otherwise the scan accepts only
    /// the local player (isSelf) that is valid and strictly inside the radius.
    /// </summary>
    public GameObject GetPickingTarget() {
        if (pickingTarget == null) {
            for (int i = 0, iMax = CharacterManager.players.Count; i < iMax; ++i) {
                Player player = CharacterManager.players[i];
                if (false == player.isSelf || false == player.IsValid()) {
                    continue;
                }
                if ((player.transform.position - transform.position).sqrMagnitude < sqrPickingRadius) {
                    pickingTarget = player.gameObject;
                }
            }
        }
        return pickingTarget;
    }
    
    public void OnPicked() {
        if (rewardData != null) {
            RewardManager.PickReward(rewardData);
        }
        isPicked = true;
    }

    public void OnAnimationState(AIAnimationState animState) { 
        
    }

    /// <summary>
    /// Restores the render, collider and movement that RewardDisappearState turned off, so a reused
    /// instance is visible again.
    /// </summary>
    void OnSpawned() {
        EnableRender(true);
		EnableCollider(true);
        moveAgent.enabled = true;
    }

    void OnDespawned() {
        ClearFXs();
    }
}
