/*
 * Base trigger for player-only transitions: it finds the Player component once at Init and fires
 * only while that player's object is active. It also gives subclasses the current animation frame
 * for frame gates.
 */
using UnityEngine;
using FSMDefinition;

public class PlayerBaseTrigger : AIBehavior.BaseTrigger
{
	protected Player player;

	protected override void Init(AIBehavior.AIBehaviors fsm)
    {
        base.Init(fsm);

        if (!fsm.gameObject.GetComponentAndAssignOnce(ref player))
        {
            // Logs an error when no Player component was assigned; Evaluate then returns false.
            DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]", typeof(Player), GetType(), fsm.gameObject.name);
        }
    }

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        return player != null && player.gameObject.activeSelf;
    }

    public override bool CanInvertResult()
    {
        // Player triggers cannot be inverted.
        return false;
    }

    /// <summary>
    /// Returns 0 when the current state is not animation based, so a frame gate with a threshold
    /// above 0 fails there.
    /// </summary>
    protected int GetCurrentAnmFrame(AIBehavior.AIBehaviors fsm)
    {
        AnimationBasedState state = fsm.currentState as AnimationBasedState;

        if (state != null)
            return state.GetCurrentAnimationFrame();

        return 0;
    }
}
