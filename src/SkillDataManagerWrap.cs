/*
 * Exposes the static SkillDataManager API to Lua. Register builds a table of C# callbacks and a
 * table of field accessors, then hands both to LuaScriptMgr.RegisterLib under the name
 * SkillDataManager. Each callback reads its arguments off the Lua stack and converts them to C#
 * values. It then calls the matching static member, pushes the result and returns how many values
 * it pushed. The field accessors let Lua read or replace static delegate fields on
 * SkillDataManager. A Lua function assigned to one of them is wrapped in a C# closure that calls
 * back into Lua whenever C# code invokes the delegate. Register must run on a Lua state before
 * scripts on that state can use any of these names.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class SkillDataManagerWrap
{
	/// <summary>
	/// Cached Type object for SkillDataManager; GetClassType pushes it so Lua can obtain the .NET
	/// type without reflection calls of its own.
	/// </summary>
	private static Type classType = typeof(SkillDataManager);

	/// <summary>
	/// Runs once per Lua state. Nothing in this class is reachable from Lua until RegisterLib has
	/// bound the two tables below under the global library name.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// The string in each entry is the name Lua scripts call, and the second argument is the
		// callback it reaches. The Lua name "New" maps to the constructor wrapper rather than to a
		// SkillDataManager method.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("InitBasicData", InitBasicData),
			new LuaMethod("InitInitiativeData", InitInitiativeData),
			new LuaMethod("InitPassiveData", InitPassiveData),
			new LuaMethod("InitAIData", InitAIData),
			new LuaMethod("GetSkillInitiativeData", GetSkillInitiativeData),
			new LuaMethod("GetSkillBasicData", GetSkillBasicData),
			new LuaMethod("GetSkillID", GetSkillID),
			new LuaMethod("GetAttackSkillData", GetAttackSkillData),
			new LuaMethod("GetDodgeSkillData", GetDodgeSkillData),
			new LuaMethod("GetFurySkillData", GetFurySkillData),
			new LuaMethod("GetDragonBaseInfo", GetDragonBaseInfo),
			new LuaMethod("GetEquippedSkillData", GetEquippedSkillData),
			new LuaMethod("GetSkillPassiveData", GetSkillPassiveData),
			new LuaMethod("GetPassiveSkills", GetPassiveSkills),
			new LuaMethod("GetMaxSPRequirementBySkillConfig", GetMaxSPRequirementBySkillConfig),
			new LuaMethod("GetSkillAIData", GetSkillAIData),
			new LuaMethod("GetMeleeBuff", GetMeleeBuff),
			new LuaMethod("GetDamBuff", GetDamBuff),
			new LuaMethod("TestBuffImmune", TestBuffImmune),
			new LuaMethod("GetBuffTimeBonus", GetBuffTimeBonus),
			new LuaMethod("GetDamOnByTargetBuffs", GetDamOnByTargetBuffs),
			new LuaMethod("GetDamByByTargetBuffs", GetDamByByTargetBuffs),
			new LuaMethod("GetDamOnBySelfBuffs", GetDamOnBySelfBuffs),
			new LuaMethod("GetDamByBySelfBuffs", GetDamByBySelfBuffs),
			new LuaMethod("New", _CreateSkillDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Field accessors as getter/setter pairs. SKILL_EQUIP_SLOT_COUNT has a null setter, so Lua
		// can read it but not assign it. Every other entry reads or replaces a static delegate
		// field on SkillDataManager.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("SKILL_EQUIP_SLOT_COUNT", get_SKILL_EQUIP_SLOT_COUNT, null),
			new LuaField("getSkillMode", get_getSkillMode, set_getSkillMode),
			new LuaField("getMeleeBuff", get_getMeleeBuff, set_getMeleeBuff),
			new LuaField("testBuffImmune", get_testBuffImmune, set_testBuffImmune),
			new LuaField("getBuffTimeBonus", get_getBuffTimeBonus, set_getBuffTimeBonus),
			new LuaField("getDamBuff", get_getDamBuff, set_getDamBuff),
			new LuaField("getDamOnByTargetBuffs", get_getDamOnByTargetBuffs, set_getDamOnByTargetBuffs),
			new LuaField("getDamByByTargetBuffs", get_getDamByByTargetBuffs, set_getDamByByTargetBuffs),
			new LuaField("getDamOnBySelfBuffs", get_getDamOnBySelfBuffs, set_getDamOnBySelfBuffs),
			new LuaField("getDamByBySelfBuffs", get_getDamByBySelfBuffs, set_getDamByBySelfBuffs),
			new LuaField("getAttackSkillInfo", get_getAttackSkillInfo, set_getAttackSkillInfo),
			new LuaField("getDodgeSkillInfo", get_getDodgeSkillInfo, set_getDodgeSkillInfo),
			new LuaField("getFurySkillInfo", get_getFurySkillInfo, set_getFurySkillInfo),
			new LuaField("getDragonBaseInfo", get_getDragonBaseInfo, set_getDragonBaseInfo),
		};

		// The final argument, typeof(object), is passed as the base type of the registered
		// library.
		LuaScriptMgr.RegisterLib(L, "SkillDataManager", typeof(SkillDataManager), regs, fields, typeof(object));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateSkillDataManager(IntPtr L)
	{
		// lua_gettop returns the number of values on the stack, which here equals the number of
		// arguments the script passed to New.
		int count = LuaDLL.lua_gettop(L);

		// Only the argument-less form is supported. For example, SkillDataManager.New() with zero
		// arguments takes this branch, while New(1) falls through to the error.
		if (count == 0)
		{
			SkillDataManager obj = new SkillDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		// luaL_error raises a Lua error carrying this message, so the script sees a runtime error
		// rather than a nil result.
		LuaDLL.luaL_error(L, "invalid arguments to method: SkillDataManager.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Pushes the cached Type and reports one return value to Lua.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_SKILL_EQUIP_SLOT_COUNT(IntPtr L)
	{
		// The slot count is the literal 4, written into this wrapper rather than read from any
		// member.
		LuaScriptMgr.Push(L, 4);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getSkillMode(IntPtr L)
	{
		// Lua receives the delegate currently stored in the static field. This may be a closure
		// around a Lua function installed earlier through set_getSkillMode.
		LuaScriptMgr.Push(L, SkillDataManager.getSkillMode);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getMeleeBuff(IntPtr L)
	{
		// Same as get_getSkillMode, but for the getMeleeBuff delegate field.
		LuaScriptMgr.Push(L, SkillDataManager.getMeleeBuff);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_testBuffImmune(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.testBuffImmune);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getBuffTimeBonus(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getBuffTimeBonus);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDamBuff(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDamBuff);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDamOnByTargetBuffs(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDamOnByTargetBuffs);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDamByByTargetBuffs(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDamByByTargetBuffs);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDamOnBySelfBuffs(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDamOnBySelfBuffs);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDamByBySelfBuffs(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDamByBySelfBuffs);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getAttackSkillInfo(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getAttackSkillInfo);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDodgeSkillInfo(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDodgeSkillInfo);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getFurySkillInfo(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getFurySkillInfo);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getDragonBaseInfo(IntPtr L)
	{
		LuaScriptMgr.Push(L, SkillDataManager.getDragonBaseInfo);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getSkillMode(IntPtr L)
	{
		// The value being assigned is read from stack slot 3. A Lua function is wrapped in a C#
		// closure; any other value is converted to the delegate type directly. Every setter below
		// follows this same pattern.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			// This branch covers values that are not Lua functions. An example is a .NET delegate
			// read earlier through get_getSkillMode and assigned back. GetNetObject converts the
			// value to GetSkillModeDelegate before it is stored.
			SkillDataManager.getSkillMode = (SkillDataManager.GetSkillModeDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetSkillModeDelegate));
		}
		else
		{
			// The LuaFunction reference and the state pointer L are both captured by the closure
			// below, so they are reused on every later invocation from C#.
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getSkillMode = (int param0, LuaTable param1) =>
			{
				// BeginPCall returns an index that must be passed on to PCall, PopValues and
				// EndPCall. The four calls have to run in exactly this order around the pushed
				// arguments.
				int error = func.BeginPCall();
				// Arguments are pushed in parameter order, so the Lua function receives (param0,
				// param1) as its first and second arguments.
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				// The 2 is the number of arguments just pushed. It must match the number of Push
				// calls above it.
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				// Only the first value returned by the Lua function is used; it is cast to
				// LuaTable before being returned to the C# caller.
				return (LuaTable)objs[0];
			};
		}

		// A field assignment produces no Lua results, so zero values are reported.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getMeleeBuff(IntPtr L)
	{
		// Same setter pattern as set_getSkillMode. The wrapped Lua function receives one table
		// argument, and its first result is returned as a string.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getMeleeBuff = (SkillDataManager.GetMeleeBuffDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetMeleeBuffDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getMeleeBuff = (LuaTable param0) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(error, 1);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				// The first Lua result is cast to string for the GetMeleeBuffDelegate return
				// value.
				return (string)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_testBuffImmune(IntPtr L)
	{
		// Same setter pattern. The delegate takes a string and a table, and returns the first Lua
		// result as a bool.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.testBuffImmune = (SkillDataManager.TestBuffImmnueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.TestBuffImmnueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.testBuffImmune = (string param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				// The first Lua result is unboxed to bool before being returned to the C# caller.
				return (bool)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getBuffTimeBonus(IntPtr L)
	{
		// Same setter pattern, with a string and a table as arguments.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getBuffTimeBonus = (SkillDataManager.GetBuffTimeBonusDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetBuffTimeBonusDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getBuffTimeBonus = (string param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				// Unlike the other setters, the first Lua result is returned without a cast here.
				return objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDamBuff(IntPtr L)
	{
		// Same setter pattern. The wrapped Lua function receives one table and must yield a table
		// as its first result.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDamBuff = (SkillDataManager.GetDamBuffDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetDamBuffDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDamBuff = (LuaTable param0) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(error, 1);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return (LuaTable)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDamOnByTargetBuffs(IntPtr L)
	{
		// Same setter pattern. The first argument is a string array, and the first Lua result is
		// returned uncast.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDamOnByTargetBuffs = (SkillDataManager.GetDamBonusByBuffDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetDamBonusByBuffDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDamOnByTargetBuffs = (string[] param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				// PushArray sends the whole string array as a single argument, so the argument
				// count below is still 2.
				LuaScriptMgr.PushArray(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDamByByTargetBuffs(IntPtr L)
	{
		// Same as set_getDamOnByTargetBuffs, but it stores into getDamByByTargetBuffs; both share
		// the GetDamBonusByBuffDelegate type.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDamByByTargetBuffs = (SkillDataManager.GetDamBonusByBuffDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetDamBonusByBuffDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDamByByTargetBuffs = (string[] param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.PushArray(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDamOnBySelfBuffs(IntPtr L)
	{
		// Same as set_getDamOnByTargetBuffs, but it stores into getDamOnBySelfBuffs.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDamOnBySelfBuffs = (SkillDataManager.GetDamBonusByBuffDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetDamBonusByBuffDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDamOnBySelfBuffs = (string[] param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.PushArray(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDamByBySelfBuffs(IntPtr L)
	{
		// Same as set_getDamOnByTargetBuffs, but it stores into getDamByBySelfBuffs.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDamByBySelfBuffs = (SkillDataManager.GetDamBonusByBuffDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetDamBonusByBuffDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDamByBySelfBuffs = (string[] param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.PushArray(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getAttackSkillInfo(IntPtr L)
	{
		// Same setter pattern as set_getSkillMode, with an int and a table as arguments and a
		// LuaTable result.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getAttackSkillInfo = (SkillDataManager.GetAttackSkillInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetAttackSkillInfoDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getAttackSkillInfo = (int param0, LuaTable param1) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(error, 2);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return (LuaTable)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDodgeSkillInfo(IntPtr L)
	{
		// Same setter pattern. The delegate takes one table argument and returns the first Lua
		// result as a LuaTable.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDodgeSkillInfo = (SkillDataManager.GetDodgeSkillInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetDodgeSkillInfoDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDodgeSkillInfo = (LuaTable param0) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(error, 1);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return (LuaTable)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getFurySkillInfo(IntPtr L)
	{
		// Same as set_getDodgeSkillInfo, but it stores into getFurySkillInfo.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getFurySkillInfo = (SkillDataManager.GetFurySkillInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetFurySkillInfoDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getFurySkillInfo = (LuaTable param0) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(error, 1);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return (LuaTable)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getDragonBaseInfo(IntPtr L)
	{
		// Same one-table setter pattern. The stored delegate's type is GetInitFuryDelegate.
		LuaTypes types = LuaDLL.lua_type(L, 3);

		if (types != LuaTypes.LUA_TFUNCTION)
		{
			SkillDataManager.getDragonBaseInfo = (SkillDataManager.GetInitFuryDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(SkillDataManager.GetInitFuryDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			SkillDataManager.getDragonBaseInfo = (LuaTable param0) =>
			{
				int error = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(error, 1);
				object[] objs = func.PopValues(error);
				func.EndPCall(error);
				return (LuaTable)objs[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitBasicData(IntPtr L)
	{
		// CheckArgsCount requires exactly one argument. The table in slot 1 is handed to
		// SkillDataManager unchanged, and nothing is returned to Lua.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable dataTable = LuaScriptMgr.GetLuaTable(L, 1);
		SkillDataManager.InitBasicData(dataTable);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitInitiativeData(IntPtr L)
	{
		// Same as InitBasicData, but it feeds InitInitiativeData.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable dataTable = LuaScriptMgr.GetLuaTable(L, 1);
		SkillDataManager.InitInitiativeData(dataTable);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitPassiveData(IntPtr L)
	{
		// Same as InitBasicData, but it feeds InitPassiveData.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable dataTable = LuaScriptMgr.GetLuaTable(L, 1);
		SkillDataManager.InitPassiveData(dataTable);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitAIData(IntPtr L)
	{
		// Same as InitBasicData, but it feeds InitAIData.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable dataTable = LuaScriptMgr.GetLuaTable(L, 1);
		SkillDataManager.InitAIData(dataTable);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSkillInitiativeData(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Two overloads share this name and are chosen by the types of the three arguments. The
		// string-id form is tested first, so it wins when a value passes both checks.
		if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(string), typeof(int), typeof(Player)))
		{
			string skillId = LuaScriptMgr.GetString(L, 1);
			// lua_tonumber yields a double, and the int cast truncates toward zero. For example,
			// 2.9 becomes 2 and -1.5 becomes -1.
			int attackStrategy = (int)LuaDLL.lua_tonumber(L, 2);
			// Unlike most wrappers here, the player is read with GetLuaObject rather than
			// GetUnityObject.
			Player player = (Player)LuaScriptMgr.GetLuaObject(L, 3);
			SkillInitiativeData o = SkillDataManager.GetSkillInitiativeData(skillId, attackStrategy, player);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(int), typeof(int), typeof(Player)))
		{
			// This is the numeric-id overload, reached when the first argument passes the int
			// check but not the string check.
			int protoSkillId = (int)LuaDLL.lua_tonumber(L, 1);
			int attackStrategy = (int)LuaDLL.lua_tonumber(L, 2);
			Player player = (Player)LuaScriptMgr.GetLuaObject(L, 3);
			SkillInitiativeData o = SkillDataManager.GetSkillInitiativeData(protoSkillId, attackStrategy, player);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}

		// Any other argument count or type combination ends in a Lua error.
		LuaDLL.luaL_error(L, "invalid arguments to method: SkillDataManager.GetSkillInitiativeData");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSkillBasicData(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Dispatch goes by argument count alone, with no type check. One argument selects the
		// numeric-id overload, and two select the string-id-plus-player overload.
		if (count == 1)
		{
			// GetNumber reads slot 1 as a number, and the cast drops any fraction, so 7.8 becomes
			// 7.
			int targetid = (int)LuaScriptMgr.GetNumber(L, 1);
			SkillBasicData o = SkillDataManager.GetSkillBasicData(targetid);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else if (count == 2)
		{
			string skillId = LuaScriptMgr.GetLuaString(L, 1);
			// GetUnityObject converts slot 2 to a Player, with typeof(Player) as the expected
			// type.
			Player target = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
			SkillBasicData o = SkillDataManager.GetSkillBasicData(skillId, target);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: SkillDataManager.GetSkillBasicData");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSkillID(IntPtr L)
	{
		// Exactly two arguments are required: a skill id string and a player. The int result is
		// pushed as one Lua number.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string protoSkillId = LuaScriptMgr.GetLuaString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		int o = SkillDataManager.GetSkillID(protoSkillId, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetAttackSkillData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The strategy number is truncated to int, so 1.6 becomes 1.
		int attackStrategy = (int)LuaScriptMgr.GetNumber(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		SkillInitiativeData o = SkillDataManager.GetAttackSkillData(attackStrategy, player);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDodgeSkillData(IntPtr L)
	{
		// Takes only the player; the resulting SkillInitiativeData is pushed as an object.
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		SkillInitiativeData o = SkillDataManager.GetDodgeSkillData(player);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetFurySkillData(IntPtr L)
	{
		// Same shape as GetDodgeSkillData, but it calls GetFurySkillData.
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		SkillInitiativeData o = SkillDataManager.GetFurySkillData(player);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDragonBaseInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		DragonData o = SkillDataManager.GetDragonBaseInfo(player);
		// The DragonData result is pushed with PushValue, whereas the other data getters in this
		// class use PushObject.
		LuaScriptMgr.PushValue(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetEquippedSkillData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The slot index is truncated to int before it reaches GetEquippedSkillData.
		int equipSlot = (int)LuaScriptMgr.GetNumber(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		SkillInitiativeData o = SkillDataManager.GetEquippedSkillData(equipSlot, player);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSkillPassiveData(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// One argument selects the SkillKey overload, and two select the overload taking a table
		// id and a passive level.
		if (count == 1)
		{
			// Slot 1 must hold a SkillKey that is already a .NET object; GetNetObject converts it
			// to that type.
			SkillDataManager.SkillKey ski = (SkillDataManager.SkillKey)LuaScriptMgr.GetNetObject(L, 1, typeof(SkillDataManager.SkillKey));
			SkillPassiveData o = SkillDataManager.GetSkillPassiveData(ski);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else if (count == 2)
		{
			int skillTableId = (int)LuaScriptMgr.GetNumber(L, 1);
			// Both numbers are truncated to int, so (10.0, 2.5) becomes GetSkillPassiveData(10,
			// 2).
			int passiveSkillLevel = (int)LuaScriptMgr.GetNumber(L, 2);
			SkillPassiveData o = SkillDataManager.GetSkillPassiveData(skillTableId, passiveSkillLevel);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: SkillDataManager.GetSkillPassiveData");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPassiveSkills(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		// The resulting list of SkillKey values is pushed with PushObject, the same call used for
		// the other object results.
		System.Collections.Generic.List<SkillDataManager.SkillKey> o = SkillDataManager.GetPassiveSkills(player);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMaxSPRequirementBySkillConfig(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		// Returns a single int computed from the player's skill configuration.
		int o = SkillDataManager.GetMaxSPRequirementBySkillConfig(player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSkillAIData(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Dispatch goes by count only: one argument means a numeric table id, and two mean a skill
		// id string plus a player.
		if (count == 1)
		{
			int skillTableId = (int)LuaScriptMgr.GetNumber(L, 1);
			SkillAIData o = SkillDataManager.GetSkillAIData(skillTableId);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else if (count == 2)
		{
			string skillId = LuaScriptMgr.GetLuaString(L, 1);
			Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
			SkillAIData o = SkillDataManager.GetSkillAIData(skillId, player);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: SkillDataManager.GetSkillAIData");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMeleeBuff(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		// The string result is pushed directly as a Lua value.
		string o = SkillDataManager.GetMeleeBuff(player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDamBuff(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 1, typeof(Player));
		// Takes only the player; the DamBuffData result is pushed as an object.
		DamBuffData o = SkillDataManager.GetDamBuff(player);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TestBuffImmune(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string buffID = LuaScriptMgr.GetLuaString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		// Pushes the bool returned by TestBuffImmune for the given buff id and player.
		bool o = SkillDataManager.TestBuffImmune(buffID, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetBuffTimeBonus(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string buffID = LuaScriptMgr.GetLuaString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		// Same argument shape as TestBuffImmune, but the result is a float.
		float o = SkillDataManager.GetBuffTimeBonus(buffID, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDamOnByTargetBuffs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// GetArrayString reads the string array passed in slot 1.
		string[] buffs = LuaScriptMgr.GetArrayString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		// The float result is pushed back as one Lua number.
		float o = SkillDataManager.GetDamOnByTargetBuffs(buffs, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDamByByTargetBuffs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same shape as GetDamOnByTargetBuffs, but it calls GetDamByByTargetBuffs.
		string[] buffs = LuaScriptMgr.GetArrayString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		float o = SkillDataManager.GetDamByByTargetBuffs(buffs, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDamOnBySelfBuffs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same shape as GetDamOnByTargetBuffs, but it calls GetDamOnBySelfBuffs.
		string[] buffs = LuaScriptMgr.GetArrayString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		float o = SkillDataManager.GetDamOnBySelfBuffs(buffs, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDamByBySelfBuffs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same shape as GetDamOnByTargetBuffs, but it calls GetDamByBySelfBuffs.
		string[] buffs = LuaScriptMgr.GetArrayString(L, 1);
		Player player = (Player)LuaScriptMgr.GetUnityObject(L, 2, typeof(Player));
		float o = SkillDataManager.GetDamByBySelfBuffs(buffs, player);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
