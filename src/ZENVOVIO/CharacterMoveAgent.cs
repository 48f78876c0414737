/*
 * Moves a character through its CharacterController, and shifts the transform directly whenever
 * the controller is disabled. Immediate moves, timed moves and gravity come together in Update.
 * Timed moves are pooled CharacterMover objects that each push a per-frame step through Move;
 * finished ones return to the pool, and gravity is applied afterwards. Rotation helpers change yaw
 * only, and teleports cast a ray down onto groundMask to place the character just above the
 * ground. MoveTo only logs a warning here, and subclasses provide the movement.
 */
using UnityEngine;
using System.Collections.Generic;
using ZENVOVIO;

[RequireComponent(typeof(CharacterController))]
public class CharacterMoveAgent : MonoBehaviour
{
    public delegate void MoveToCompletedCallback(bool reached);

    private const float RAY_LENGTH = 30f;
    /// <summary>
    /// Height added above the ray's hit point when a ground position is computed.
    /// </summary>
    private const float MIN_HEIGHT = 0.1f;

    protected CharacterController controller;

#pragma warning disable // remove warning: value never used.

    protected MoveToCompletedCallback onMoveToCompleted;

    public Vector3 gravity = new Vector3(0, -9.82f, 0);
    public LayerMask groundMask = ~0;

#pragma warning restore

    protected bool gravityEnabled = true;

    private List<CharacterMover> movers = new List<CharacterMover>();

    /// <summary>
    /// Rays for a single point start 3 units above it and run RAY_LENGTH (30) down, so ground is
    /// found anywhere from 3 above to 27 below the point.
    /// </summary>
    private static Vector3 RAY_HEIGHT = Vector3.up * 3f;

    protected virtual void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void Update()
    {
        // The index advances only for movers still running; a finished mover is released to the
        // pool and removed, which moves the next one into slot i.
        for (int i = 0; i < movers.Count; )
        {
            if (movers[i].isMoving)
            {
                movers[i].Update();
                ++i;
            }
            else
            {
                CharacterMover.Release(movers[i]);
                movers.RemoveAt(i);
            }
        }

        UpdateByGravity();
    }

    public virtual bool SimpleMove(Vector3 velocity)
    {
        if (controller.enabled)
        {
            return controller.SimpleMove(velocity);
        }
        else
        {
            // This path has no collision or gravity, and the call reports success.
            MoveDirectly(velocity * Time.deltaTime);
            return true;
        }
    }

    public virtual CollisionFlags Move(Vector3 displacement)
    {
        if (controller.enabled)
        {
            return controller.Move(displacement);
        }
        else
        {
            MoveDirectly(displacement);
            return CollisionFlags.None;
        }
    }

    public CharacterMover Move(Vector3 displacement, float time)
    {
        // The mover is listed even when time is under 0.01 and it moves at once; the next Update
        // then releases it.
        CharacterMover mover = CharacterMover.Claim();
        mover.Start(this, displacement, time);
        movers.Add(mover);
        return mover;
    }

    public virtual CollisionFlags MoveRelatively(Vector3 displacement)
    {
        return Move(transform.TransformDirection(displacement));
    }

    public virtual void MoveTo(Vector3 target, float moveSpeed, float rotationSpeed, MoveToCompletedCallback callback)
    {
        DebugEx.LogWarning("MoveTo is not implemented in" + GetType());
        return;
    }

    public virtual void UpdateByGravity()
    {
        // Gravity here is a fixed displacement per frame, not an accumulating speed; for example,
        // -9.82 × 0.016 gives about 0.157 units down in a 16 ms frame.
        if (gravityEnabled && gravity != Vector3.zero && controller.enabled)
        {
            controller.Move(gravity * Time.deltaTime);
        }
    }

    public virtual void Stop()
    {
        movers.Clear();
    }

    public void MoveDirectly(Vector3 displacement)
    {
        transform.position += displacement;
    }

    public void MoveTo(Vector3 target, float moveSpeed, float rotationSpeed)
    {
        MoveTo(target, moveSpeed, rotationSpeed, null);
    }

    public void MoveTo(Transform target, float moveSpeed, float rotationSpeed)
    {
        if (target != null)
        {
            MoveTo(target.position, moveSpeed, rotationSpeed);
        }
    }

    public void LookAt(Transform target)
    {
        if (target != null)
        {
            LookAt(target.position);
        }
    }

    public void LookAt(Vector3 target)
    {
        var direction = (target - transform.position).ClearY();
        LookTo(direction);
    }

    public void LookTo(Vector3 direction)
    {
        // Pitch is removed so only yaw changes, and a zero direction is skipped, which leaves the
        // current facing.
        direction.y = 0;
        if (direction != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }

    public void RotateTowards(Transform target, float rotationSpeed)
    {
        var direction = target.position - transform.position;
        RotateTowards(direction, rotationSpeed);
    }

    public void RotateTowards(Vector3 direction, float rotationSpeed)
    {
        direction.y = 0;
        if (direction != Vector3.zero)
        {
            var targetDirection = Quaternion.LookRotation(direction).eulerAngles;
            var targetRotation = transform.rotation.eulerAngles;
            // Turns at most rotationSpeed degrees per second and takes the short way round: from
            // 350 to 10 it moves forward 20 degrees, not back 340.
            targetRotation.y = Mathf.MoveTowardsAngle(targetRotation.y, targetDirection.y, rotationSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Euler(targetRotation);
        }
    }

    public void RotateByUp(float rotationSpeed)
    {
        this.Rotate(Vector3.up, rotationSpeed);
    }

    public void Rotate(Vector3 axis, float rotationSpeed)
    {
        transform.forward = Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, axis) * transform.forward;
    }

    public void TeleportAnyway(Vector3 target)
    {
        if (!Teleport(target))
        {
            transform.position = target;
        }
    }

    public virtual bool Teleport(Vector3 target)
    {
        Vector3 validPosition;
        if (CalcValidPosition(target, out validPosition))
        {
            // Timed moves are stopped only when a ground point was found; otherwise nothing
            // changes.
            Stop();
            transform.position = validPosition;
            return true;
        }
        return false;
    }

    public void TeleportSimple(Vector3 target)
    {
        Stop();
        transform.position = target;
    }

    public bool TeleportSafe()
    {
        // Casts from 100 above over 110 units, which reaches 10 below the current position; if
        // that misses, ten points on a radius-5 ring around the raised start are tried. Unlike
        // Teleport, it doesn't stop timed moves.
        var center = transform.position + Vector3.up * 100;
        var safeRadius = 110f;
        Vector3 validPosition;
        if (CalcValidPosition(center, safeRadius, out validPosition) ||
            CalcValidPosition(center, 5, transform.forward, 10, safeRadius, out validPosition))
        {
            transform.position = validPosition;
            return true;
        }
        return false;
    }

    public bool CalcValidPosition(Vector3 position, out Vector3 validPosition)
    {
        return CalcValidPosition(position + RAY_HEIGHT, RAY_LENGTH, out validPosition);
    }

    public bool CalcValidPosition(Vector3 position, float rayLength, out Vector3 validPosition)
    {
        RaycastHit hit;
        if (Physics.Raycast(position, Vector3.down, out hit, rayLength, groundMask))
        {
            validPosition = hit.point + Vector3.up * MIN_HEIGHT;
            return true;
        }

        validPosition = Vector3.zero;
        return false;
    }

    public bool CalcValidPosition(Vector3 center, float radius, Vector3 baseDir, int attemptCount, out Vector3 validPosition)
    {
        return CalcValidPosition(center, radius, baseDir, attemptCount, RAY_LENGTH, out validPosition);
    }

    public bool CalcValidPosition(Vector3 center, float radius, Vector3 baseDir, int attemptCount, float rayLength, out Vector3 validPosition)
    {
        // Attempts are spread evenly around the ring starting from baseDir; for example, 10
        // attempts give 0, 36, …, 324 degrees. With zero attempts the loop doesn't run and the
        // call returns false.
        var dirDelta = 360f / attemptCount;
        for (var i = 0; i < attemptCount; ++i)
        {
            var dir = CommonExtern.RotateByUp(baseDir, dirDelta * i);
            var position = center + dir * radius;
            if (CalcValidPosition(position, rayLength, out validPosition))
            {
                return true;
            }
        }

        validPosition = Vector3.zero;
        return false;
    }

    public void EnableGravity(bool enabled)
    {
        // Also read by subclasses; MoveAgentAI uses it to zero the follower's gravity.
        gravityEnabled = enabled;
    }
}

namespace ZENVOVIO
{
    public class CharacterMover : IPooledObject
    {
        private float time;
        private Vector3 velocity;
        private CharacterMoveAgent moveAgent;

        private float movingTime;

        public bool isMoving { get; private set; }

        public void OnEnterPool()
        {
        }

        public void Start(CharacterMoveAgent moveAgent, Vector3 displacement, float time)
        {
            if (moveAgent == null)
            {
                return;
            }

            // Under 0.01 s the whole displacement is applied immediately; otherwise it becomes a
            // constant velocity, so (2, 0, 0) over 0.5 s gives (4, 0, 0) per second.
            if (time < 0.01f)
            {
                moveAgent.Move(displacement);
                isMoving = false;
            }
            else
            {
                this.moveAgent = moveAgent;
                this.time = time;
                velocity = displacement / time;

                movingTime = 0;
                isMoving = true;
            }
        }

        public void Stop()
        {
            isMoving = false;
        }

        public bool Update()
        {
            if (!isMoving)
            {
                return false;
            }

            moveAgent.Move(velocity * Time.deltaTime);

            movingTime += Time.deltaTime;
            // Finishes on the first frame whose accumulated time reaches the requested time, and
            // the return value tells whether more frames remain.
            if (movingTime >= time)
            {
                isMoving = false;
            }

            return isMoving;
        }

        public static CharacterMover Claim()
        {
            return ObjectPool<CharacterMover>.Claim();
        }

        public static void Release(CharacterMover mover)
        {
            ObjectPool<CharacterMover>.Release(mover);
        }
    }
}
