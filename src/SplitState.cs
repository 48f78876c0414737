/*
 * State that clones its Monster each time the animation crosses delayFrame. The clone is placed at
 * a valid position within splitRadius of the monster and starts in defaultState.
 */
using UnityEngine;

public class SplitState : CharacterBaseState
{
    public int delayFrame = 0;
    public float splitRadius = 1.0f;
    public string defaultState = string.Empty;

    Monster monster;

    const int MAX_CALC_COUNT = 10;

    protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
    {
        base.Init(fsm, param);
        monster = character as Monster;
        if (monster == null)
        {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of {2}", typeof(Monster), GetType(), fsm.name);
        }
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        return base.PreAction(fsm) && monster != null;
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);
        // Fires when delayFrame lies in (prevAnimFrame, curAnimFrame], e.g. delayFrame 5 fires on
        // a step from frame 4 to 6 but not on a step from 6 to 7.
        if (curAnimFrame >= delayFrame && prevAnimFrame < delayFrame)
        {
            Split();
        }
    }

    void Split()
    {
        Vector3 clonePos;
        // If no valid position is found, no clone is made, and nothing retries until the frame is
        // crossed again.
        if (moveAgent.CalcValidPosition(transform.position, splitRadius, MathHelper.RandomForward(), MAX_CALC_COUNT, out clonePos))
        {
            monster.Clone(clonePos, monster.transform.rotation, defaultState);
        }
    }
}
