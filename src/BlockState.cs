/*
 * Parry state that gives the character the Parry invincibility mask. On every action tick it turns
 * the character toward the closest opponent found on entry, using float.MaxValue so the search
 * range has no limit.
 */
using UnityEngine;

public class BlockState : CharacterBaseState
{
    FightableCharacter target;

    protected override void Awake()
    {
        base.Awake();
        overrideInvincibleStatus = true;
        invincibleStatus = InvincibleStatusMask.Parry;
    }

    protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
    {
        base.Init(fsm, param);
        target = FindOpponent(float.MaxValue, CharacterFindMode.Closest);
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        base.StateEnded(fsm);
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);

        if (target.IsValid())
        {
            moveAgent.RotateTowards(target.transform, rotationSpeed);
        }
    }
}
