/*
 * Run state for Player owners only. On entry it enables movement on the master, or move simulation
 * on a slave, and clears the master's last attacking context. When isSkill is set it adds status
 * effects named after the state, and it undoes these changes when ended. It asks for sync on
 * direction change and allows mandatory sync.
 */
using UnityEngine;

public class RunState : CharacterBaseState {
    public bool isSkill;

    private Player player;


    public override bool syncOnDirChange {
        get { return true; }
    }

    public override bool allowMandatorySync {
        get { return true; }
    }

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        player = character as Player;
        // A non-player owner logs an error and skips all setup, and PreAction then ends the state
        // on its first Action.
        if (player == null) {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of object {2}", typeof(Player), GetType(), fsm.name);
            return;
        }

        if (syncAgent.isSlave) {
            // Slaves simulate movement instead of taking the master's movable flag.
            player.simulateMove = true;
        } else {
            player.SetMovable(true);
            player.ClearLastAttackingContext();
        }

        if (isSkill) {
            player.GenerateStatusEffectByStateName(name, 0, int.MinValue, int.MaxValue, player);
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm) {
        if (isSkill) {
            // Removes the status effects that Init added under the same state name.
            player.RemoveStatusEffectByStateName(name, 0, int.MaxValue, player);
        }
        if (syncAgent.isSlave) {
            player.simulateMove = false;
        } else {
            player.SetMovable(false);
        }
        base.StateEnded(fsm);
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm) {
        return base.PreAction(fsm) && player != null;
    }
}
