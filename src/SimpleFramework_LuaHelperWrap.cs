/*
 * Exposes the static LuaHelper getters to Lua as the "SimpleFramework.LuaHelper" library, with no
 * fields and no base type. Scripts call them with dot syntax and no arguments, and each pushes the
 * manager that the facade holds under its name. New raises a Lua error, because the helper is a
 * static class and has no instance.
 */
using System;
using LuaInterface;

/// <summary>
/// Lua bindings for SimpleFramework.LuaHelper: the framework's managers whose Wraps bind instance
/// methods, so scripts get the instance here.
/// </summary>
public class SimpleFramework_LuaHelperWrap
{
	private static Type classType = typeof(SimpleFramework.LuaHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("GetGameCenterManager", new LuaCSFunction(GetGameCenterManager)),
			new LuaMethod("GetPanelManager", new LuaCSFunction(GetPanelManager)),
			new LuaMethod("New", new LuaCSFunction(_CreateSimpleFramework_LuaHelper)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "SimpleFramework.LuaHelper", typeof(SimpleFramework.LuaHelper), regs, fields, null);
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateSimpleFramework_LuaHelper(IntPtr L)
	{
		// luaL_error does not return to its caller; the return only completes the signature.
		LuaDLL.luaL_error(L, "SimpleFramework.LuaHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetGameCenterManager(IntPtr L)
	{
		// The getters are static, so no self argument is expected and the count must be zero.
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameCenterManager o = SimpleFramework.LuaHelper.GetGameCenterManager();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetPanelManager(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// The panel manager is pushed as its SimpleFramework type, the type that
		// LuaHelper.GetPanelManager returns.
		SimpleFramework.PanelManager o = SimpleFramework.LuaHelper.GetPanelManager();
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
