/*
 * Base for scene objects that can hide their renderers, toggle their colliders and carry named
 * state actions and marks, and it inherits FX and resource cleanup from ResourceOwner. Renderers
 * and colliders are cached in Awake, and OnRendererUpdated re-caches the renderers and reapplies
 * the stored visibility. Character-scope marks belong to one instance, while world-scope marks
 * live in one static list shared by every instance until ClearWorldMarks empties it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayObject : ResourceOwner
{
    public enum MarkScope
    {
        Character,
        World
    }

    /// <summary>
    /// Static, so a world mark added through any instance is seen by all of them.
    /// </summary>
    private static List<string> stateWorldMarks = new List<string>();

    private Renderer[] renderers;
    private Collider[] colliders;

    private Dictionary<string, StartGlobalAction> stateGlobalActions = new Dictionary<string, StartGlobalAction>();
    private List<string> stateLocalMarks = new List<string>();

    public bool visible
    {
        get;
        private set;
    }

    protected virtual void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
        colliders = GetComponentsInChildren<Collider>();
        visible = true;
    }

    protected virtual void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Only renderers found at the last caching are touched, and visible records the setting so
    /// OnRendererUpdated can reapply it to renderers found later.
    /// </summary>
    public virtual void EnableRender(bool enabled)
    {
        visible = enabled;
        foreach (var r in renderers)
        {
            r.enabled = enabled;
        }
    }

    public virtual void EnableCollider(bool enabled)
    {
        foreach (var c in colliders)
        {
            c.enabled = enabled;
        }
    }

    public void OnRendererUpdated()
    {
        renderers = GetComponentsInChildren<Renderer>();
        EnableRender(visible);
    }

    public void RegisterStateGlobalAction(StartGlobalAction action)
    {
        // Empty names and names already registered are ignored, so the first action under a name
        // is kept.
        if (!string.IsNullOrEmpty(action.actionName) && !stateGlobalActions.ContainsKey(action.actionName))
        {
            stateGlobalActions[action.actionName] = action;
        }
    }

    public void UnregisterStateGlobalAction(string actionName)
    {
        if (stateGlobalActions.ContainsKey(actionName))
        {
            stateGlobalActions[actionName].Stop();
            stateGlobalActions.Remove(actionName);
        }
    }

    public void ClearStateGlobalAction()
    {
        foreach (var a in stateGlobalActions)
        {
            a.Value.Stop();
        }
        stateGlobalActions.Clear();
    }

    public bool ContainsStateGlobalAction(string actionName)
    {
        return stateGlobalActions.ContainsKey(actionName);
    }

    /// <summary>
    /// Marks are kept in lists, so the same mark added twice needs two removals before Contains
    /// reports false.
    /// </summary>
    public void AddStateGlobalMark(string mark, MarkScope scope)
    {
        if (scope == MarkScope.Character)
        {
            stateLocalMarks.Add(mark);
        }
        else
        {
            stateWorldMarks.Add(mark);
        }
    }

    public void RemoveStateGlobalMark(string mark, MarkScope scope)
    {
        if (scope == MarkScope.Character)
        {
            stateLocalMarks.Remove(mark);
        }
        else
        {
            stateWorldMarks.Remove(mark);
        }
    }

    public bool ContainsStateGlobalMark(string mark, MarkScope scope)
    {
        if (scope == MarkScope.Character)
        {
            return stateLocalMarks.Contains(mark);
        }
        else
        {
            return stateWorldMarks.Contains(mark);
        }
    }

    public static void ClearWorldMarks()
    {
        stateWorldMarks.Clear();
    }
}
