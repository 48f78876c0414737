/*
 * Dashes the character along a flat direction for a time derived from the distance to the closest
 * opponent and the move speed. The master computes the direction and duration and stores them in
 * initParam; slaves replay them with no target. While rushing, the character sits on the
 * PlayerRush layer and is put back on Player when the state ends.
 */
using UnityEngine;
using FSMDefinition;

public class RushSkillState : AttackStateEx
{
    public int startFrame = 0;

    public float rushDistance = 1f;
    public float minDistanceToTarget = 1f;

    private FightableCharacter target;

    private Vector3 moveDir;
    private float moveTime;
    private float movedTime;

    public override bool allowMandatorySync { get { return true; } }

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        if (syncAgent.isSlave)
        {
            target = null;
            moveDir = initParam.vec3Param;
            moveTime = initParam.floatParam;
        }
        else
        {
            target = FindOpponent(rushDistance, CharacterFindMode.Closest);

            float distance = 0f;

            if (UtilEx.IsValid(target))
            {
                // Height is cleared, so the rush stays horizontal.
                Vector3 dir = (target.transform.position - fsm.transform.position).ClearY();

                if (dir != Vector3.zero)
                {
                    moveDir = dir.normalized;
                    // The distance overshoots the target by minDistanceToTarget plus its
                    // controller radius, capped at rushDistance. Example: a gap of 3, a minimum of
                    // 1 and a radius of 0.5 give 4.5; with rushDistance 4, it becomes 4.
                    distance = dir.magnitude + minDistanceToTarget;

                    CharacterController ctrl = target.GetComponent<CharacterController>();

                    if (ctrl != null)
                        distance += ctrl.radius;

                    if (distance > rushDistance)
                        distance = rushDistance;
                }
                else
                {
                    // A target at the same spot gives no direction, so the rush goes forward by
                    // the minimum distance.
                    moveDir = fsm.transform.forward;
                    distance = minDistanceToTarget;
                }
            }
            else
            {
                moveDir = fsm.transform.forward;
                distance = rushDistance;
            }

            // A non-positive speed gives a zero duration, so PreAction ends the rush at once.
            // Example: a distance of 4 at speed 8 gives 0.5 seconds.
            moveTime = originMoveSpeed > 0 ? distance / originMoveSpeed : 0f;

            initParam.vec3Param = moveDir;
            initParam.floatParam = moveTime;
        }

        movedTime = 0f;

        fightableCharacter.gameObject.layer = GameLayer.ID.PlayerRush;
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        fightableCharacter.gameObject.layer = GameLayer.ID.Player;

        base.StateEnded(fsm);
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
            return false;

        if (fightableCharacter == null)
            return false;

        // The rush lasts until the accumulated time reaches moveTime.
        return movedTime < moveTime;
    }

    protected override void OnStateFinished(AIBehavior.AIBehaviors fsm)
    {
        base.OnStateFinished(fsm);

        // On finishing, the character faces the target if it is still valid; slaves have none.
        if (UtilEx.IsValid(target))
        {
            moveAgent.LookAt(target.transform);
        }
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);

        // No movement happens before startFrame, and movedTime does not advance then.
        if (curAnimFrame >= startFrame)
        {
            float deltaMoveTime = Time.deltaTime;

            // The final step is clamped so the total distance matches the planned duration.
            if (movedTime + deltaMoveTime > moveTime)
            {
                deltaMoveTime = moveTime - movedTime;
            }

            movedTime += Time.deltaTime;

            moveAgent.LookTo(moveDir);
            moveAgent.Move(moveDir * originMoveSpeed * deltaMoveTime);
        }
    }
}
