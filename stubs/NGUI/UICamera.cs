// Stand-in for NGUI's UICamera (Tasharen): the static touch and event state the game reads, and
// Notify, through which the stand-in raises NGUI events; no input is read.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification
    {
        None,
        Always,
        BasedOnDelta,
    }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject current;
        public GameObject pressed;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    /// <summary>Every enabled UICamera.</summary>
    public static List<UICamera> list = new List<UICamera>();

    public static MouseOrTouch currentTouch = null;
    public static Camera currentCamera = null;
    public static Vector3 lastWorldPosition = Vector3.zero;
    public static bool isDragging = false;
    public static GameObject hoveredObject = null;

    public static VoidDelegate onClick;
    public static BoolDelegate onSelect;

    static int mNotifying = 0;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    void Awake()
    {
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    /// <summary>
    /// Sends an NGUI event (OnClick, OnPress, OnDrag, OnSelect, ...) to an active object, as
    /// NGUI's touch processing does. The stand-in reads no input, so this is where events
    /// start: the matching static hook (onClick, onSelect) runs first, and without a current
    /// touch one is made at the mouse position for the call.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (mNotifying > 10) return;
        if (!NGUITools.GetActive(go)) return;

        bool madeTouch = false;
        if (currentTouch == null)
        {
            Vector3 mp = Input.mousePosition;
            currentTouch = new MouseOrTouch { pos = new Vector2(mp.x, mp.y), current = go, pressed = go };
            madeTouch = true;
        }
        if (currentCamera == null && list.Count > 0) currentCamera = list[0].cachedCamera;

        ++mNotifying;
        try
        {
            RaiseHook(go, funcName, obj);
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            --mNotifying;
            if (madeTouch) currentTouch = null;
        }
    }

    static void RaiseHook(GameObject go, string funcName, object obj)
    {
        if (funcName == "OnClick" && onClick != null) onClick(go);
        else if (funcName == "OnSelect" && onSelect != null && obj is bool) onSelect(go, (bool)obj);
    }
}
