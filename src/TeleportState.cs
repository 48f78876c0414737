/*
 * State that moves the character next to its closest opponent. It waits preTime seconds, teleports
 * once to a valid point at a random radius around the opponent and faces it, then holds for
 * postTime. The whole sequence runs from PreAction, which returns false once preTime + postTime
 * has passed or the opponent is no longer valid.
 */
using UnityEngine;

public class TeleportState : CharacterBaseState
{
    public float preTime = 0;
    public float postTime = 0;
    public float radiusToCenterMin = 1.0f;
    public float radiusToCenterMax = 2.0f;

    bool teleportFinished = false;
    FightableCharacter target;

    const int MAX_CALC_COUNT = 10;

    protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
    {
        base.Init(fsm, param);
        target = FindOpponent(float.MaxValue, CharacterFindMode.Closest);
        teleportFinished = false;
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
        {
            return false;
        }

        if (!target.IsValid())
        {
            return false;
        }

        // With preTime 0.5 and postTime 1, the teleport happens on the first tick at or after 0.5
        // s, and PreAction returns false from 1.5 s on.
        if (teleportFinished)
        {
            if (stateTime >= preTime + postTime)
            {
                return false;
            }
        }
        else if (stateTime >= preTime)
        {
            Teleport();
        }

        return true;
    }

    void Teleport()
    {
        float radius = Random.Range(radiusToCenterMin, radiusToCenterMax);
        Vector3 point;
        if (moveAgent.CalcValidPosition(target.transform.position, radius, MathHelper.RandomForward(), MAX_CALC_COUNT, out point))
        {
            moveAgent.TeleportSimple(point);
            moveAgent.LookAt(target.transform);
        }

        // The teleport is marked finished even when no valid point was found, so a failed search
        // is not retried and the state just waits out postTime.
        teleportFinished = true;
    }
}
