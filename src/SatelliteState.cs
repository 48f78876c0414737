/*
 * Patrol state that circles the closest opponent, centring the patrol on the opponent's position
 * at setup. With FaceToTarget it looks at the opponent on every tick. In that mode it also zeroes
 * the rotation speed and, for an AI move agent, stops slowing when not facing the target. That
 * flag is restored when the state ends. With FaceToMoveDir it looks at the target only once, as
 * the state ends.
 */
using UnityEngine;

public class SatelliteState : PatrolStateEx
{
    public enum FacingMode
    {
        FaceToTarget,
        FaceToMoveDir,
    }

    public FacingMode facingMode = FacingMode.FaceToTarget;

    FightableCharacter target;

    RichAIEx richAI;
    bool originalSlowWhenNotFacingTarget;

    protected override void SetupPatrolInfo(Character owner)
    {
        target = FindOpponent(float.MaxValue, CharacterFindMode.Closest);

        // Without a valid opponent the base patrol setup is used, and PreAction then returns
        // false.
        if (target.IsValid())
        {
            patrolCenter = target.transform.position;
            if (facingMode == FacingMode.FaceToTarget)
            {
                // Rotation speed is zeroed because DoAction sets the facing directly with LookAt.
                rotationSpeed = 0f;

                if (moveAgent is MoveAgentAI)
                {
                    richAI = (moveAgent as MoveAgentAI).richAi;
                    // The original flag is saved here and put back in StateEnded.
                    originalSlowWhenNotFacingTarget = richAI.slowWhenNotFacingTarget;
                    richAI.slowWhenNotFacingTarget = false;
                }
            }
        }
        else
        {
            base.SetupPatrolInfo(owner);
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        if (facingMode == FacingMode.FaceToTarget)
        {
            if (richAI != null)
            {
                richAI.slowWhenNotFacingTarget = originalSlowWhenNotFacingTarget;
            }
        }
        else if (target.IsValid())
        {
            moveAgent.LookAt(target.transform);
        }

        base.StateEnded(fsm);
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        return base.PreAction(fsm) && target.IsValid();
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);

        if (facingMode == FacingMode.FaceToTarget)
        {
            moveAgent.LookAt(target.transform);
        }
    }
}
