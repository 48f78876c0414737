// Stand-in for the HUD Text add-on's UIFollowTarget (Tasharen), with the game's changes (UpdateOnce,
// enableUpdate, visibleStatusHandler): places its object over the target's screen position, mapped
// from the target's camera into the UI camera.
using System;
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;

    /// <summary>Without a visibleStatusHandler, the children are hidden while the target is off screen.</summary>
    public bool disableIfInvisible = true;

    /// <summary>Follow every frame; when false the object moves only on UpdateOnce.</summary>
    public bool enableUpdate = true;

    /// <summary>Told whether the target is on screen whenever that changes; replaces the hiding of the children.</summary>
    public Action<bool> visibleStatusHandler;

    Transform mTrans;
    int mIsVisible = -1;

    public bool isVisible { get { return mIsVisible == 1; } }

    protected void Awake()
    {
        mTrans = transform;
    }

    protected void Start()
    {
        if (target != null && enableUpdate) UpdateOnce(false);
    }

    protected void Update()
    {
        if (enableUpdate && target != null) UpdateOnce(false);
    }

    /// <summary>
    /// Moves the object over the target now. With forceVisibleStatus the visibility is reported
    /// (or applied to the children) even when it has not changed.
    /// </summary>
    public void UpdateOnce(bool forceVisibleStatus)
    {
        if (target == null) return;
        if (mTrans == null) mTrans = transform;
        if (gameCamera == null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        if (gameCamera == null || uiCamera == null) return;

        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
        int visible = (gameCamera.orthographic || pos.z > 0f) && pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f ? 1 : 0;

        if (mIsVisible != visible || forceVisibleStatus)
        {
            mIsVisible = visible;
            if (visibleStatusHandler != null)
            {
                visibleStatusHandler(visible == 1);
            }
            else if (disableIfInvisible)
            {
                for (int i = 0; i < mTrans.childCount; ++i)
                {
                    NGUITools.SetActive(mTrans.GetChild(i).gameObject, visible == 1);
                }
            }
        }

        if (visible == 1)
        {
            pos = uiCamera.ViewportToWorldPoint(pos);
            if (mTrans.parent != null) pos = mTrans.parent.InverseTransformPoint(pos);
            pos.z = 0f;
            mTrans.localPosition = pos;
        }
        OnUpdate(visible == 1);
    }

    protected virtual void OnUpdate(bool isVisible)
    {
    }
}
