/*
 * Exposes PetDataManager to Lua scripts under the name "PetDataManager", with object as its base
 * type. New creates an instance. The Init and Get callbacks call static methods, so they read no
 * self argument from the stack. They check the argument count, convert each argument, call
 * PetDataManager, and push any returned object back to Lua.
 */
using System;
using LuaInterface;

public class PetDataManagerWrap
{
	static Type classType = typeof(PetDataManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("InitPetLocalData", InitPetLocalData),
			new LuaMethod("InitPetSkillData", InitPetSkillData),
			new LuaMethod("GetPetLocalData", GetPetLocalData),
			new LuaMethod("GetPetSkillData", GetPetSkillData),
			new LuaMethod("New", _CreatePetDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "PetDataManager", typeof(PetDataManager), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatePetDataManager(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// New accepts only a call with no arguments. For example, New(1) gives a count of 1 and
		// raises an error.
		if (count == 0)
		{
			PetDataManager obj = new PetDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: PetDataManager.New");
			return 0;
		}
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
		// The table is passed through as is. How its contents are read is left to
		// PetDataManager.InitPetLocalData.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		PetDataManager.InitPetLocalData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitPetSkillData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		PetDataManager.InitPetSkillData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPetLocalData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is cast to int, which truncates toward zero. For example, 3.7 becomes 3
		// and -2.5 becomes -2.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		PetLocalData o = PetDataManager.GetPetLocalData(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPetSkillData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Both numbers are truncated to int in the same way and passed as a pair to look up the
		// skill data.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		PetSkillData o = PetDataManager.GetPetSkillData(arg0,arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
