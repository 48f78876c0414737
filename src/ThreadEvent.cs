/*
 * Two data holders: ThreadEvent pairs a key with a list of parameters, and NotiData pairs an event
 * name with a single parameter.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 子线程事件
/// </summary>
public class ThreadEvent 
{
    public string  Key;
    public List<object> evParams = new List<object>();
}

public class NotiData
{
    public string evName;
    public object evParam;

    public NotiData(string name, object param)
    {
        evName = name;
        evParam = param;
    }
}
