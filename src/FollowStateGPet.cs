/*
 * Moves a guardian pet toward a point at a fixed offset from its owner; followPoint computes that
 * offset once in Init. Each DoAction step does one of three things. Beyond teleportDistance it
 * teleports, and within 0.5 units it stops. Otherwise it moves straight toward the point at the
 * owner's speed, slowing inside slowDistance. Once reached is set, PreAction returns false until
 * Init runs again.
 */
using AIBehavior;
using UnityEngine;

/// <summary>
/// GPET用尾随状态
/// </summary>
public class FollowStateGPet : AnimationBasedState
{
    /// <summary>
    /// Squared stop distance: 0.25 is 0.5 units, compared with sqrMagnitude so no square root is
    /// needed.
    /// </summary>
    private const float SQR_STOP_THRESHOLD = 0.25f;

    public GuardianPetPointProvider followPoint;
    public float teleportDistance = 15.0f;
    public float slowDistance = 3.0f;
    public float slowAcceleration = -3.0f;

    private GuardianPet pet;
    private Vector3 offset;
    private bool reached;

    /// <summary>
    /// Both squares are taken once in Awake, so later edits to the plain distances have no effect.
    /// </summary>
    private float sqrTeleportDistance;
    private float sqrSlowDistance;

    private float slowedTime;

    protected override void Awake()
    {
        base.Awake();

        sqrTeleportDistance = teleportDistance * teleportDistance;
        sqrSlowDistance = slowDistance * slowDistance;

        slowedTime = 0.0f;
    }

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        if (!fsm.gameObject.GetComponentAndAssignOnce(ref pet))
        {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]", typeof(GuardianPet), GetType(), fsm.name);
            return;
        }

        followPoint.Setup(pet, pet.owner);
        // The offset is a fixed world vector for this run of the state. It follows the owner's
        // position but not the owner's rotation.
        offset = followPoint.CalcPoint();
        reached = false;
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
        {
            return false;
        }

        return pet && !reached;
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);
        Move();
    }

    private void Move()
    {
        Vector3 position = pet.owner.transform.position + offset;
        Vector3 offsetPos = position - pet.transform.position;

        float sqrDistance = offsetPos.sqrMagnitude;
        if (sqrDistance >= sqrTeleportDistance)
        {
            // A teleport ends the state at once, with no further movement steps.
            pet.moveAgent.TeleportSimple(position);
            reached = true;
        }
        else if (sqrDistance <= SQR_STOP_THRESHOLD)
        {
            reached = true;
        }
        else
        {
            float speed = pet.owner.movementSpeed;
            if (sqrDistance <= sqrSlowDistance)
            {
                slowedTime += Time.deltaTime;
                // Speed falls by slowAcceleration for each second spent inside slowDistance but
                // never drops below this state's movementSpeed. For example, owner speed 6,
                // slowAcceleration -3 and 1 s inside gives max(movementSpeed, 3).
                speed = Mathf.Max(movementSpeed, speed + slowAcceleration * slowedTime);
            }
            else
            {
                // Outside the slow zone the timer resets, so the next slowdown starts from the
                // owner's full speed.
                slowedTime = 0.0f;
            }

            offsetPos.Normalize();
            Vector3 velocity = offsetPos * speed * Time.deltaTime;

            pet.moveAgent.MoveDirectly(velocity);
            pet.moveAgent.RotateTowards(offsetPos, rotationSpeed);
        }
    }
}
