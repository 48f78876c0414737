/*
 * Exposes SimpleFramework.PanelManager to Lua. Register must run first: it binds each Lua-visible
 * name to a static callback here and registers the library with View as its base type. Each
 * callback reads self from stack slot 1 and the remaining arguments from the slots after it. It
 * then calls the matching PanelManager method and returns how many results it pushed onto the Lua
 * stack.
 */
using System;
using LuaInterface;

public class SimpleFramework_PanelManagerWrap
{
	public SimpleFramework_PanelManagerWrap()
	{
	}

	private static Type classType = typeof(SimpleFramework.PanelManager);


	public static void Register(IntPtr L)
	{
		LuaMethod[] reg = new LuaMethod[]
		{
			new LuaMethod("CreatePanel", new LuaCSFunction(CreatePanel)),
			new LuaMethod("PreloadPanel", new LuaCSFunction(PreloadPanel)),
			new LuaMethod("OnRequestResource", new LuaCSFunction(OnRequestResource)),
			new LuaMethod("New", new LuaCSFunction(_CreateSimpleFramework_PanelManager)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
			new LuaMethod("__eq", new LuaCSFunction(Lua_Eq)),
		};

		// The field list is empty, so Lua can reach only the methods in reg.
		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "SimpleFramework.PanelManager", typeof(SimpleFramework.PanelManager), reg, fields, typeof(View));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateSimpleFramework_PanelManager(IntPtr L)
	{
		// PanelManager instances cannot be built from Lua, so calling New raises a Lua error.
		LuaDLL.luaL_error(L, "SimpleFramework.PanelManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int CreatePanel(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// The argument count picks the overload. Count 2 is self plus a name and pushes nothing.
		// Count 3 adds a Lua callback and pushes the returned Resource, so Lua gets one result.
		// Any other count raises a Lua error.
		if (count == 2)
		{
			SimpleFramework.PanelManager obj = (SimpleFramework.PanelManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "SimpleFramework.PanelManager");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			obj.CreatePanel(arg0);
			return 0;
		}
		else if (count == 3)
		{
			SimpleFramework.PanelManager obj = (SimpleFramework.PanelManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "SimpleFramework.PanelManager");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
			Resource o = obj.CreatePanel(arg0, arg1);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: SimpleFramework.PanelManager.CreatePanel");
			return 0;
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PreloadPanel(IntPtr L)
	{
		// Exactly three stack values are required: self, the panel name and a Lua function.
		LuaScriptMgr.CheckArgsCount(L, 3);
		SimpleFramework.PanelManager obj = (SimpleFramework.PanelManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "SimpleFramework.PanelManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		Resource o = obj.PreloadPanel(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int OnRequestResource(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		SimpleFramework.PanelManager obj = (SimpleFramework.PanelManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "SimpleFramework.PanelManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// Slot 3 must hold a UnityEngine.AssetBundle, between the strings read from slots 2 and 4.
		UnityEngine.AssetBundle arg1 = (UnityEngine.AssetBundle)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.AssetBundle));
		string arg2 = LuaScriptMgr.GetLuaString(L, 4);
		obj.OnRequestResource(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// The comparison uses UnityEngine.Object's overloaded == rather than plain reference
		// equality.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
