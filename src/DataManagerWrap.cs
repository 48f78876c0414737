/*
 * Exposes the static record store DataManager to Lua as a library named "DataManager", so scripts
 * can read, write, remove and clear Lua tables stored under string keys. Register maps each Lua
 * name to a callback. Each record callback checks the argument count, reads arguments from the Lua
 * stack by position, calls the matching static DataManager method, and returns how many values it
 * pushed back: 1 for the getters, 0 otherwise.
 */
using System;
using UnityEngine;
using LuaInterface;

public class DataManagerWrap
{
	private static Type classType = typeof(DataManager);

	public static void Register(IntPtr L)
	{
		// Each entry maps the name scripts call to a static callback, so renaming a string here
		// changes the script-facing API.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("GetRecord", GetRecord),
			new LuaMethod("SetRecord", SetRecord),
			new LuaMethod("GetRecordArray", GetRecordArray),
			new LuaMethod("SetRecordArray", SetRecordArray),
			new LuaMethod("RemoveRecord", RemoveRecord),
			new LuaMethod("ClearAll", ClearAll),
			new LuaMethod("New", _CreateDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaScriptMgr.RegisterLib(L, "DataManager", regs);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateDataManager(IntPtr L)
	{
		// Scripts cannot create a DataManager: calling New raises a Lua error in the caller, and
		// the return 0 only satisfies the callback's int signature.
		LuaDLL.luaL_error(L, "DataManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	// Lua methods to bind to
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetRecord(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The key comes from slot 1, the first Lua argument, after the count check above.
		string key = LuaScriptMgr.GetLuaString(L, 1);

		LuaTable table = DataManager.GetRecord(key);
		LuaScriptMgr.Push(L, table);

		// Returning 1 tells Lua that one value, the table pushed above, is the call's result.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRecord(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string key = LuaScriptMgr.GetLuaString(L, 1);
		// Slot 2 must hold a Lua table; it is handed to DataManager as a LuaTable reference.
		LuaTable table = LuaScriptMgr.GetLuaTable(L, 2);

		DataManager.SetRecord(key, table);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetRecordArray(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string key = LuaScriptMgr.GetLuaString(L, 1);

		// Same shape as GetRecord, but the lookup goes through DataManager.GetRecordArray instead.
		LuaTable table = DataManager.GetRecordArray(key);
		LuaScriptMgr.Push(L, table);

		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRecordArray(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string key = LuaScriptMgr.GetLuaString(L, 1);
		LuaTable table = LuaScriptMgr.GetLuaTable(L, 2);

		DataManager.SetRecordArray(key, table);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RemoveRecord(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string key = LuaScriptMgr.GetLuaString(L, 1);

		DataManager.RemoveRecord(key);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearAll(IntPtr L)
	{
		// ClearAll takes no arguments, and the count check runs before DataManager.ClearAll is
		// invoked.
		LuaScriptMgr.CheckArgsCount(L, 0);

		DataManager.ClearAll();

		return 0;
	}
}
