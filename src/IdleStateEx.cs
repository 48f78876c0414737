/*
 * Idle state that allows mandatory sync and, on entry, clears a fightable character's last
 * attacking context.
 */
using UnityEngine;

public class IdleStateEx : CharacterBaseState {
    public override bool allowMandatorySync {
        get { return true; }
    }

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        if (fightableCharacter != null) {
            fightableCharacter.ClearLastAttackingContext();
        }
    }
}
