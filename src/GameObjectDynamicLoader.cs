/*
 * Instantiates a prefab at Start under this object, under each of its original direct children, or
 * under both, depending on mode. InstantiatePrefab attaches each clone, renames it and can give it
 * its parent's layer.
 */
using UnityEngine;

public class GameObjectDynamicLoader : MonoBehaviour
{
    public enum InstantiationMode
    {
        InstantiateForSelf,
        InstantiateForChildren,
        InstantiateForBoth
    }

    public GameObject prefab;
    public InstantiationMode mode = InstantiationMode.InstantiateForSelf;
    public string alias;
    public bool syncLayer = false;
    public bool ignoreScale = true;

	void Start()
	{
        LoadObjects();
	}

    void LoadObjects()
    {
        if (prefab == null)
        {
            return;
        }

        int childCount = transform.childCount;
        if (mode == InstantiationMode.InstantiateForBoth || mode == InstantiationMode.InstantiateForSelf)
        {
            // Index 0 marks the clone made for this object; clones for children are numbered from
            // 1 upward.
            InstantiatePrefab(transform, 0);
        }
        if (mode == InstantiationMode.InstantiateForBoth || mode == InstantiationMode.InstantiateForChildren)
        {
            // childCount is read before any clone is added, so no clone is visited.
            for (int i = 0; i < childCount; i++)
            {
                InstantiatePrefab(transform.GetChild(i), i + 1);
            }
        }
    }

    void InstantiatePrefab(Transform parent, int index)
    {
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        go.transform.AttachToParent(parent, ignoreScale);
        // A non-empty alias gives every clone the same name.
        if (!string.IsNullOrEmpty(alias))
        {
            go.name = alias;
        }
        else
        {
            // Without an alias, the name joins the parent, the prefab name and the index: a prefab
            // Gem under child Slot at index 2 becomes Slot+Gem+2.
            go.name = string.Format("{0}+{1}+{2}", parent.name, go.name.Replace("(Clone)", string.Empty), index);
        }
        if (syncLayer)
        {
            go.SetLayerIncludeChildren(parent.gameObject.layer);
        }
    }
}
