/*
 * Exposes UIMoveToNpc components to Lua scripts through LuaInterface. Register hands
 * LuaScriptMgr.RegisterLib a table of callable methods and a table of field getter/setter pairs
 * under the Lua name "UIMoveToNpc", with MonoBehaviour as its base type. Each callback reads its
 * arguments from the Lua stack L, with the target component at index 1. It returns how many values
 * it pushed back for Lua to receive.
 */
using System;
using LuaInterface;

public class UIMoveToNpcWrap
{
	public static void Register(IntPtr L)
	{
		// These are the Lua-side names. "New" and "__eq" map to the constructor stub and the
		// equality handler below.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Run", Run),
			new LuaMethod("RunImmediately", RunImmediately),
			new LuaMethod("New", _CreateUIMoveToNpc),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each entry pairs a field name with the getter and setter that read or write the matching
		// member on the component.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("npcName", get_npcName, set_npcName),
			new LuaField("enableUIName", get_enableUIName, set_enableUIName),
			new LuaField("autoBindButton", get_autoBindButton, set_autoBindButton),
		};

		LuaScriptMgr.RegisterLib(L, "UIMoveToNpc", typeof(UIMoveToNpc), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUIMoveToNpc(IntPtr L)
	{
		// Calling New always raises a Lua error, so Lua code cannot construct this component.
		LuaDLL.luaL_error(L, "UIMoveToNpc class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_npcName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)o;

		// A null target is turned into a Lua error naming the field. A table at index 1 is
		// reported as an unknown member, and anything else as indexing a nil value.
		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name npcName");
			else
				LuaDLL.luaL_error(L, "attempt to index npcName on a nil value");
		}

		// The field value is pushed as the single result, matching the return count of 1.
		LuaScriptMgr.Push(L, obj.npcName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_enableUIName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name enableUIName");
			else
				LuaDLL.luaL_error(L, "attempt to index enableUIName on a nil value");
		}

		LuaScriptMgr.Push(L, obj.enableUIName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_autoBindButton(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name autoBindButton");
			else
				LuaDLL.luaL_error(L, "attempt to index autoBindButton on a nil value");
		}

		LuaScriptMgr.Push(L, obj.autoBindButton);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_npcName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name npcName");
			else
				LuaDLL.luaL_error(L, "attempt to index npcName on a nil value");
		}

		// The new value is read from index 3, after the object and the key.
		obj.npcName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_enableUIName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name enableUIName");
			else
				LuaDLL.luaL_error(L, "attempt to index enableUIName on a nil value");
		}

		// enableUIName is assigned from a string, the same as npcName.
		obj.enableUIName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_autoBindButton(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name autoBindButton");
			else
				LuaDLL.luaL_error(L, "attempt to index autoBindButton on a nil value");
		}

		// autoBindButton is read as a boolean, unlike the two string fields.
		obj.autoBindButton = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Run(IntPtr L)
	{
		// The only argument must be the component itself, as passed by Lua colon-call syntax.
		LuaScriptMgr.CheckArgsCount(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIMoveToNpc");
		obj.Run();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RunImmediately(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UIMoveToNpc obj = (UIMoveToNpc)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIMoveToNpc");
		// RunImmediately uses the same one-argument check and lookup as Run, then calls the
		// component's RunImmediately.
		obj.RunImmediately();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The "as" casts turn non-Unity values into null, so two such values compare equal. The
		// comparison uses UnityEngine.Object's overloaded == operator.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
	
	/// <summary>
	/// GetClassType pushes this cached type to Lua.
	/// </summary>
	static Type classType = typeof(UIMoveToNpc);
}
