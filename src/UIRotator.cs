/*
 * Turns drag input into gliding rotation deltas. OnDrag adds each delta to an accumulator. Each
 * LateUpdate passes part of it to onRotate, scaled by rotationFactor, until it is used up. A new
 * press clears whatever is left.
 */
using UnityEngine;

public class UIRotator : MonoBehaviour
{
    public delegate void RatateDelegate(Vector2 delta);
    public RatateDelegate onRotate;

    public Vector2 rotationFactor = new Vector2(0.4f, 0.1f);
    private Vector2 accumulation = Vector2.zero;
    public float stepFactor = 0.2f;
    public float minStep = 0.2f;

    void LateUpdate()
    {
        if (onRotate == null)
        {
            return;
        }

        // With no listener the accumulator is not drained, so drags keep adding up until a
        // listener is set or Stop runs.
        if (accumulation == Vector2.zero)
        {
            return;
        }

        Vector2 step;
        // Small remainders go out whole so the glide ends; larger ones give up a stepFactor share.
        // For example, accumulation (10, 0) with stepFactor 0.2 gives step (2, 0) and leaves (8,
        // 0); scaled by (0.4, 0.1), onRotate receives (0.8, 0).
        if (accumulation.sqrMagnitude <= minStep*minStep)
        {
            step = accumulation;
            accumulation = Vector2.zero;
        }
        else
        {
            step = accumulation*stepFactor;
            accumulation -= step;
        }
        step.Scale(rotationFactor);
        onRotate(step);
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            Stop();
        }
    }

    void OnDrag(Vector2 delta)
    {
        accumulation += delta;
    }

    public void Stop()
    {
        accumulation = Vector2.zero;
    }
}
