/*
 * Exposes the static TapjoyHelper.TrackEvent to Lua as a library table named TapjoyHelper,
 * together with a New entry that only raises a Lua error and a GetClassType entry. Register must
 * run against a Lua state before scripts can call these entries. Each callback reads its arguments
 * from the Lua stack by position and returns how many values it pushed.
 */
using System;
using LuaInterface;

public class TapjoyHelperWrap
{
	/// <summary>
	/// Cached Type object that GetClassType pushes onto the Lua stack.
	/// </summary>
	static Type classType = typeof(TapjoyHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("TrackEvent", TrackEvent),
			new LuaMethod("New", _CreateTapjoyHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaScriptMgr.RegisterLib(L, "TapjoyHelper", regs);
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateTapjoyHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "TapjoyHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TrackEvent(IntPtr L)
	{
		// The overload is chosen only by argument count (2, 3, 5 or 10), not by argument types.
		// Any other count falls through to the error below. Numbers are read as doubles and cast
		// to Int64, which truncates fractions, so 3.9 becomes 3.
		int count = LuaDLL.lua_gettop(L);

		if (count == 2)
		{
			System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
			System.Int64 arg1 = (System.Int64)LuaScriptMgr.GetNumber(L, 2);
			TapjoyHelper.TrackEvent(arg0,arg1);
			return 0;
		}
		else if (count == 3)
		{
			System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
			System.String arg1 = LuaScriptMgr.GetLuaString(L, 2);
			System.Int64 arg2 = (System.Int64)LuaScriptMgr.GetNumber(L, 3);
			TapjoyHelper.TrackEvent(arg0,arg1,arg2);
			return 0;
		}
		else if (count == 5)
		{
			System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
			System.String arg1 = LuaScriptMgr.GetLuaString(L, 2);
			System.String arg2 = LuaScriptMgr.GetLuaString(L, 3);
			System.String arg3 = LuaScriptMgr.GetLuaString(L, 4);
			System.Int64 arg4 = (System.Int64)LuaScriptMgr.GetNumber(L, 5);
			TapjoyHelper.TrackEvent(arg0,arg1,arg2,arg3,arg4);
			return 0;
		}
		else if (count == 10)
		{
			System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
			System.String arg1 = LuaScriptMgr.GetLuaString(L, 2);
			System.String arg2 = LuaScriptMgr.GetLuaString(L, 3);
			System.String arg3 = LuaScriptMgr.GetLuaString(L, 4);
			System.String arg4 = LuaScriptMgr.GetLuaString(L, 5);
			// In the 10-argument form, numbers at positions 6, 8 and 10 alternate with strings at
			// positions 7 and 9.
			System.Int64 arg5 = (System.Int64)LuaScriptMgr.GetNumber(L, 6);
			System.String arg6 = LuaScriptMgr.GetLuaString(L, 7);
			System.Int64 arg7 = (System.Int64)LuaScriptMgr.GetNumber(L, 8);
			System.String arg8 = LuaScriptMgr.GetLuaString(L, 9);
			System.Int64 arg9 = (System.Int64)LuaScriptMgr.GetNumber(L, 10);
			TapjoyHelper.TrackEvent(arg0,arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9);
			return 0;
		}
		
		LuaDLL.luaL_error(L, "invalid arguments to method: TapjoyHelper.TrackEvent");
		return 0;
	}
}
