/*
 * Makes the base follow component track an object found by scene path, through a child pivot
 * placed at offset under it. Binding is tried in Start and again each Update while target is null,
 * logging an error on each failed frame. The pivot is destroyed with this component.
 */
using UnityEngine;

public class UIFollowTargetEx : UIFollowTarget
{
    public string targetPath;
    public Vector3 offset = new Vector3(0, 4, 0);

    GameObject pivot;

    bool BindTarget()
    {
        GameObject goParent = GameObject.Find(targetPath);
        if (goParent == null)
        {
            return false;
        }

        pivot = new GameObject("UIPivot");
        pivot.transform.parent = goParent.transform;
        pivot.transform.localPosition = Vector3.zero;
        target = pivot.transform;
        target.localPosition = offset;
        return true;
    }

    void Start()
    {
        BindTarget();
        base.Start();
    }

    void Update()
    {
        if (target == null)
        {
            if (!BindTarget())
            {
                DebugEx.LogErrorFormatted("Target path invalid:{0}", targetPath);
                return;
            }
        }

        base.Update();
    }

    void OnDestroy()
    {
        Destroy(pivot);
    }
}
