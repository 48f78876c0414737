using UnityEngine;

public class BornState : CharacterBaseState
{
    public int enableColliderFromFrame;

    #region override
	protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        // The collider is disabled during this period, in order to
        // - avoid being attack
        // - prevent attacking other charactrs
        character.EnableCollider(false);
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        base.StateEnded(fsm);
        character.EnableCollider(true);
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);
        // Lets the collider turn on before the spawn animation finishes.
        if (IsFrameJustMatched(enableColliderFromFrame))
        {
            character.EnableCollider(true);
        }
    }

    #endregion
}
