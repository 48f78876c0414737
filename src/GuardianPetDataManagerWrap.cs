/*
 * Exposes GuardianPetDataManager's two static pet-data calls and a no-argument constructor to Lua
 * under the library name GuardianPetDataManager, with no fields. InitPetLocalData passes a Lua
 * table through to the manager. GetPetLocalData looks up an entry by an integer key and pushes the
 * returned GuardianPetLocalData object back to the script.
 */
using System;
using LuaInterface;

public class GuardianPetDataManagerWrap
{
	public GuardianPetDataManagerWrap()
	{
	}

	static Type classType = typeof(GuardianPetDataManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("InitPetLocalData", InitPetLocalData),
			new LuaMethod("GetPetLocalData", GetPetLocalData),
			new LuaMethod("New", _CreateGuardianPetDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[0];

		LuaScriptMgr.RegisterLib(L, "GuardianPetDataManager", typeof(GuardianPetDataManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGuardianPetDataManager(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			GuardianPetDataManager obj = new GuardianPetDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: GuardianPetDataManager.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitPetLocalData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The table goes to the manager as a LuaTable reference. Nothing is pushed, so the Lua
		// call returns no value.
		LuaInterface.LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		GuardianPetDataManager.InitPetLocalData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPetLocalData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is truncated to int, so a key of 12.9 looks up 12.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		GuardianPetLocalData o = GuardianPetDataManager.GetPetLocalData(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
