/*
 * Drives tutorial steps on the UI from string commands. It finds objects by root and path through
 * UIUtils, then shows or hides them, attaches condition-based event triggers, and makes them
 * follow other objects. It also starts and stops named effects on a fixed plane, tracked by name
 * and position, and opens a mask around a widget. Awake must run first: it builds the effect
 * plane, locates the Tutorials root and its mask, and hides every tutorial child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITutorial : MonoBehaviour
{
    /// <summary>
    /// The plane faces -Z and passes through z = fxDepth. It is built once in Awake, so later
    /// changes to fxDepth do not move it.
    /// </summary>
    private Plane fxPlane;

    private Transform tutoRoot;
    private TutorialMask mask;

    public float fxDepth = 10;

    /// <summary>
    /// Identifies one effect slot by effect name and position string. The comparer lets a freshly
    /// built key find an earlier entry with equal strings.
    /// </summary>
    private class FXKey
    {
        public string fxName;
        public string pos;

        public class Comparer : IEqualityComparer<FXKey>
        {
            #region IEqualityComparer<FXKey> Members

            public bool Equals(FXKey x, FXKey y)
            {
                return x.fxName == y.fxName && x.pos == y.pos;
            }

            public int GetHashCode(FXKey obj)
            {
                // XOR of the two string hashes, so equal names and positions always hash alike.
                // Both strings must be non-null, which PlayUIFX and StopUIFX check first.
                return obj.fxName.GetHashCode() ^ obj.pos.GetHashCode();
            }

            #endregion
        }
    }

    /// <summary>
    /// Maps each slot to its spawned instance, or to null while a load is still pending.
    /// </summary>
    Dictionary<FXKey, GameObject> fxMap = new Dictionary<FXKey, GameObject>(new FXKey.Comparer());

    void Awake()
    {
        fxPlane = new Plane(Vector3.back, Vector3.forward * fxDepth);

        // The hierarchy must hold a Tutorials child containing a Mask with a TutorialMask, because
        // both are dereferenced directly.
        tutoRoot = transform.Find("Tutorials");

        mask = tutoRoot.Find("Mask").GetComponent<TutorialMask>();

        mask.Setup();

        Reset();
    }

    /// <summary>
    /// Deactivates every direct child of Tutorials, the Mask included. Deeper descendants keep
    /// their own flags but are hidden along with their parent.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < tutoRoot.childCount; i++)
        {
            tutoRoot.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void AddEvent(string root, string pos, string condition, string eventID)
    {
        GameObject go = FindUIObject(root, pos);

        if (go != null)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for any name not
            // defined in Condition.
            TutorialEventTrigger.Condition cond = (TutorialEventTrigger.Condition)System.Enum.Parse(typeof(TutorialEventTrigger.Condition), condition);
            TutorialEventTrigger trigger = go.AddComponentSafe<TutorialEventTrigger>();
            trigger.AddTrigger(cond, eventID);
        }
    }

    public void RemoveEvent(string root, string pos, string condition)
    {
        GameObject go = FindUIObject(root, pos);

        if (go != null)
        {
            TutorialEventTrigger.Condition cond = (TutorialEventTrigger.Condition)System.Enum.Parse(typeof(TutorialEventTrigger.Condition), condition);
            TutorialEventTrigger trigger = go.GetComponent<TutorialEventTrigger>();

            if (trigger != null)
            {
                trigger.RemoveTrigger(cond);
            }
        }
    }

    public void EnableUI(string pathRoot, string path, string posRoot, string pos, bool reposition, bool disableWithPos)
    {
        GameObject go = FindUIObject(pathRoot, path);

        if (go != null)
        {
            go.SetActive(true);

            UIUtils.ReplayTween(go);

            // The follow target is looked up with ignoreInactive true, unlike the object being
            // enabled.
            GameObject go2 = FindUIObject(posRoot, pos, true);

            if (go2 != null)
            {
                // Follower ties go to the position object, and disableWithPos is passed on as its
                // disableWithTarget flag.
                Follower follower = go.AddComponentSafe<Follower>();
                follower.disableWithTarget = disableWithPos;
                follower.ResetTarget(go2.transform);
            }

            if (reposition)
            {
                // When repositioning the object itself returns false, the parent is repositioned
                // instead.
                if (!UIUtils.Reposition(go, null, true))
                {
                    if (go.transform.parent)
                    {
                        UIUtils.Reposition(go.transform.parent.gameObject, null, true);
                    }
                }
            }
        }
    }

    public void DisableUI(string root, string path, bool reposition)
    {
        GameObject go = FindUIObject(root, path);

        if (go != null)
        {
            go.SetActive(false);

            // Only the parent is repositioned, since the object itself is now inactive.
            if (reposition && go.transform.parent)
            {
                UIUtils.Reposition(go.transform.parent.gameObject, null, true);
            }
        }
    }

    public void SetScrollViewDrag(string root, string path, float dragX, float dragY)
    {
        GameObject go = FindUIObject(root, path);

        if (go != null)
        {
            UIScrollView scrollView = go.GetComponent<UIScrollView>();

            // Does nothing when the found object has no UIScrollView.
            if (scrollView)
            {
                scrollView.SetDragAmount(dragX, dragY, false);
            }
        }
    }

    public void PlayUIFX(string fxName, string pos)
    {
        if (string.IsNullOrEmpty(fxName) || string.IsNullOrEmpty(pos))
        {
            return;
        }

        // A new key is built on each call, and lookups match it by value through the comparer.
        FXKey key = new FXKey { fxName = fxName, pos = pos };

        if (fxMap.ContainsKey(key)) // stop immediately (maybe fx failed loading callback was not invoked yet)
        {
            UIUtils.StopUIFX(fxMap[key]);
        }

        // Null marks the slot as pending, so the load callback knows the effect is still wanted.
        // StopUIFX removing the key is what cancels it.
        fxMap[key] = null;

        // On load, whatever is stored for the slot is stopped before the new instance replaces it.
        // If the key was removed meanwhile, the new instance is stopped at once. For example, Play
        // then Stop before loading finishes leaves no key, so the callback stops the instance.
        UIUtils.PlayUIFX(fxName, fxPlane, pos, false, (instance) =>
            {
                if (fxMap.ContainsKey(key))
                {
                    UIUtils.StopUIFX(fxMap[key]);
                    fxMap[key] = instance;
                }
                else // stoped
                {
                    UIUtils.StopUIFX(instance);
                    return;
                }
            }
        );
    }

    public void StopUIFX(string fxName, string pos)
    {
        if (string.IsNullOrEmpty(fxName) || string.IsNullOrEmpty(pos))
        {
            return;
        }

        FXKey key = new FXKey { fxName = fxName, pos = pos };

        if (fxMap.ContainsKey(key))
        {
            UIUtils.StopUIFX(fxMap[key]);
            // The key is removed, not just its effect stopped, so a pending load callback sees
            // that the effect was cancelled.
            fxMap.Remove(key);
        }
    }

    /// <summary>
    /// Logs an error instead of opening when the target has no UIWidget, and target itself must be
    /// non-null.
    /// </summary>
    public void ShowMask(Transform target, string tip, bool disableWithTarget)
    {
        UIWidget targetWidget = target.GetComponent<UIWidget>();

        if (targetWidget != null)
        {
            mask.Open(targetWidget, tip, disableWithTarget);
        }
        else
        {
            DebugEx.LogErrorFormatted("Cannot find UIWidget from {0} when show tutorial mask.", target.name);
        }
    }

    public void CloseMask()
    {
        mask.Close();
    }

    /// <summary>
    /// Every lookup above goes through this pass-through, with ignoreInactive defaulting to false.
    /// </summary>
    public GameObject FindUIObject(string root, string path, bool ignoreInactive = false)
    {
        return UIUtils.FindUIObject(root, path, ignoreInactive);
    }
}
