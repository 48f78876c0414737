/*
 * Gives Lua a GuideBoardDataManager library with a table-loading Init, a string lookup
 * GetGuideBoardText, a no-argument New and GetClassType. Init passes one Lua table to the static
 * manager. GetGuideBoardText passes a string key and pushes the resulting string as its single
 * result.
 */
using System;
using LuaInterface;

public class GuideBoardDataManagerWrap
{
	public GuideBoardDataManagerWrap()
	{
	}

	static Type classType = typeof(GuideBoardDataManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("GetGuideBoardText", GetGuideBoardText),
			new LuaMethod("New", _CreateGuideBoardDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[0];

		LuaScriptMgr.RegisterLib(L, "GuideBoardDataManager", typeof(GuideBoardDataManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGuideBoardDataManager(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			GuideBoardDataManager obj = new GuideBoardDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: GuideBoardDataManager.New");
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
		// Unlike GameSettings.Init, this Init needs exactly one argument, the table, so calling it
		// with no table or with extra values fails the count check.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaInterface.LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		GuideBoardDataManager.Init(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetGuideBoardText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = GuideBoardDataManager.GetGuideBoardText(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
