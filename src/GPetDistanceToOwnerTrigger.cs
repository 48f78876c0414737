/*
 * Fires an AI trigger by comparing the squared distance from the pet's owner to this object
 * against the squared distance setting, using compareMode. Init looks up the GuardianPet once.
 * Without a pet or an owner, Evaluate returns false.
 */
using UnityEngine;
using AIBehavior;

/// <summary>
/// GPET用跟主人的距离触发器
/// </summary>
public class GPetDistanceToOwnerTrigger : BaseTrigger
{
    public enum CompareMode
    {
        Equal,
        LessThan,
        GreaterThan,
        LessThanOrEqual,
        GreaterThanOrEqual
    }

    public CompareMode compareMode;
    public float distance;

    private GuardianPet pet;

    private float sqrDistance;

    protected override void Awake()
    {
        base.Awake();

        // Comparing squares keeps the same order as comparing distances, since both are
        // non-negative. For example, distance 3 is tested as 9.
        sqrDistance = distance * distance;
    }

    protected override void Init(AIBehaviors fsm)
    {
        base.Init(fsm);
        fsm.gameObject.GetComponentAndAssignOnce(ref pet);
    }

    protected override bool Evaluate(AIBehaviors fsm)
    {
        if (pet == null || pet.owner == null)
        {
            return false;
        }

        // The position measured is the FSM's transform, and the owner's position is the other end.
        float dist = (pet.owner.transform.position - fsm.transform.position).sqrMagnitude;

        switch (compareMode)
        {
            case CompareMode.Equal:
                return dist == sqrDistance;

            case CompareMode.LessThan:
                return dist < sqrDistance;

            case CompareMode.GreaterThan:
                return dist > sqrDistance;

            case CompareMode.LessThanOrEqual:
                return dist <= sqrDistance;

            case CompareMode.GreaterThanOrEqual:
                return dist >= sqrDistance;
        }

        return false;
    }
}
