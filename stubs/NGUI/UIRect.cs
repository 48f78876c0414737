// Stand-in for NGUI's UIRect (Tasharen): the anchor points and their update, nothing draws.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        /// <summary>
        /// The target's four side midpoints (left, top, right, bottom) in relativeTo's space, or
        /// null when the target has no rectangle (a plain transform).
        /// </summary>
        public Vector3[] GetSides(Transform relativeTo)
        {
            if (target == null) return null;
            UIRect rect = target.GetComponent<UIRect>();
            return rect != null ? rect.GetSides(relativeTo) : null;
        }
    }

    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    bool mAnchorsCached;
    bool mStarted;

    public Transform cachedTransform { get { return transform; } }

    public abstract float alpha { get; set; }

    public bool isAnchoredHorizontally { get { return leftAnchor.target != null || rightAnchor.target != null; } }
    public bool isAnchoredVertically { get { return bottomAnchor.target != null || topAnchor.target != null; } }
    public bool isAnchored { get { return isAnchoredHorizontally || isAnchoredVertically; } }

    /// <summary>
    /// The rectangle's side midpoints (left, top, right, bottom), in relativeTo's local space when
    /// given, else in world space.
    /// </summary>
    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        return null;
    }

    protected virtual void OnEnable()
    {
        if (mStarted && updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors();
    }

    protected virtual void Start()
    {
        mStarted = true;
        UpdateAnchors();
    }

    protected virtual void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
    }

    public void ResetAnchors()
    {
        mAnchorsCached = true;
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
        UpdateAnchors();
    }

    /// <summary>Moves and resizes the rectangle to its anchors now.</summary>
    public void UpdateAnchors()
    {
        if (!mAnchorsCached) ResetAnchors();
        if (isAnchored) OnAnchor();
    }

    protected abstract void OnAnchor();

    /// <summary>
    /// Anchors all four sides to go's rectangle (relative 0 for left/bottom, 1 for right/top) with
    /// the given pixel offsets, and lays the rectangle out at once.
    /// </summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAndUpdateAnchors();
    }

    /// <summary>The anchor target's position in the given parent's space.</summary>
    protected Vector3 GetLocalPos(AnchorPoint ac, Transform trans)
    {
        if (ac.target == null) return Vector3.zero;
        Vector3 pos = ac.target.position;
        return trans != null ? trans.InverseTransformPoint(pos) : pos;
    }
}
