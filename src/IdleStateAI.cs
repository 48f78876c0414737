/*
 * Idle state with nothing of its own beyond CharacterBaseState; its Init only calls the base.
 */
using UnityEngine;

public class IdleStateAI : CharacterBaseState {
    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
    }
}
