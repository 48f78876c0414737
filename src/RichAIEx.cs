/*
 * Extends the RichAI path follower with a pause switch, a completion callback and stall detection.
 * Update runs the follower only while it is unpaused. Reaching the end and standing still too long
 * both fire onTargetReached and pause the follower again.
 */
using Pathfinding;
using UnityEngine;

public class RichAIEx : RichAI
{
    public delegate void TargetReachedCallback();

    public TargetReachedCallback onTargetReached;

    private bool _paused = true;
    private int blockedFrame;
    private int MAX_BLOCK_FRAME = 20;
    private Vector3 lastPosition;

    public bool finishWhenBlocked = true;

    public RichAIEx()
    {
        repeatedlySearchPaths = true;
        repathRate = 0.2f;
        acceleration = 30;
        slowdownTime = 0.2f;
        endReachedDistance = 0.2f;
        paused = true;
    }

    public bool paused
    {
        get
        {
            return _paused;
        }

        set
        {
            // Only a change from paused to running resets the path, the repath timer and the stall
            // tracking, so each new move starts fresh.
            if (_paused && !value)
            {
                rp = new RichPath();
                lastRepath = 0.0f;
                blockedFrame = 0;
                lastPosition = Vector3.zero;
            }
            _paused = value;
        }
    }

    protected override void OnTargetReached()
    {
        base.OnTargetReached();

        if (onTargetReached != null)
        {
            onTargetReached();
        }

        paused = true;
    }

    protected override void Update()
    {
        if (!paused)
        {
            base.Update();

            if (finishWhenBlocked && CheckBlock())
            {
                OnTargetReached();
            }
        }
    }

    private bool CheckBlock()
    {
        if (Mathf.Abs(maxSpeed) < 0.1f)
        {
            return false;
        }

        // Counts consecutive frames that move less than 0.002 units; 20 such frames, about a third
        // of a second at 60 frames per second, count as arrival. A near-zero maxSpeed skips the
        // check without touching the count.
        if (Vector3.Distance(lastPosition, tr.position) < 0.002f)
        {
            blockedFrame++;
        }
        else
        {
            blockedFrame = 0;
        }
        lastPosition = tr.position;

        return blockedFrame >= MAX_BLOCK_FRAME;
    }
}
