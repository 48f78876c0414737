/*
 * Moves a player into an interaction state when the attack key is pressed or AI is enabled. The
 * interaction is chosen by priority: a keyed treasure box, then an ore point, then a capturable
 * flag. Evaluate caches the chosen state name, and ChangeToTransitionState switches to that cached
 * name.
 */
using UnityEngine;
using FSMDefinition;

public class InteractionTrigger : AIBehavior.BaseTrigger
{
    private Player player;
    private string interactioStateName;

    protected override void Init(AIBehavior.AIBehaviors fsm)
    {
        base.Init(fsm);

        player = fsm.GetComponent<Player>();
    }

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        if (!player)
            return false;

        if (!InputManager.Instance.IsBattleKeyDown(BattleKeyType.Attack) && !player.aiEnabled)
            return false;

        // This check keeps the trigger from firing again while any interaction state is already
        // running.
        if (fsm.currentState is InteractionBaseState)
            return false;

        // Cached here because the transition call comes after Evaluate and uses this value; null
        // or empty means no interaction applies.
        interactioStateName = GetInteractionState();

        return !string.IsNullOrEmpty(interactioStateName);
    }

    protected override void ChangeToTransitionState(AIBehavior.AIBehaviors fsm)
    {
        fsm.ChangeActiveStateByName(interactioStateName);
    }

    private string GetInteractionState()
    {
        GameGlobalSettings.InteractionStateNames stateNames = GameGlobalSettings.Instance.characterOptions.interactionStateNames;

        // Boxes need a matching key and flags need to be capturable by the player's team, while an
        // available ore point is taken as is.
        if (player.availableTreasureBox && RewardManager.HasKeyForTreasureBox(player.availableTreasureBox.treasureBoxID))
        {
            return stateNames.openTreasureBox;
        }

        if (player.availableOrePoint)
        {
            return stateNames.digOrePoint;
        }

        if (player.availableFlag && player.availableFlag.CheckCanCapture(player.characterTeam))
        {
            return stateNames.captureFlag;
        }

        return null;
    }
}
