/*
 * Turns the player toward the available treasure box and opens it on entering the state.
 */
using UnityEngine;
using FSMDefinition;

public class OpenTreasureBoxState : InteractionBaseState
{
    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        // Does nothing if the player or the box is missing, and the base state still toggles the
        // weapon.
        if (!player || !player.availableTreasureBox)
            return;

        moveAgent.LookAt(player.availableTreasureBox.transform);

        player.availableTreasureBox.Open(player);
    }
}
