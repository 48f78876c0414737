// Stand-in for NGUI's NGUITools (Tasharen): the scene helpers the game calls (AddChild, AddWidget,
// FindInParents, SetLayer, SetActive ...); PlaySound plays through FMOD, the game's change to NGUI.
using UnityEngine;

public static class NGUITools
{
    public static void PlaySound(FmodAudioClip clip)
    {
        PlaySound(clip, 1f, 1f);
    }

    /// <summary>A one-shot through the game's SoundManager; FMOD events take no pitch.</summary>
    public static void PlaySound(FmodAudioClip clip, float volume, float pitch)
    {
        SoundManager.Instance.PlaySound(clip, volume, 0f, 0f);
    }

    /// <summary>A new empty child of parent, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A copy of prefab placed at the parent's origin, unrotated and unscaled, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>One more than the deepest widget at or below go, or 0 without widgets.</summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
        {
            depth = Mathf.Max(depth, w.depth);
        }
        return depth + 1;
    }

    /// <summary>
    /// A new child named after the widget type ("Sprite" for UISprite) carrying a 100x100 widget
    /// drawn above the others under go.
    /// </summary>
    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = CalculateNextDepth(go);
        GameObject child = AddChild(go);
        string name = typeof(T).Name;
        child.name = name.StartsWith("UI") ? name.Substring(2) : name;
        T widget = child.AddComponent<T>();
        widget.width = 100;
        widget.height = 100;
        widget.depth = depth;
        return widget;
    }

    /// <summary>The component on go or its nearest parent that has one.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        return FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>The first camera that renders the layer: UI cameras first, then the main camera, then any enabled one.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        foreach (UICamera uic in UICamera.list)
        {
            Camera c = uic.cachedCamera;
            if (c != null && (c.cullingMask & layerMask) != 0) return c;
        }
        Camera cam = Camera.main;
        if (cam != null && (cam.cullingMask & layerMask) != 0) return cam;
        foreach (Camera c in Object.FindObjectsOfType<Camera>())
        {
            if (c != null && c.enabled && (c.cullingMask & layerMask) != 0) return c;
        }
        return null;
    }

    /// <summary>Puts go and everything below it on the layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// Deactivates go, or activates it; as in NGUI, activating also activates its children
    /// (recursively) when none of them is active yet.
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).gameObject.activeSelf) return;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Activate(t.GetChild(i));
        }
    }

    /// <summary>Destroys an object; a GameObject (or a Transform's object) is first taken off its parent.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go == null && obj is Transform) go = ((Transform)obj).gameObject;
        if (go != null)
        {
            go.transform.parent = null;
            Object.Destroy(go);
        }
        else
        {
            Object.Destroy(obj);
        }
    }
}
