/*
 * Loads curve data on Awake, persists across scenes and exposes itself as Instance.
 */
using UnityEngine;
using LuaInterface;

public class PassiveAnimCurveManager : AnimCurveManager
{
    public static PassiveAnimCurveManager Instance = null;

    void Awake()
    {
    	InitData();
        DontDestroyOnLoad(gameObject);
    	Instance = this;
    }
}
