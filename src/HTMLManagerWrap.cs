/*
 * Binds HTMLManager, a MonoBehaviour, to Lua with instance methods that set and clear a link
 * listener, plus an __eq handler for comparing wrapped Unity objects. Since instances are Unity
 * components, New always raises an error, and scripts work with existing objects.
 */
using System;
using UnityEngine;
using LuaInterface;

public class HTMLManagerWrap
{
	public HTMLManagerWrap()
	{
	}

	static Type classType = typeof(HTMLManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("SetLinkListener", SetLinkListener),
			new LuaMethod("ClearLinkListener", ClearLinkListener),
			new LuaMethod("New", _CreateHTMLManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField[0];

		LuaScriptMgr.RegisterLib(L, "HTMLManager", typeof(HTMLManager), regs, fields, typeof(MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateHTMLManager(IntPtr L)
	{
		LuaDLL.luaL_error(L, "HTMLManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetLinkListener(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 is the receiver, so scripts use colon syntax, mgr:SetLinkListener(fn), which
		// makes the count 2. The function in slot 2 is passed on as a LuaFunction reference.
		HTMLManager obj = (HTMLManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "HTMLManager");
		LuaInterface.LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		obj.SetLinkListener(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearLinkListener(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		HTMLManager obj = (HTMLManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "HTMLManager");
		obj.ClearLinkListener();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Each side is cast with as, so a value that is not a UnityEngine.Object becomes null. The
		// comparison then uses UnityEngine.Object's == operator, so two such non-Unity values
		// compare true.
		UnityEngine.Object arg0 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object arg1 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = arg0 == arg1;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
