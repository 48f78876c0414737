// Stand-in for NGUI's UIDragDropItem (Tasharen): follows the drag events its object receives
// (a clone follows them when cloneOnDrag) and is released over UICamera.hoveredObject.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    /// <summary>The item being dragged now (the clone when cloning).</summary>
    static UIDragDropItem mDragged;

    public bool cloneOnDrag = false;

    [System.NonSerialized] protected bool mDragging = false;

    protected void OnDragStart()
    {
        if (!enabled || mDragging || mDragged != null) return;
        if (cloneOnDrag)
        {
            GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
            item.mDragging = true;
            mDragged = item;
            item.OnDragDropStart();
        }
        else
        {
            mDragging = true;
            mDragged = this;
            OnDragDropStart();
        }
    }

    protected void OnDrag(Vector2 delta)
    {
        if (mDragged != null && mDragged.mDragging) mDragged.OnDragDropMove(delta);
    }

    protected void OnDragEnd()
    {
        UIDragDropItem item = mDragged;
        if (item == null) return;
        mDragged = null;
        item.mDragging = false;
        item.OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropStart()
    {
    }

    /// <summary>Moves the dragged item by a screen-pixel delta.</summary>
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        float scale = 1f;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root != null && Screen.height > 0) scale = (float)root.activeHeight / Screen.height;
        transform.localPosition += new Vector3(delta.x, delta.y, 0f) * scale;
    }

    /// <summary>A clone is destroyed on release; the item itself stays where it was dropped.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag) NGUITools.Destroy(gameObject);
    }
}
