/*
 * Exposes LuaTimeHelper to Lua as a library table named "LuaTimeHelper" with three callbacks:
 * "New" raises a Lua error, "GetClassType" returns the C# type, and "TimeSpanLua" converts one
 * number into a string array.
 */
using System;
using LuaInterface;

public class LuaTimeHelperWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("TimeSpanLua", TimeSpanLua),
			new LuaMethod("New", _CreateLuaTimeHelper),
			new LuaMethod("GetClassType", GetClassType)
		};

		LuaScriptMgr.RegisterLib(L, "LuaTimeHelper", regs);
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateLuaTimeHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "LuaTimeHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	static Type classType = typeof(LuaTimeHelper);

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TimeSpanLua(IntPtr L)
	{
		// Fails the call unless exactly one argument was passed.
		LuaScriptMgr.CheckArgsCount(L, 1);
		double inTime = LuaScriptMgr.GetNumber(L, 1);
		string[] returnStr = LuaTimeHelper.TimeSpanLua(inTime);
		LuaScriptMgr.PushArray(L, returnStr);

		// One result on the Lua stack: the pushed array.
		return 1;
	}
}
