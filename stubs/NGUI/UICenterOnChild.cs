// Stand-in for NGUI's UICenterOnChild (Tasharen): when a drag of its scroll view ends, centres the
// child nearest to the view's centre (at once, no spring) and calls onFinished.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public SpringPanel.OnFinished onFinished;

    UIScrollView mScrollView;

    void Start()
    {
        Recenter();
    }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    public void Recenter()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView == null) return;
            mScrollView.onDragFinished += OnDragFinished;
        }
        UIPanel panel = mScrollView.panel;
        if (panel == null) return;

        Vector3[] corners = panel.worldCorners;
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

        Transform closest = null;
        float min = float.MaxValue;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float sqr = (t.position - panelCenter).sqrMagnitude;
            if (sqr < min)
            {
                min = sqr;
                closest = t;
            }
        }
        if (closest == null) return;

        Transform panelTrans = panel.transform;
        Vector3 offset = panelTrans.InverseTransformPoint(closest.position) - panelTrans.InverseTransformPoint(panelCenter);
        if (!mScrollView.canMoveHorizontally) offset.x = 0f;
        if (!mScrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        mScrollView.MoveRelative(-offset);
        if (onFinished != null) onFinished();
    }
}
