/*
 * Exposes PuppetDataManager to Lua with a no-argument constructor, two static calls and the static
 * puppetDataMap field, registered with object as the base type. Init and GetPuppetData are static
 * and take no instance, so each reads its single argument from stack index 1.
 */
using System;
using LuaInterface;

public class PuppetDataManagerWrap
{
	static Type classType = typeof(PuppetDataManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("GetPuppetData", GetPuppetData),
			new LuaMethod("New", _CreatePuppetDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("puppetDataMap", get_puppetDataMap, set_puppetDataMap),
		};

		LuaScriptMgr.RegisterLib(L, "PuppetDataManager", typeof(PuppetDataManager), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatePuppetDataManager(IntPtr L)
	{
		// New accepts only zero arguments. Any argument raises a Lua error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			PuppetDataManager obj = new PuppetDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: PuppetDataManager.New");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_puppetDataMap(IntPtr L)
	{
		// Pushes the dictionary object itself, not a Lua table copy of it.
		LuaScriptMgr.PushObject(L, PuppetDataManager.puppetDataMap);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_puppetDataMap(IntPtr L)
	{
		// Reads the new value from stack index 3 and replaces the static dictionary shared by
		// every user of PuppetDataManager.
		PuppetDataManager.puppetDataMap = (System.Collections.Generic.Dictionary<System.String,PuppetData>)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Collections.Generic.Dictionary<System.String,PuppetData>));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Requires exactly one value, a Lua table, which is handed to PuppetDataManager.Init.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		PuppetDataManager.Init(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPuppetData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The string key at index 1 is passed to GetPuppetData, and the result is pushed back as
		// an object.
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		PuppetData o = PuppetDataManager.GetPuppetData(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
