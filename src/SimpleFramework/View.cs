/*
 * Base component that gives subclasses the facade and its managers by name. ResManager and
 * ThreadManager look the manager up on every access, while the Lua manager is cached after the
 * first lookup that finds it and may be set directly.
 */
using UnityEngine;
using SimpleFramework;

/// <summary>
/// Base of the framework's components: reaches the facade and the managers it holds.
/// </summary>
public class View : MonoBehaviour, IView
{
    private LuaScriptMgr luaManager;

    protected AppFacade facade
    {
        get { return AppFacade.Instance; }
    }

    protected ResourceManager ResManager
    {
        get { return facade.GetManager<ResourceManager>("ResourceManager"); }
    }

    protected LuaScriptMgr LuaManager
    {
        get
        {
            if (luaManager == null)
            {
                // While the lookup returns null nothing is cached, so each access tries again
                // until the manager is registered.
                luaManager = facade.GetManager<LuaScriptMgr>("LuaScriptMgr");
            }
            return luaManager;
        }
        set { luaManager = value; }
    }

    protected ThreadManager ThreadManager
    {
        get { return facade.GetManager<ThreadManager>("ThreadManager"); }
    }

    public virtual void OnMessage(IMessage message)
    {
    }
}
