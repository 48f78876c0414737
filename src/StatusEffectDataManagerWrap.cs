/*
 * Exposes StatusEffectDataManager to Lua. Register binds a table of callbacks under the name
 * StatusEffectDataManager, and each callback reads its arguments from the Lua stack, calls the
 * manager, and pushes back any result, returning how many values it pushed.
 */
using System;
using LuaInterface;

public class StatusEffectDataManagerWrap
{
	private static Type classType = typeof(StatusEffectDataManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("GetStatusEffectData", GetStatusEffectData),
			new LuaMethod("New", _CreateStatusEffectDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "StatusEffectDataManager", typeof(StatusEffectDataManager), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateStatusEffectDataManager(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// New accepts only a call with no arguments; any other count raises a Lua error.
		if (count == 0)
		{
			StatusEffectDataManager obj = new StatusEffectDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: StatusEffectDataManager.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		// Init needs exactly one argument, a Lua table, which is passed straight to the static
		// Init.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		StatusEffectDataManager.Init(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetStatusEffectData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The cast truncates the Lua number, so 2.7 becomes 2.
		System.Int32 arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		StatusEffectData o = StatusEffectDataManager.GetStatusEffectData(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
