using System;
using UnityEngine;

/// <summary>
/// UI helpers: finding UI objects by root and path, effects shown over UI objects, and layout
/// refresh. A UI effect sits on a plane given in the rendering camera's own space (z = depth in
/// front of it), under the UI object's screen position.
/// </summary>
public static class UIUtils
{
    /// <summary>
    /// The object at path below the UI object named root (an active object, or a child of a
    /// UIRoot, active or not); root itself when path is empty. With ignoreInactive, an object that
    /// is not active in the hierarchy counts as not found.
    /// </summary>
    public static GameObject FindUIObject(string root, string path, bool ignoreInactive)
    {
        Transform rootTr = FindUIRoot(root);
        if (rootTr == null)
        {
            return null;
        }

        Transform target = string.IsNullOrEmpty(path) ? rootTr : rootTr.Find(path);
        if (target == null || (ignoreInactive && !target.gameObject.activeInHierarchy))
        {
            return null;
        }

        return target.gameObject;
    }

    private static Transform FindUIRoot(string root)
    {
        if (string.IsNullOrEmpty(root))
        {
            return null;
        }

        GameObject go = GameObject.Find(root);
        if (go != null)
        {
            return go.transform;
        }

        foreach (UIRoot uiRoot in UnityEngine.Object.FindObjectsOfType<UIRoot>())
        {
            Transform tr = uiRoot.transform.Find(root);
            if (tr != null)
            {
                return tr;
            }
        }

        return null;
    }

    /// <summary>
    /// The head info on go, with its elements already looked up.
    /// </summary>
    public static CharacterHeadInfo GetLoadedCharacterHeadInfo(GameObject go)
    {
        CharacterHeadInfo headInfo = go.AddComponentSafe<CharacterHeadInfo>();
        headInfo.Load();
        return headInfo;
    }

    /// <summary>
    /// Loads the effect and shows it over uiObj; with follow it keeps to uiObj every frame. cb gets
    /// the instance once loaded; it is not called when the effect cannot be loaded or uiObj is gone
    /// by then.
    /// </summary>
    public static void PlayUIFX(string fxName, Plane plane, GameObject uiObj, bool follow, Action<GameObject> cb)
    {
        if (string.IsNullOrEmpty(fxName) || uiObj == null)
        {
            return;
        }

        ResourceManager.Instance.LoadEffect(fxName, (prefab) =>
        {
            if (prefab == null || uiObj == null)
            {
                return;
            }

            GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
            NGUITools.SetLayer(instance, uiObj.layer);

            Vector3 pos;
            if (TryGetFXPos(instance, plane, uiObj, out pos))
            {
                instance.transform.position = pos;
            }

            if (follow)
            {
                UIFollowUIObject follower = instance.AddComponent<UIFollowUIObject>();
                follower.uiObject = uiObj;
                follower.fxPlane = plane;
            }

            if (cb != null)
            {
                cb(instance);
            }
        });
    }

    /// <summary>
    /// uiObjName is looked up with GameObject.Find, so it may be a path.
    /// </summary>
    public static void PlayUIFX(string fxName, Plane plane, string uiObjName, bool follow, Action<GameObject> cb)
    {
        GameObject uiObj = string.IsNullOrEmpty(uiObjName) ? null : GameObject.Find(uiObjName);
        if (uiObj == null)
        {
            DebugEx.LogWarningFormatted("Cannot find UI object [{0}] for UI FX [{1}]", uiObjName, fxName);
            return;
        }

        PlayUIFX(fxName, plane, uiObj, follow, cb);
    }

    /// <summary>
    /// depth is the distance in front of the camera, as UIPlayFX.fxDepth.
    /// </summary>
    public static void PlayUIFX(string fxName, int depth, GameObject uiObj, bool follow, Action<GameObject> cb)
    {
        PlayUIFX(fxName, new Plane(Vector3.back, Vector3.forward * depth), uiObj, follow, cb);
    }

    public static void StopUIFX(GameObject instance)
    {
        if (instance != null)
        {
            UnityEngine.Object.Destroy(instance);
        }
    }

    /// <summary>
    /// Where fx should stand to appear over uiObj: the ray through uiObj's screen position, from
    /// the camera that renders fx, meets plane (in that camera's space). False when no camera
    /// renders them or the ray misses the plane.
    /// </summary>
    public static bool TryGetFXPos(GameObject fx, Plane plane, GameObject uiObj, out Vector3 pos)
    {
        pos = Vector3.zero;
        Camera uiCamera = NGUITools.FindCameraForLayer(uiObj.layer);
        Camera fxCamera = fx != null ? NGUITools.FindCameraForLayer(fx.layer) : null;
        if (fxCamera == null)
        {
            fxCamera = uiCamera;
        }
        if (uiCamera == null || fxCamera == null)
        {
            return false;
        }

        Vector3 screenPos = uiCamera.WorldToScreenPoint(uiObj.transform.position);
        Ray ray = fxCamera.ScreenPointToRay(screenPos);
        Transform camTr = fxCamera.transform;
        Ray localRay = new Ray(camTr.InverseTransformPoint(ray.origin), camTr.InverseTransformDirection(ray.direction));

        float enter;
        if (!plane.Raycast(localRay, out enter))
        {
            return false;
        }

        pos = camTr.TransformPoint(localRay.GetPoint(enter));
        return true;
    }

    /// <summary>
    /// Lays out go's UITable or UIGrid, now or on its next LateUpdate, and calls onDone after the
    /// layout. False when go has neither.
    /// </summary>
    public static bool Reposition(GameObject go, Action onDone, bool immediate)
    {
        if (go == null)
        {
            return false;
        }

        UITable table = go.GetComponent<UITable>();
        if (table != null)
        {
            if (onDone != null)
            {
                table.onReposition = () => onDone();
            }
            if (immediate)
            {
                table.Reposition();
            }
            else
            {
                table.repositionNow = true;
            }
            return true;
        }

        UIGrid grid = go.GetComponent<UIGrid>();
        if (grid != null)
        {
            if (onDone != null)
            {
                grid.onReposition = () => onDone();
            }
            if (immediate)
            {
                grid.Reposition();
            }
            else
            {
                grid.repositionNow = true;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Restarts every tween on go and below it from the beginning.
    /// </summary>
    public static void ReplayTween(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        foreach (UITweener tween in go.GetComponentsInChildren<UITweener>())
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
