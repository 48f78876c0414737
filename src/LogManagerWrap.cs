/*
 * Exposes LogManager to Lua. Register builds the method table and the Instance getter, then hands
 * them to LuaScriptMgr.RegisterLib under the name "LogManager". Each callback first checks the
 * argument count on the Lua stack L, then reads its arguments and calls the matching LogManager
 * member. It then pushes any result and returns the number of values it pushed. Instance methods
 * expect the LogManager object in stack slot 1.
 */
using System;
using LuaInterface;

public class LogManagerWrap
{
	private static Type classType = typeof(LogManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("EnableInMemoryLogger", EnableInMemoryLogger),
			new LuaMethod("PopInMemoryLogs", PopInMemoryLogs),
			new LuaMethod("EnableDebugLog", EnableDebugLog),
			new LuaMethod("SetDebugLogLevel", SetDebugLogLevel),
			new LuaMethod("EnableReporter", EnableReporter),
			new LuaMethod("New", _CreateLogManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("Instance", get_Instance, null),
		};

		LuaScriptMgr.RegisterLib(L, "LogManager", typeof(LogManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateLogManager(IntPtr L)
	{
		// lua_gettop gives the argument count, and New accepts only zero arguments.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			LogManager obj = new LogManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			// A call with any argument, such as LogManager.New(1) with a count of 1, raises a Lua
			// error here.
			LuaDLL.luaL_error(L, "invalid arguments to method: LogManager.New");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		LuaScriptMgr.PushObject(L, LogManager.Instance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableInMemoryLogger(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Slot 1 holds the self object, so a colon call such as mgr:EnableInMemoryLogger() gives
		// the count of 1 that was checked.
		LogManager obj = (LogManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "LogManager");
		obj.EnableInMemoryLogger();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PopInMemoryLogs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LogManager obj = (LogManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "LogManager");
		string o = obj.PopInMemoryLogs();
		LuaScriptMgr.Push(L, o);
		// Returning 1 tells Lua that one value, the popped log string, is on the stack.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableDebugLog(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LogManager obj = (LogManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "LogManager");
		// The level is read as a DebugEx.LogLevel object, while SetDebugLogLevel takes a plain
		// number.
		DebugEx.LogLevel arg0 = (DebugEx.LogLevel)LuaScriptMgr.GetNetObject(L, 2, typeof(DebugEx.LogLevel));
		obj.EnableDebugLog(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetDebugLogLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LogManager obj = (LogManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "LogManager");
		// Casting the Lua number to int truncates toward zero, so 2.7 becomes 2.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		obj.SetDebugLogLevel(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableReporter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// EnableReporter is static with no self object, so its boolean sits in slot 1, as in
		// LogManager.EnableReporter(true).
		bool arg0 = LuaScriptMgr.GetBoolean(L, 1);
		LogManager.EnableReporter(arg0);
		return 0;
	}
}
