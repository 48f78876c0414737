/*
 * Tracks effect objects and loaded resources owned by a component and releases both when it is
 * destroyed. Duplicate adds are ignored. Clearing stops each effect through FXManager and unloads
 * each non-null resource through the ResourceManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceOwner : MonoBehaviour
{
    private List<GameObject> fxList = new List<GameObject>();
    private List<Resource> resList = new List<Resource>();

    protected virtual void OnDestroy()
    {
        ClearFXs();
        ClearResources();
    }

    public void AddFX(GameObject fx)
    {
        if (!fxList.Contains(fx))
        {
            fxList.Add(fx);
        }
    }

    public void RemoveFX(GameObject fx)
    {
        fxList.Remove(fx);
    }

    public void ClearFXs()
    {
        // The list is copied and cleared first, so any RemoveFX or AddFX made while an effect
        // stops doesn't change the array being walked.
        var fxArray = fxList.ToArray();
        fxList.Clear();

        foreach (var f in fxArray)
        {
            FXManager.Instance.Stop(f);
        }
    }

    public void AddResource(Resource res)
    {
        if (!resList.Contains(res))
        {
            resList.Add(res);
        }
    }

    public void RemoveResource(Resource res)
    {
        resList.Remove(res);
    }

    public void ClearResources()
    {
        for (int i = 0, n = resList.Count; i < n; ++i)
        {
            if (resList[i] != null)
            {
                AppFacade.Instance.GetManager<ResourceManager>("ResourceManager").Unload(resList[i], false);
            }
        }
        resList.Clear();
    }
}
