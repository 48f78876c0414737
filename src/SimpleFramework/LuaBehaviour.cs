using UnityEngine;

/// <summary>
/// Forwards a component's events to the Lua table named after its GameObject, once the Lua
/// runtime has started (initialize).
/// </summary>
public class LuaBehaviour : View
{
    public static bool initialize = false;

    protected AssetBundle bundle;
    protected string data;

    protected void Awake()
    {
        CallMethod("Awake", gameObject);
    }

    public void OnInit(AssetBundle bundle, string text = null)
    {
        this.bundle = bundle;
        this.data = text;
    }

    /// <summary>
    /// Calls the Lua function &lt;object name&gt;.&lt;func&gt;; returns null before Lua starts or
    /// when the function does not exist.
    /// </summary>
    protected object[] CallMethod(string func, params object[] args)
    {
        if (!initialize || LuaManager == null)
        {
            return null;
        }
        return LuaManager.CallLuaFunction(name + "." + func, args);
    }
}
