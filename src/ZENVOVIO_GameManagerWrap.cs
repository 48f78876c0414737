/*
 * Exposes ZENVOVIO.GameManager to Lua. Register builds a method table and one field, then hands
 * them to LuaScriptMgr.RegisterLib under the class's full name, with LuaBehaviour as the base
 * type. Each callback reads its arguments from the Lua stack at L and returns how many values it
 * pushed.
 */
using System;
using LuaInterface;

/// <summary>
/// Lua bindings for ZENVOVIO.GameManager: Instance, and OnEscapeKeyPress to register the function
/// the escape key calls.
/// </summary>
public class ZENVOVIO_GameManagerWrap
{
	private static Type classType = typeof(ZENVOVIO.GameManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("OnEscapeKeyPress", new LuaCSFunction(OnEscapeKeyPress)),
			new LuaMethod("New", new LuaCSFunction(_CreateZENVOVIO_GameManager)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
			new LuaMethod("__eq", new LuaCSFunction(Lua_Eq)),
		};

		// Instance is given a getter and no setter, so scripts read the shared GameManager through
		// it.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("Instance", get_Instance, null),
		};

		LuaScriptMgr.RegisterLib(L, "ZENVOVIO.GameManager", typeof(ZENVOVIO.GameManager), regs, fields, typeof(LuaBehaviour));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateZENVOVIO_GameManager(IntPtr L)
	{
		// The game has one GameManager, made at the start; scripts use Instance.
		LuaDLL.luaL_error(L, "ZENVOVIO.GameManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		LuaScriptMgr.PushObject(L, ZENVOVIO.GameManager.Instance);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int OnEscapeKeyPress(IntPtr L)
	{
		// Expects exactly two stack values: index 1 is the GameManager the method is called on,
		// and index 2 is the Lua function handed to it.
		LuaScriptMgr.CheckArgsCount(L, 2);
		ZENVOVIO.GameManager obj = (ZENVOVIO.GameManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ZENVOVIO.GameManager");
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		obj.OnEscapeKeyPress(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// Both sides are cast to UnityEngine.Object, so Unity's overloaded == applies and a
		// destroyed object equals null; a value that is not a Unity object becomes null, so two
		// such values compare equal.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
