/*
 * Detects taps on a 3D collider from the first touch, using an Idle/Pressed state machine. A press
 * must begin on the collider and the touch must end on it. The tap then runs onClick and
 * broadcasts On3DColliderClicked with the object's name. With no touches the state resets to Idle,
 * so an interrupted press never fires later. Hits count only when no NGUI object is hovered or the
 * hovered object is one of the listed input areas.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
[AddComponentMenu("NGUI/Clickable 3D Collider")]
public class UIClickableCollider : MonoBehaviour
{
    public Collider collider;

    private State state;

    public EventDelegate onClick = new EventDelegate();

    void Start()
    {
        // If no collider is assigned, the one on this object is used.
        if (!collider)
        {
            collider = GetComponent<Collider>();
        }
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector3 position = new Vector3(touch.position.x, touch.position.y);
            switch (state)
            {
                case State.Idle:
                    {
                        if (touch.phase == TouchPhase.Began && RayHit(position))
                        {
                            state = State.Pressed;
                        }
                    }
                    break;
                case State.Pressed:
                    {
                        // Ending the touch off the collider cancels the press without firing.
                        if (touch.phase == TouchPhase.Ended)
                        {
                            if (RayHit(position))
                            {
                                Execute();
                            }
                            state = State.Idle;
                        }
                    }
                    break;
            }
        }
        else
        {
            state = State.Idle;
        }
    }

    void Execute ()
    {
        onClick.Execute();
        Messenger.Broadcast("On3DColliderClicked", gameObject.name);
    }

    bool RayHit(Vector3 pos)
    {
        if (collider == null)
        {
            return false;
        }

        Camera cam = Singleton<GameMainCamera>.Instance.camera;
        if (cam == null)
        {
            return false;
        }

        GameObject uiHovered = UICamera.hoveredObject;
        // A hovered NGUI widget blocks the tap unless its name is in exceptions.
        if (uiHovered == null || exceptions.Contains(uiHovered.name))
        {
            Ray ray = cam.ScreenPointToRay(pos);
            RaycastHit hit;
            // Only this collider is tested, so other geometry in front of it does not block the
            // hit.
            return collider.Raycast(ray, out hit, float.MaxValue);
        }

        return false;
    }

    enum State
    {
        Idle,
        Pressed,
        Released,
    };

    /// <summary>
    /// Names of NGUI objects that do not block taps on the 3D collider.
    /// </summary>
    static List<string> exceptions = new List<string>
    {
        "GUI",
        "JoystickArea",
        "RotationArea",
    };
}
