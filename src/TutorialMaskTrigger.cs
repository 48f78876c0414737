/*
 * Records whether its object is currently pressed, for TutorialMask's deferred close.
 */
using UnityEngine;

public class TutorialMaskTrigger : MonoBehaviour
{
    public bool pressed { get; private set; }

    void OnPress(bool pressed)
    {
        this.pressed = pressed;
    }
}
