/*
 * Base for player interaction states such as opening, digging and capturing. When
 * disableMainWeapon is set, it hides the main weapon on entry and restores it when the state ends.
 * Actions run only while the character is a Player.
 */
using UnityEngine;
using FSMDefinition;

public class InteractionBaseState : CharacterBaseState
{
    public bool disableMainWeapon = false;

    protected Player player;


    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        // This is null when the character is not a Player; PreAction then returns false, and the
        // weapon toggles are skipped.
        player = character as Player;

        if (player && disableMainWeapon)
        {
            player.EnableMainWeapon(false);
        }
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        return base.PreAction(fsm) && player;
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        if (player && disableMainWeapon)
        {
            player.EnableMainWeapon(true);
        }

        base.StateEnded(fsm);
    }
}
