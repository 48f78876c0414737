/*
 * Relays NGUI input messages and enable or disable notices received here to a target object by
 * SendMessage, with the same method name and argument. The target can be set directly, or it is
 * looked up by root and name on each enable while it is still unset. With no target, nothing is
 * sent.
 */
using UnityEngine;

/// <summary>
/// UIEventListener的替代品。目的是自动转发子集的Message.
/// </summary>

public class UIForwardAllEvents : MonoBehaviour
{
    public GameObject target;
    public string targetRoot;
    public string targetName;

    void OnEnable()
    {
        if (target == null && !string.IsNullOrEmpty(targetName))
        {
            // The lookup runs before OnEnable is forwarded, so a newly found target receives that
            // message too.
            target = UIUtils.FindUIObject(targetRoot, targetName, false);
        }

        Send("OnEnable");
    }

    void OnSubmit() { Send("OnSubmit"); }
    void OnClick() { Send("OnClick"); }
    void OnDoubleClick() { Send("OnDoubleClick"); }
    void OnHover(bool isOver) { Send("OnHover", isOver); }
    void OnPress(bool isPressed) { Send("OnPress", isPressed); }
    void OnSelect(bool selected) { Send("OnSelect", selected); }
    void OnScroll(float delta) { Send("OnScroll", delta); }
    void OnDragStart() { Send("OnDragStart"); }
    void OnDrag(Vector2 delta) { Send("OnDrag", delta); }
    void OnDragOver() { Send("OnDragOver"); }
    void OnDragOut() { Send("OnDragOut"); }
    void OnDragEnd() { Send("OnDragEnd"); }
    void OnDrop(GameObject go) { Send("OnDrop", go); }
    void OnKey(KeyCode key) { Send("OnKey", key); }
    void OnTooltip(bool show) { Send("OnTooltip", show); }
    void OnDisable() { Send("OnDisable"); }

    /// <summary>
    /// Send the specified notification.
    /// </summary>

    void Send(string msg)
    {
        if (target)
        {
            // DontRequireReceiver lets the target lack a matching method without an error being
            // logged.
            target.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Send the specified notification.
    /// </summary>

    void Send(string msg, object value)
    {
        if (target)
        {
            target.SendMessage(msg, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
