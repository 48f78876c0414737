/*
 * Instantiates a UI prefab once under this transform on request and shifts its draw depths so it
 * sits at this loader's depth. With a root UIPanel, every panel inside is offset by the gap
 * between depth and the root panel's depth. Without one, every widget's depth is raised by depth.
 * Nested loaders also get depth added, so their own later loads stack above this one.
 */
using UnityEngine;

public class UIDynamicLoader : MonoBehaviour
{
    public GameObject prefab;
    private GameObject instance;
    public int depth = 1000;
    public bool syncLayer = true;

    public Transform LoadUI()
    {
        if (prefab == null)
        {
            DebugEx.LogErrorFormatted("No prefab to load for dynamic UI.");
            return null;
        }

        // Later calls return the cached instance without applying depth again.
        if (instance == null)
        {
            instance = (GameObject)Instantiate(prefab);
            instance.transform.AttachToParent(transform, false);
            instance.name = prefab.name;
            if (syncLayer)
            {
                instance.SetLayerIncludeChildren(gameObject.layer);
            }

            UIPanel rootPanel = instance.GetComponent<UIPanel>();
            if (rootPanel)
            {
                instance.AddComponent<UIAutoFit>();
                // With depth 1000 and a root panel at 5, fix is 995, so a child panel at 7 ends at
                // 1002 and relative order is kept.
                int fix = (depth - rootPanel.depth);
                UIPanel[] panels = instance.GetComponentsInChildren<UIPanel>(true);
                foreach (UIPanel p in panels)
                {
                    p.depth += fix;
                }
            }
            else
            {
                UIWidget[] widgets = instance.GetComponentsInChildren<UIWidget>(true);
                foreach (UIWidget widget in widgets)
                {
                    widget.depth += depth;
                }
            }

            UIDynamicLoader[] loaders = instance.GetComponentsInChildren<UIDynamicLoader>(true);
            foreach (UIDynamicLoader loader in loaders)
            {
                loader.depth += depth;
            }
        }

        return instance.transform;
    }

    [ContextMenu("Execute")]
    public void Execute()
    {

    }

    private void RevertOnSave(GameObject prefabInstance)
    {
        if (instance != null)
        {
            DestroyImmediate(instance);
            instance = null;
        }
    }
}
