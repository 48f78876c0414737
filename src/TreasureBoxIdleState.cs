/*
 * Idle treasure box state with no behavior beyond AnimationBasedState.
 */
using AIBehavior;
using UnityEngine;

public class TreasureBoxIdleState : AnimationBasedState {
}
