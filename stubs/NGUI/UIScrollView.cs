// Stand-in for NGUI's UIScrollView (Tasharen): moves its panel's content on drags and drag
// amounts, keeps its scroll bars in step with the content's bounds; nothing draws.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    public OnDragNotification onDragFinished;

    /// <summary>The last drag step, in the content's local units.</summary>
    public Vector3 currentMomentum = Vector3.zero;

    UIPanel mPanel;
    bool mPressed;
    bool mDragStarted;
    bool mIgnoreCallbacks;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    public bool isDragging { get { return mPressed && mDragStarted; } }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    /// <summary>The content's bounds in the scroll view's local space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    void Start()
    {
        if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        UpdateScrollbars(true);
    }

    void OnScrollBar()
    {
        if (mIgnoreCallbacks) return;
        mIgnoreCallbacks = true;
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
        mIgnoreCallbacks = false;
    }

    /// <summary>
    /// Scrolls so that the view sits at x (0 left to 1 right) and y (0 top to 1 bottom) of the
    /// content; with updateScrollbars the bars follow, otherwise the content is moved.
    /// </summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;

        Vector4 clip = p.finalClipRegion;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float left = b.min.x + hx;
        float right = b.max.x - hx;
        float bottom = b.min.y + hy;
        float top = b.max.y - hy;
        if (p.clipping == UIDrawCall.Clipping.SoftClip)
        {
            left -= p.clipSoftness.x;
            right += p.clipSoftness.x;
            bottom -= p.clipSoftness.y;
            top += p.clipSoftness.y;
        }

        float ox = NGUIMath.Lerp(left, right, x);
        float oy = NGUIMath.Lerp(top, bottom, y);

        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (canMoveHorizontally) clip.x = ox;
        if (canMoveVertically) clip.y = oy;

        Vector4 cr = p.baseClipRegion;
        p.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
        if (updateScrollbars) UpdateScrollbars(true);
    }

    /// <summary>Moves the content by a local offset, keeping the clip region over the same view.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector2 co = p.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            p.clipOffset = co;
        }
        UpdateScrollbars(false);
    }

    /// <summary>
    /// recalculateBounds is ignored: the bounds are measured afresh on every call here, while NGUI
    /// reuses its cached bounds unless the flag is set.
    /// </summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        UIPanel p = panel;
        if (p == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
        Bounds b = bounds;
        Vector4 clip = p.finalClipRegion;

        if (horizontalScrollBar != null && b.max.x > b.min.x)
        {
            float half = HalfView(clip.z, p.clipping == UIDrawCall.Clipping.SoftClip ? p.clipSoftness.x : 0f);
            float contentMin = (clip.x - half) - b.min.x;
            float contentMax = b.max.x - (clip.x + half);
            UpdateScrollbar(horizontalScrollBar, contentMin, contentMax, b.max.x - b.min.x, half * 2f, false);
        }
        if (verticalScrollBar != null && b.max.y > b.min.y)
        {
            float half = HalfView(clip.w, p.clipping == UIDrawCall.Clipping.SoftClip ? p.clipSoftness.y : 0f);
            float contentMin = (clip.y - half) - b.min.y;
            float contentMax = b.max.y - (clip.y + half);
            UpdateScrollbar(verticalScrollBar, contentMin, contentMax, b.max.y - b.min.y, half * 2f, true);
        }
    }

    static float HalfView(float size, float softness)
    {
        int view = Mathf.RoundToInt(size);
        if ((view & 1) != 0) view -= 1;
        return Mathf.Round(view * 0.5f) - softness;
    }

    void UpdateScrollbar(UIProgressBar bar, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
    {
        mIgnoreCallbacks = true;
        float padding;
        if (viewSize < contentSize)
        {
            contentMin = Mathf.Clamp01(contentMin / contentSize);
            contentMax = Mathf.Clamp01(contentMax / contentSize);
            padding = contentMin + contentMax;
            bar.value = inverted ? ((padding > 0.001f) ? 1f - contentMin / padding : 0f) : ((padding > 0.001f) ? contentMin / padding : 1f);
        }
        else
        {
            contentMin = Mathf.Clamp01(-contentMin / contentSize);
            contentMax = Mathf.Clamp01(-contentMax / contentSize);
            padding = contentMin + contentMax;
            bar.value = inverted ? ((padding > 0.001f) ? 1f - contentMin / padding : 0f) : ((padding > 0.001f) ? contentMin / padding : 1f);
            if (contentSize > 0f)
            {
                contentMin = Mathf.Clamp01(contentMin / contentSize);
                contentMax = Mathf.Clamp01(contentMax / contentSize);
                padding = contentMin + contentMax;
            }
        }
        UIScrollBar sb = bar as UIScrollBar;
        if (sb != null) sb.barSize = 1f - padding;
        mIgnoreCallbacks = false;
    }

    /// <summary>A press starts a possible drag; the release ends it and reports onDragFinished.</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragStarted = false;
            currentMomentum = Vector3.zero;
            return;
        }
        // Release only ends the drag here. On release, NGUI's scroll view also springs the content
        // back inside the panel when restrictWithinPanel is set, and keeps coasting on its
        // momentum; this stub does neither.
        bool wasDragging = mPressed && mDragStarted;
        mPressed = false;
        mDragStarted = false;
        if (wasDragging && onDragFinished != null) onDragFinished();
    }

    /// <summary>Moves the content by a screen-pixel drag along the allowed axes.</summary>
    public void Drag(Vector2 delta)
    {
        if (!mPressed) return;
        mDragStarted = true;
        // The drag comes in as a screen-pixel delta and is scaled by UI units per pixel. NGUI's
        // Drag takes no delta and instead casts the current touch's ray onto a plane through the
        // content.
        Vector3 offset = new Vector3(delta.x, delta.y, 0f) * PixelToLocal();
        if (movement == Movement.Custom)
        {
            offset.x *= customMovement.x;
            offset.y *= customMovement.y;
        }
        else
        {
            if (!canMoveHorizontally) offset.x = 0f;
            if (!canMoveVertically) offset.y = 0f;
        }
        // currentMomentum holds only the last step here; NGUI blends each step into its momentum
        // and keeps scrolling by it after release.
        currentMomentum = offset;
        MoveRelative(offset);
    }

    void OnPress(bool pressed) { Press(pressed); }
    void OnDrag(Vector2 delta) { Drag(delta); }

    /// <summary>UI units for one screen pixel below the UI root.</summary>
    float PixelToLocal()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root == null || Screen.height <= 0) return 1f;
        return (float)root.activeHeight / Screen.height;
    }
}
