/*
 * Exposes AutoDeactive to Lua scripts. Register builds the method callbacks and a getter/setter
 * pair for delay, then hands them to LuaScriptMgr.RegisterLib under the name AutoDeactive, with
 * MonoBehaviour as the base type. Each callback reads its arguments from the Lua stack L and
 * returns the number of results it pushed.
 */
using System;
using Distant;
using LuaInterface;
using UnityEngine;

public class AutoDeactiveWrap
{
	public AutoDeactiveWrap()
	{
	}

	/// <summary>
	/// Cached type object that GetClassType pushes back to Lua.
	/// </summary>
	private static Type classType = typeof(AutoDeactive);

	public static void Register(IntPtr L)
	{
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("Reset", new LuaCSFunction(Reset)),
			new LuaMethod("New", new LuaCSFunction(_CreateAutoDeactive)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
			new LuaMethod("__eq", new LuaCSFunction(Lua_Eq))
		};
		LuaField[] fields = new LuaField[]
		{
			new LuaField("delay", new LuaCSFunction(get_delay), new LuaCSFunction(set_delay))
		};
		LuaScriptMgr.RegisterLib(L, "AutoDeactive", typeof(AutoDeactive), methods, fields, typeof(MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateAutoDeactive(IntPtr L)
	{
		// Lua scripts cannot create instances through New. Calling it raises a Lua error and
		// pushes nothing.
		LuaDLL.luaL_error(L, "AutoDeactive class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_delay(IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		AutoDeactive autoDeactive = (AutoDeactive)obj;
		// A null self means slot 1 held no AutoDeactive. If slot 1 is a table, the error reports
		// an unknown member; any other value is reported as indexing nil.
		if (autoDeactive == null)
		{
			LuaTypes luaTypes = LuaDLL.lua_type(L, 1);
			if (luaTypes == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name delay");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index delay on a nil value");
			}
		}
		LuaScriptMgr.Push(L, autoDeactive.delay);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_delay(IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		AutoDeactive autoDeactive = (AutoDeactive)obj;
		if (autoDeactive == null)
		{
			LuaTypes luaTypes = LuaDLL.lua_type(L, 1);
			if (luaTypes == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name delay");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index delay on a nil value");
			}
		}
		// The value is read from slot 3 because a field assignment passes self, key, then value.
		// The Lua number is narrowed to float.
		autoDeactive.delay = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Reset(IntPtr L)
	{
		// Exactly two arguments are expected: self and the delay.
		LuaScriptMgr.CheckArgsCount(L, 2);
		AutoDeactive autoDeactive = (AutoDeactive)LuaScriptMgr.GetUnityObjectSelf(L, 1, "AutoDeactive");
		float delay = (float)LuaScriptMgr.GetNumber(L, 2);
		autoDeactive.Reset(delay);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object left = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object right = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// Uses Unity's overloaded Object equality. Arguments that are not Unity objects become
		// null through as, so two such arguments compare equal.
		bool isEqual = left == right;
		LuaScriptMgr.Push(L, isEqual);
		return 1;
	}
}
