/*
 * Exposes the static members of MonsterDataManager to Lua scripts under the global name
 * "MonsterDataManager". Register collects method bindings and two field bindings and passes them
 * to LuaScriptMgr.RegisterLib. Most callbacks read their arguments from the Lua stack by position,
 * call the matching static member, push any result, and return how many values they pushed. The
 * field bindings read or replace two static LuaFunction fields. New builds an instance only when
 * it is called with no arguments.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class MonsterDataManagerWrap
{
	/// <summary>
	/// Lua can reach none of these names until this runs. After that, each Lua-side name routes to
	/// the callback paired with it here.
	/// </summary>
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("InitMonsterData", InitMonsterData),
			new LuaMethod("InitMonsterDataHP", InitMonsterDataHP),
			new LuaMethod("InitMonsterDataAttack", InitMonsterDataAttack),
			new LuaMethod("InitMonsterSkillData", InitMonsterSkillData),
			new LuaMethod("InitMonsterBaseFXConfigs", InitMonsterBaseFXConfigs),
			new LuaMethod("GetMonsterPrefab", GetMonsterPrefab),
			new LuaMethod("GetMonsterBaseFXConfig", GetMonsterBaseFXConfig),
			new LuaMethod("GetMonsterBaseFXs", GetMonsterBaseFXs),
			new LuaMethod("GetMonsterData", GetMonsterData),
			new LuaMethod("GetMonsterSkillData", GetMonsterSkillData),
			new LuaMethod("PreloadMonsterPlayer", PreloadMonsterPlayer),
			new LuaMethod("SetupMonsterPlayer", SetupMonsterPlayer),
			new LuaMethod("New", _CreateMonsterDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("preloadMonsterPlayer", get_preloadMonsterPlayer, set_preloadMonsterPlayer),
			new LuaField("setupMonsterPlayer", get_setupMonsterPlayer, set_setupMonsterPlayer),
		};

		// The last argument gives System.Object as the base type for the registered class.
		LuaScriptMgr.RegisterLib(L, "MonsterDataManager", typeof(MonsterDataManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateMonsterDataManager(IntPtr L)
	{
		// The stack height equals the number of arguments passed to New. Any argument at all is
		// rejected, so the constructor is only reachable with an empty call.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			MonsterDataManager obj = new MonsterDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: MonsterDataManager.New");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// The cached Type object is pushed as a single result.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// Holds the Type once so that GetClassType can push the same object on every call.
	/// </summary>
	static Type classType = typeof(MonsterDataManager);

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_preloadMonsterPlayer(IntPtr L)
	{
		// This pushes the static field's current value, which may be whatever a Lua assignment
		// last stored through the setter.
		LuaScriptMgr.Push(L, MonsterDataManager.preloadMonsterPlayer);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_setupMonsterPlayer(IntPtr L)
	{
		LuaScriptMgr.Push(L, MonsterDataManager.setupMonsterPlayer);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_preloadMonsterPlayer(IntPtr L)
	{
		// The assigned value is read from stack slot 3, where a field assignment places it after
		// the two slots before it.
		MonsterDataManager.preloadMonsterPlayer = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_setupMonsterPlayer(IntPtr L)
	{
		MonsterDataManager.setupMonsterPlayer = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitMonsterData(IntPtr L)
	{
		// Exactly one argument must be passed. The table is read only after that check succeeds.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		MonsterDataManager.InitMonsterData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitMonsterDataHP(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		MonsterDataManager.InitMonsterDataHP(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitMonsterDataAttack(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		MonsterDataManager.InitMonsterDataAttack(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitMonsterSkillData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		MonsterDataManager.InitMonsterSkillData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitMonsterBaseFXConfigs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		MonsterDataManager.InitMonsterBaseFXConfigs(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterPrefab(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = MonsterDataManager.GetMonsterPrefab(arg0);
		// The string result is pushed as one return value, which is why the callback returns 1.
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterBaseFXConfig(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		BaseFXConfig o = MonsterDataManager.GetMonsterBaseFXConfig(arg0);
		// PushObject wraps the returned config object as a Lua userdata rather than converting it
		// to a table.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterBaseFXs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The list is pushed as one wrapped object, so Lua sees a single value rather than one
		// value per element.
		List<BaseFXConfig> o = MonsterDataManager.GetMonsterBaseFXs(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The Lua number is cast to int, which truncates toward zero. For example, 3.9 becomes 3
		// and -1.5 becomes -1.
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		MonsterData o = MonsterDataManager.GetMonsterData(arg0,arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterSkillData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		MonsterSkillData o = MonsterDataManager.GetMonsterSkillData(arg0,arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PreloadMonsterPlayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		Action arg2 = null;
		// The third argument may be a plain Lua function or an existing .NET Action. Any type
		// other than a function is handed to GetNetObject for conversion to Action.
		LuaTypes funcType3 = LuaDLL.lua_type(L, 3);
		if (funcType3 != LuaTypes.LUA_TFUNCTION)
		{
			arg2 = (Action)LuaScriptMgr.GetNetObject(L, 3, typeof(Action));
		}
		else
		{
			LuaFunction func3 = LuaScriptMgr.GetLuaFunction(L, 3);
			// A Lua function is wrapped in a closure that calls it with no arguments. The closure
			// captures func3, so the Lua function is kept for as long as the Action is held.
			arg2 = () => {func3.Call();};
		}
		
		MonsterDataManager.PreloadMonsterPlayer(arg0,arg1,arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetupMonsterPlayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 must hold a GameObject and slot 2 a table; exactly two arguments are checked just
		// above. Nothing is pushed back, so the callback returns 0.
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		LuaTable arg1 = LuaScriptMgr.GetLuaTable(L, 2);
		MonsterDataManager.SetupMonsterPlayer(arg0,arg1);
		return 0;
	}
}
