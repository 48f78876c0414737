/*
 * Keeps this object at a target's position plus an offset each frame, optionally deactivating
 * itself when the target becomes inactive.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public bool disableWithTarget
    {
        get;
        set;
    }
    private Transform _tr;
    private Transform tr
    {
        get
        {
            if (!_tr)
            {
                _tr = transform;
            }
            return _tr;
        }
    }

    void Awake()
    {
        // Runs one placement at once so the object is in place before its first frame.
        Update();
    }

    void Update()
    {
        if (target && tr)
        {
            if (disableWithTarget && !target.gameObject.activeInHierarchy)
            {
                tr.gameObject.SetActive(false);
            }
            else
            {
                tr.position = target.position;
                // Translate defaults to local space, so the offset follows this object's own axes
                // rather than world axes.
                tr.Translate(offset);
            }
        }
    }
    public void ResetTarget(Transform target)
    {
        this.target = target;
        Update();
    }

    public void ResetTarget(Transform target,Vector3 offset)
    {
        // The offset is set first so the immediate update in the other overload already uses it.
        this.offset = offset;
        ResetTarget(target);
    }


}
