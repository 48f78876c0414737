/*
 * Moves a guardian pet to one random point near a centre and then stops. The centre is the owner's
 * position, or the pet's initialPosition when it has no owner. Init picks the point by turning the
 * horizontal centre-to-pet vector by a random angle of random sign, then scaling it by a random
 * radius and lifting it by a random height. Move flies straight there at movementSpeed while
 * spinning at a random rate. It sets reached within 0.5 units, after which PreAction stops the
 * action.
 */
using UnityEngine;
using AIBehavior;

/// <summary>
/// GPET用巡视状态
/// </summary>
public class PatrolStateGPet : AnimationBasedState
{
    private const float SQR_STOP_THRESHOLD = 0.25f;

    public float patrolRadiusMin = 1f;
    public float patrolRadiusMax = 2f;

    public float patrolAngleMin = 60f;
    public float patrolAngleMax = 180f;

    public float patrolheightMin = 1.0f;
    public float patrolheightMax = 2.0f;

    private GuardianPet pet;
    private Vector3 targetPosition;
    private float curRotSpeed;
    private bool reached;

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        if (!fsm.gameObject.GetComponentAndAssignOnce(ref pet))
        {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]", typeof(GuardianPet), GetType(), fsm.name);
            return;
        }

        CalculateTarget();
        reached = false;

        // A random factor in -1..1 sets both spin direction and rate, so a factor near 0 gives
        // almost no turning.
        curRotSpeed = rotationSpeed * Random.Range(-1.0f, 1.0f);
    }

    private void CalculateTarget()
    {
        Vector3 center = pet.owner ? pet.owner.transform.position : pet.initialPosition;
        Vector3 curPos = pet.transform.position;

        float radius = Random.Range(patrolRadiusMin, patrolRadiusMax);
        float height = Random.Range(patrolheightMin, patrolheightMax);

        Vector3 dirToCenter = CalculateDirToCenter(center, curPos);
        targetPosition = center + dirToCenter * radius + Vector3.up * height;
    }

    private Vector3 CalculateDirToCenter(Vector3 center, Vector3 curPos)
    {
        // The integer Range excludes its upper bound and returns 0 or 1, so each sign has equal
        // chance. For example, a draw of 120 with 0 gives -120 degrees.
        float angle = Random.Range(patrolAngleMin, patrolAngleMax) * (Random.Range(0, 2) == 0 ? -1.0f : 1.0f);

        if (center != curPos)
        {
            // If this vector has zero length, the code falls through and turns the pet's forward
            // instead.
            Vector3 o2p = (curPos - center).ClearY();
            if (o2p.sqrMagnitude > 0.0f)
            {
                return CommonExtern.RotateByUp(o2p.normalized, angle);
            }
        }

        return CommonExtern.RotateByUp(pet.transform.forward, angle);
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
        Vector3 direction = targetPosition - pet.transform.position;

        float sqrDistance = direction.sqrMagnitude;
        if (sqrDistance <= SQR_STOP_THRESHOLD)
        {
            reached = true;
        }
        else
        {
            Vector3 velocity = direction.normalized * movementSpeed * Time.deltaTime;
            pet.moveAgent.MoveDirectly(velocity);
            // Rotation uses the random curRotSpeed from Init, not the direction of travel.
            pet.moveAgent.RotateByUp(curRotSpeed);
        }
    }
}
