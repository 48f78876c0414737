/*
 * Binds the generic Singleton<BattleManager> type to Lua as "Singleton_BattleManager", with a
 * constructor, a type getter and an Instance field.
 */
using System;
using LuaInterface;

public class Singleton_BattleManagerWrap {
	private static Type classType = typeof(Singleton<BattleManager>);

	public static void Register(IntPtr L) {
		LuaMethod[] regs = new LuaMethod[] {
			new LuaMethod("New", _CreateSingleton_BattleManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[] {
			new LuaField("Instance", get_Instance, null),
		};

		// Object is given as the base type; Instance has a getter and a null setter, so Lua can
		// read it but not assign it.
		LuaScriptMgr.RegisterLib(L, "Singleton_BattleManager", typeof(Singleton<BattleManager>), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateSingleton_BattleManager(IntPtr L) {
		int count = LuaDLL.lua_gettop(L);

		// Only a call with no arguments, such as Singleton_BattleManager.New(), builds an
		// instance; any argument raises a Lua error.
		if (count == 0) {
			Singleton<BattleManager> obj = new Singleton<BattleManager>();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else {
			LuaDLL.luaL_error(L, "invalid arguments to method: Singleton<BattleManager>.New");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L) {
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L) {
		// Pushes the shared Instance value, not an object made by New.
		LuaScriptMgr.PushObject(L, Singleton<BattleManager>.Instance);
		return 1;
	}
}
