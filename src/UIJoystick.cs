/*
 * On-screen joystick driven by NGUI press and drag. A press starts input, drags update the touch
 * point on a plane through this object, and LateUpdate turns the touch's offset from the joystick
 * centre into an axis of at most unit length. In Fixed mode the joystick stays visible and can be
 * pinned to fixedCenter; in the other modes it appears at the press point, and Follow drags it
 * after a finger that goes past the radius. onMoveStart and onMoveEnd fire as the axis leaves and
 * returns to zero, and onMove fires each frame it is nonzero.
 */
using UnityEngine;

public class UIJoystick : MonoBehaviour
{
    public enum Mode
    {
        Fixed,
        Pinned,
        Follow,
    }

    public delegate void MoveStartDelegate();
    public delegate void MoveEndDelegate();
    public delegate void MoveDelegate(Vector2 axis);

    public Mode mode;
    public Transform joystick;
    public Transform thumb;
    public Transform fixedCenter;
    /// <summary>
    /// World-space radius that clamps the thumb and scales the axis; Awake marks the component
    /// invalid unless it is positive.
    /// </summary>
    public float joystickRadius = 0.1f;
    public float baseFollowSpeed = 1;
    public float baseFollowDistance = 0.2f;

    public MoveStartDelegate onMoveStart;
    public MoveDelegate onMove;
    public MoveEndDelegate onMoveEnd;

    Vector2 axis = Vector2.zero;
    UITweener joyTweener;
    Plane plane;
    bool isStarted = false;
    /// <summary>
    /// Outside Fixed mode this stays false after a press until a drag hits the plane, so the axis
    /// stays zero until the finger moves.
    /// </summary>
    bool isTouching = false;
    public bool isValid { get; private set; }
    Vector3 touchPos;

    Camera _cam;
    Camera chachedCamera { get { if (_cam == null) _cam = NGUITools.FindCameraForLayer(gameObject.layer); return _cam; } }

    void Awake()
    {
        // When invalid, every input and update path returns early and the component does nothing.
        isValid = joystick != null && thumb != null && joystickRadius > 0;
        if (isValid)
        {
            // Touches are projected onto a plane facing along the z axis through this object's
            // position at Awake.
            plane = new Plane(Vector3.back, transform.position);
            joyTweener = joystick.GetComponent<UITweener>() as UITweener;
            SetMode(mode);
        }
    }

    void LateUpdate()
    {
        if (!isValid) return;

        if (mode == Mode.Fixed && fixedCenter)
        {
            joystick.position = fixedCenter.position;
        }

        UpdateJoystick();
    }

    public void SetMode(Mode mode)
    {
        this.mode = mode;
        if (!isValid) return;

        if (mode == Mode.Fixed)
        {
            joystick.gameObject.SetActive(true);
            SetJoyReleased(true);
        }
        else
        {
            joystick.gameObject.SetActive(false);
            SetJoyReleased(false);
        }
    }

    void SetJoyReleased(bool released)
    {
        if (joyTweener)
        {
            // Rewinding first makes each release play the tween from its start, while a press
            // leaves it at its first frame, disabled.
            joyTweener.ResetToBeginning();
            if (released)
            {
                joyTweener.PlayForward();
            }
            else
            {
                joyTweener.enabled = false;
            }
        }
    }

    public void Stop()
    {
        if (isStarted)
        {
            isStarted = false;
            thumb.localPosition = Vector3.zero;
            if (this.mode == Mode.Fixed)
            {
                SetJoyReleased(true);
            }
            else
            {
                joystick.gameObject.SetActive(false);
            }

            // onMoveEnd fires only if the axis was nonzero, so a tap with no movement ends
            // silently.
            if (axis != Vector2.zero)
            {
                axis = Vector2.zero;
                if (onMoveEnd != null)
                {
                    onMoveEnd();
                }
            }
        }
    }

    bool GetTouchPos(out Vector3 pos)
    {
        Ray ray = chachedCamera.ScreenPointToRay(UICamera.currentTouch.pos);
        float dis;
        if (plane.Raycast(ray, out dis))
        {
            pos = ray.GetPoint(dis);
            return true;
        }
        pos = Vector3.zero;
        return false;
    }

    void OnPress(bool pressed)
    {
        if (!isValid) return;

        if (pressed)
        {
            if (GetTouchPos(out touchPos))
            {
                isStarted = true;
                axis = Vector2.zero;
                thumb.localPosition = Vector3.zero;
                if (this.mode == Mode.Fixed)
                {
                    isTouching = true;
                    SetJoyReleased(false);
                }
                else
                {
                    joystick.gameObject.SetActive(true);
                    joystick.position = touchPos;
                    isTouching = false;
                }
            }
        }
        else
        {
            Stop();
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (!isStarted)
            return;

        isTouching = GetTouchPos(out touchPos);
    }

    void UpdateJoystick()
    {
        if (!isStarted || !isTouching)
            return;

        // With radius 0.1 and a touch 0.3 to the right, pos clamps to (0.1, 0, 0) and the axis is
        // (1, 0); in Follow mode the joystick moves toward the point 0.1 short of the touch.
        Vector3 pos = touchPos - joystick.position;

        if (pos.magnitude > joystickRadius)
        {
            pos = pos.normalized * joystickRadius;
            if (mode == Mode.Follow)
            {
                Follow(touchPos - pos);
            }
        }
        thumb.localPosition = thumb.InverseTransformVector(pos);

        Vector2 preaxis = axis;

        axis.x = pos.x / joystickRadius;
        axis.y = pos.y / joystickRadius;

        // Start and end callbacks fire only when the axis crosses between zero and nonzero
        // compared with the previous frame.
        if (axis == Vector2.zero)
        {
            if (preaxis != Vector2.zero && onMoveEnd != null)
            {
                onMoveEnd();
            }
        }
        else
        {
            if (preaxis == Vector2.zero && onMoveStart != null)
            {
                onMoveStart();
            }
            if (onMove != null)
            {
                onMove(axis);
            }
        }
    }

    void Follow(Vector3 target)
    {
        // A non-positive speed or distance turns following off.
        if (baseFollowSpeed <= 0 || baseFollowDistance <= 0) return;

        Vector3 direction = ((Vector3)target) - joystick.position;
        float dis = direction.magnitude;
        float speed = baseFollowSpeed * Time.deltaTime;
        if (dis > speed)
        {
            // The step grows with the gap: with a base distance of 0.2, a gap of 0.6 moves three
            // times the base speed, and gaps under 0.2 use the base speed.
            float times = Mathf.Max(1.0f, dis / baseFollowDistance);
            Vector3 offect = direction.normalized * speed * times;
            joystick.position += offect;
        }
        else
        {
            // Snaps to the target when one frame's step would overshoot it.
            joystick.position = target;
        }
    }
}
