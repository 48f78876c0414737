/*
 * Binds the generic Singleton<GameMainCamera> type to Lua as "Singleton_GameMainCamera", exposing
 * a constructor, a type getter and an Instance field.
 */
using System;
using LuaInterface;

public class Singleton_GameMainCameraWrap {
	private static Type classType = typeof(Singleton<GameMainCamera>);

	public static void Register(IntPtr L) {
		LuaMethod[] regs = new LuaMethod[] {
			new LuaMethod("New", _CreateSingleton_GameMainCamera),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[] {
			new LuaField("Instance", get_Instance, null),
		};

		// Object is given as the base type; Instance has a getter and a null setter, so Lua
		// scripts can read it but not assign it.
		LuaScriptMgr.RegisterLib(L, "Singleton_GameMainCamera", typeof(Singleton<GameMainCamera>), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateSingleton_GameMainCamera(IntPtr L) {
		int count = LuaDLL.lua_gettop(L);

		// Only a call with no arguments, such as Singleton_GameMainCamera.New(), builds an
		// instance; any argument raises a Lua error.
		if (count == 0) {
			Singleton<GameMainCamera> obj = new Singleton<GameMainCamera>();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else {
			LuaDLL.luaL_error(L, "invalid arguments to method: Singleton<GameMainCamera>.New");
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
		LuaScriptMgr.PushObject(L, Singleton<GameMainCamera>.Instance);
		return 1;
	}
}
