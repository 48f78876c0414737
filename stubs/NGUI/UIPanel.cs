// Stand-in for NGUI's UIPanel (Tasharen): holds alpha, depth and clipping, gives its rectangle to
// anchors and bounds; nothing draws.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public bool hasClipping { get { return mClipping != UIDrawCall.Clipping.None; } }

    /// <summary>Clip rectangle before the scroll offset: centre x, y and size z, w.</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>
    /// The visible rectangle in local space: the clip region moved by the offset when clipped,
    /// else the screen in UI units.
    /// </summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (hasClipping)
            {
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
            }
            Vector2 size = GetViewSize();
            return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
        }
    }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - 0.5f * cr.z;
            float y0 = cr.y - 0.5f * cr.w;
            float x1 = x0 + cr.z;
            float y1 = y0 + cr.w;
            Transform t = cachedTransform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)),
                t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y0, 0f)),
            };
        }
    }

    /// <summary>Rebuilds the draw calls in NGUI; here nothing is drawn, so nothing to do.</summary>
    public void Refresh()
    {
    }

    public override Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] sides = new Vector3[]
        {
            Vector3.Lerp(c[0], c[1], 0.5f),
            Vector3.Lerp(c[1], c[2], 0.5f),
            Vector3.Lerp(c[2], c[3], 0.5f),
            Vector3.Lerp(c[3], c[0], 0.5f),
        };
        if (relativeTo != null)
        {
            for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        }
        return sides;
    }

    /// <summary>Panels are not moved by anchors here.</summary>
    protected override void OnAnchor()
    {
    }

    /// <summary>The screen size in the UI root's units (its active height), or in pixels without a root.</summary>
    Vector2 GetViewSize()
    {
        float sw = Mathf.Max(1, Screen.width);
        float sh = Mathf.Max(1, Screen.height);
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root == null) return new Vector2(sw, sh);
        float h = root.activeHeight;
        return new Vector2(h * sw / sh, h);
    }
}
