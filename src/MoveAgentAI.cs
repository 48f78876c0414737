/*
 * Moves a character along pathfinding routes by steering a RichAIEx toward a hidden target
 * transform. Awake creates that target under the level's RichAITargetGroup, or else under the
 * object's own parent, and copies gravity and the ground mask into the path follower. MoveTo moves
 * the target and unpauses the follower. The stored callback receives true when the follower
 * reports arrival and false when Stop interrupts the move.
 */
using UnityEngine;

[RequireComponent(typeof(RichAIEx))]
public class MoveAgentAI : CharacterMoveAgent
{
    private Transform richAiTarget;

    public RichAIEx richAi { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        richAi = GetComponent<RichAIEx>();

        richAiTarget = NewTarget();
        richAi.target = richAiTarget;
        richAi.gravity = gravity;
        richAi.groundMask = groundMask;
        richAi.onTargetReached += OnTargetReached;
    }

    protected override void OnDestroy()
    {
        richAi.onTargetReached -= OnTargetReached;
        base.OnDestroy();
    }

    public override void MoveTo(Vector3 target, float moveSpeed, float rotationSpeed, MoveToCompletedCallback callback)
    {
        // With no target (no level group and no parent), the call does nothing and the callback is
        // neither stored nor invoked.
        if (richAiTarget != null)
        {
            richAi.paused = false;
            richAi.maxSpeed = moveSpeed;
            richAi.rotationSpeed = rotationSpeed;
            richAiTarget.position = target;
            // Replaces any pending callback without invoking it.
            onMoveToCompleted = callback;
        }
    }

    public override void UpdateByGravity()
    {
        // While paused, the controller-based gravity of the base class applies; while a path is
        // being followed, gravity goes to the follower instead and is zeroed when disabled.
        if (richAi.paused)
        {
            base.UpdateByGravity();
        }
        else
        {
            richAi.gravity = gravityEnabled? gravity : Vector3.zero;
        }
    }

    public override void Stop()
    {
        base.Stop();

        richAi.paused = true;

        if (onMoveToCompleted != null)
        {
            onMoveToCompleted(false);
            onMoveToCompleted = null;
        }
    }

    private Transform NewTarget()
    {
        var parent = GetTargetParent();
        if (parent)
        {
            var target = new GameObject(name + " target").transform;
            target.parent = parent;
            return target;
        }
        return null;
    }

    private Transform GetTargetParent()
    {
        var level = SceneManager.GetCurLevelInstance();
        if (level != null)
        {
            var targetGroup = level.FindChild("RichAITargetGroup");
            if (targetGroup != null)
            {
                return targetGroup.transform;
            }
        }

        return transform.parent;
    }

    private void OnTargetReached()
    {
        if (onMoveToCompleted != null)
        {
            onMoveToCompleted(true);
            onMoveToCompleted = null;
        }
    }
}
