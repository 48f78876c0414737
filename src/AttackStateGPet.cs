/*
 * Picks and holds a single attack target for a guardian pet and passes it to the base attack
 * state. Init runs in one of two ways. On a slave it reads the target's network ID and start
 * position from the incoming param. Otherwise it searches for an opponent using the pet's owner
 * and writes that ID and position into initParam. PreAction keeps the state running only while the
 * pet, its owner and the target are all valid. The two getters hand the stored target and position
 * to the base class.
 */
using UnityEngine;
using AIBehavior;

/// <summary>
/// GPET用单体攻击状态
/// </summary>
public class AttackStateGPet : AttackStateEx
{
    public CharacterFindMode targetFindMode;
    public float targetFindRadius = 10000.0f;

    private GuardianPet pet;
    private FightableCharacter target;
    private Vector3 targetInitialPos;

    protected override void Init(AIBehavior.AIBehaviors fsm, BaseState.InitParam param)
    {
        base.Init(fsm, param);

        // A slave never searches. If the network ID does not resolve to a character, target is
        // null and targetInitialPos keeps whatever value it had before.
        if (syncAgent.isSlave)
        {
            fsm.gameObject.GetComponentAndAssignOnce(ref pet);
            target = param != null ? CharacterManager.GetCharacterByNetworkID(param.intParam) : null;
            if (target == null)
            {
                // With no target found, target stays null.
                return;
            }

            targetInitialPos = param.vec3Param;
        }
        else
        {
            if (!fsm.gameObject.GetComponentAndAssignOnce(ref pet))
            {
                DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]", typeof(GuardianPet), GetType(), fsm.name);
                return;
            }

            // The owner is passed to the search rather than the pet, together with
            // targetFindRadius and targetFindMode. If nothing is found, Init returns with target
            // null.
            target = FactionManager.Instance.FindOpponent(pet.owner,
                                                          targetFindRadius,
                                                          targetFindMode);
            if (!target)
            {
                return;
            }

            targetInitialPos = target.transform.position;

            // The ID goes in intParam and the position in vec3Param, the same two slots the slave
            // branch reads from param.
            initParam.intParam = target.networkID;
            initParam.vec3Param = targetInitialPos;
        }
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
        {
            return false;
        }

        return pet.IsValid() && pet.owner.IsValid() && target.IsValid();
    }

    protected override FightableCharacter GetAttackTarget()
    {
        return target;
    }

    protected override Vector3 GetAttackTargetInitPos()
    {
        return targetInitialPos;
    }
}
