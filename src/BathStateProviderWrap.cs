/*
 * Binds BathStateProvider for Lua. Register lists GetDefaultState, GetStateName, the New,
 * GetClassType and __eq helpers, and a dictionary field, then registers them under
 * BathStateProvider with MonoBehaviour as the base type. The field accessors take the instance
 * from stack slot 1. The method wrappers check the argument count, convert the arguments, call the
 * instance and push its result.
 */
using System;
using Distant;
using LuaInterface;
using UnityEngine;

public class BathStateProviderWrap
{
	public BathStateProviderWrap()
	{
	}

	/// <summary>
	/// GetClassType returns this unchanged, so scripts can obtain the reflected type.
	/// </summary>
	private static Type classType = typeof(BathStateProvider);

	public static void Register(IntPtr L)
	{
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("GetDefaultState", new LuaCSFunction(GetDefaultState)),
			new LuaMethod("GetStateName", new LuaCSFunction(GetStateName)),
			new LuaMethod("New", new LuaCSFunction(_CreateBathStateProvider)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
			new LuaMethod("__eq", new LuaCSFunction(Lua_Eq))
		};
		LuaField[] fields = new LuaField[]
		{
			new LuaField("dictionary", new LuaCSFunction(get_dictionary), new LuaCSFunction(set_dictionary))
		};
		LuaScriptMgr.RegisterLib(L, "BathStateProvider", typeof(BathStateProvider), methods, fields, typeof(MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateBathStateProvider(IntPtr L)
	{
		// Instances cannot be constructed from Lua: New always raises a Lua error.
		LuaDLL.luaL_error(L, "BathStateProvider class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_dictionary(IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		BathStateProvider bathStateProvider = (BathStateProvider)obj;
		// A null self is handled like this: a table in slot 1 means the name is not a member, and
		// any other value is reported as indexing nil. In both cases luaL_error raises a Lua
		// error.
		if (bathStateProvider == null)
		{
			LuaTypes luaTypes = LuaDLL.lua_type(L, 1);
			if (luaTypes == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name dictionary");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index dictionary on a nil value");
			}
		}
		// The dictionary is an array of Data, so it is pushed with PushArray.
		LuaScriptMgr.PushArray(L, bathStateProvider.dictionary);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_dictionary(IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		BathStateProvider bathStateProvider = (BathStateProvider)obj;
		if (bathStateProvider == null)
		{
			LuaTypes luaTypes = LuaDLL.lua_type(L, 1);
			if (luaTypes == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name dictionary");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index dictionary on a nil value");
			}
		}
		// Slot 3 holds the assigned value (after self and key). It is converted to a
		// BathStateProvider.Data array, which replaces the whole array reference.
		bathStateProvider.dictionary = LuaScriptMgr.GetArrayObject<BathStateProvider.Data>(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetDefaultState(IntPtr L)
	{
		// Only self is expected. The returned string is pushed as the single result.
		LuaScriptMgr.CheckArgsCount(L, 1);
		BathStateProvider bathStateProvider = (BathStateProvider)LuaScriptMgr.GetUnityObjectSelf(L, 1, "BathStateProvider");
		string text = bathStateProvider.GetDefaultState();
		LuaScriptMgr.Push(L, text);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetStateName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BathStateProvider bathStateProvider = (BathStateProvider)LuaScriptMgr.GetUnityObjectSelf(L, 1, "BathStateProvider");
		// Slot 2 is the string key. Whatever GetStateName returns for it is pushed back.
		string luaString = LuaScriptMgr.GetLuaString(L, 2);
		string stateName = bathStateProvider.GetStateName(luaString);
		LuaScriptMgr.Push(L, stateName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object left = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object right = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// Unity's overloaded == decides the result. Non-Unity arguments become null through as, so
		// two of them compare equal.
		bool isEqual = left == right;
		LuaScriptMgr.Push(L, isEqual);
		return 1;
	}
}
