// Stand-in for NGUI's UIWidget (Tasharen): holds colour, size, depth and pivot, lays itself out
// on its anchors; nothing draws.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public bool autoResizeBoxCollider = false;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(Mathf.Max(value, minWidth), mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, Mathf.Max(value, minHeight)); }
    }

    /// <summary>Changes the pivot without moving the rectangle on screen.</summary>
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            Transform t = cachedTransform;
            Vector3 pos = t.position;
            float z = t.localPosition.z;
            pos.x += before.x - after.x;
            pos.y += before.y - after.y;
            t.position = pos;
            pos = t.localPosition;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            pos.z = z;
            t.localPosition = pos;
        }
    }

    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            // Each call builds a new array here. NGUI fills and returns one array that it keeps
            // for the widget, so callers there must copy any values they want to hold.
            return new Vector3[]
            {
                new Vector3(x0, y0, 0f),
                new Vector3(x0, y1, 0f),
                new Vector3(x1, y1, 0f),
                new Vector3(x1, y0, 0f),
            };
        }
    }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = cachedTransform;
            for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    public virtual void SetDimensions(int w, int h)
    {
        if (mWidth == w && mHeight == h) return;
        mWidth = w;
        mHeight = h;
        if (autoResizeBoxCollider) ResizeCollider();
    }

    /// <summary>Fits a BoxCollider on this object to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        // Only a 3D BoxCollider is fitted here, sized straight from the width, height and pivot;
        // NGUI also fits a BoxCollider2D.
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector2 offset = pivotOffset;
        float x0 = -offset.x * mWidth;
        float y0 = -offset.y * mHeight;
        box.center = new Vector3(x0 + mWidth * 0.5f, y0 + mHeight * 0.5f, box.center.z);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }

    public override Vector3[] GetSides(Transform relativeTo)
    {
        Vector2 offset = pivotOffset;
        float x0 = -offset.x * mWidth;
        float y0 = -offset.y * mHeight;
        float x1 = x0 + mWidth;
        float y1 = y0 + mHeight;
        float cx = (x0 + x1) * 0.5f;
        float cy = (y0 + y1) * 0.5f;
        Transform t = cachedTransform;
        Vector3[] sides = new Vector3[]
        {
            t.TransformPoint(new Vector3(x0, cy, 0f)),
            t.TransformPoint(new Vector3(cx, y1, 0f)),
            t.TransformPoint(new Vector3(x1, cy, 0f)),
            t.TransformPoint(new Vector3(cx, y0, 0f)),
        };
        if (relativeTo != null)
        {
            for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        }
        return sides;
    }

    protected override void OnAnchor()
    {
        Transform trans = cachedTransform;
        Transform parent = trans.parent;
        Vector3 pos = trans.localPosition;
        Vector2 pvt = pivotOffset;

        // Sides without an anchor keep their current place.
        float lt = pos.x - pvt.x * mWidth;
        float rt = lt + mWidth;
        float bm = pos.y - pvt.y * mHeight;
        float tp = bm + mHeight;

        if (leftAnchor.target) lt = AnchorX(leftAnchor, parent);
        if (rightAnchor.target) rt = AnchorX(rightAnchor, parent);
        if (bottomAnchor.target) bm = AnchorY(bottomAnchor, parent);
        if (topAnchor.target) tp = AnchorY(topAnchor, parent);

        Vector3 newPos = new Vector3(Mathf.Lerp(lt, rt, pvt.x), Mathf.Lerp(bm, tp, pvt.y), pos.z);
        newPos.x = Mathf.Round(newPos.x);
        newPos.y = Mathf.Round(newPos.y);
        // No aspect-ratio rule is applied here. NGUI's keepAspectRatio setting can change w or h
        // at this point, and this stub does not have that setting.
        int w = Mathf.Max(Mathf.FloorToInt(rt - lt + 0.5f), minWidth);
        int h = Mathf.Max(Mathf.FloorToInt(tp - bm + 0.5f), minHeight);

        if ((pos - newPos).sqrMagnitude > 0.001f) trans.localPosition = newPos;
        SetDimensions(w, h);
    }

    float AnchorX(AnchorPoint ac, Transform parent)
    {
        Vector3[] sides = ac.GetSides(parent);
        if (sides != null) return NGUIMath.Lerp(sides[0].x, sides[2].x, ac.relative) + ac.absolute;
        return GetLocalPos(ac, parent).x + ac.absolute;
    }

    float AnchorY(AnchorPoint ac, Transform parent)
    {
        Vector3[] sides = ac.GetSides(parent);
        if (sides != null) return NGUIMath.Lerp(sides[3].y, sides[1].y, ac.relative) + ac.absolute;
        return GetLocalPos(ac, parent).y + ac.absolute;
    }
}
