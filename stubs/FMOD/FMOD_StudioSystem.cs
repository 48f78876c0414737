// Stand-in for the FMOD Studio legacy Unity integration's FMOD_StudioSystem: hands out silent event instances and updates them each frame.
using System.Collections.Generic;
using UnityEngine;

public class FMOD_StudioSystem : MonoBehaviour
{
    private static FMOD_StudioSystem sInstance;
    private readonly List<FMOD.Studio.EventInstance> instances = new List<FMOD.Studio.EventInstance>();

    public static FMOD_StudioSystem instance
    {
        get
        {
            if (sInstance == null)
            {
                var go = new GameObject("FMOD_StudioSystem");
                sInstance = go.AddComponent<FMOD_StudioSystem>();
                DontDestroyOnLoad(go);
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Every non-empty path names an event: there are no bank contents to look it up in.
    /// </summary>
    public FMOD.Studio.EventInstance GetEvent(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("FMOD Studio: event path is empty");
            return null;
        }
        var inst = new FMOD.Studio.EventInstance(path);
        instances.Add(inst);
        return inst;
    }

    // Stand-in only (what FMOD Studio's profiler shows): the event instances still alive.
    public List<FMOD.Studio.EventInstance> liveInstances
    {
        get { return new List<FMOD.Studio.EventInstance>(instances); }
    }

    void Update()
    {
        // The Studio system's update: pending starts and stops complete, released stopped instances go.
        for (int i = instances.Count - 1; i >= 0; --i)
        {
            instances[i].Advance();
            if (instances[i].isInvalid)
                instances.RemoveAt(i);
        }
    }

    void OnDestroy()
    {
        if (sInstance == this)
            sInstance = null;
    }
}
