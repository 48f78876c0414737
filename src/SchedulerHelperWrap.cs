/*
 * Exposes SchedulerHelper's static timer functions to Lua through a method table registered
 * without fields or a base type. StartTimer returns a numeric id to Lua, and StopTimer takes that
 * id back as a number.
 */
using LuaInterface;

public class SchedulerHelperWrap
{
	private static System.Type classType = typeof(SchedulerHelper);

	public static void Register(System.IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("StartTimer", StartTimer),
			new LuaMethod("StopTimer", StopTimer),
			new LuaMethod("New", _CreateSchedulerHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaScriptMgr.RegisterLib(L, "SchedulerHelper", regs);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSchedulerHelper(System.IntPtr L)
	{
		LuaDLL.luaL_error(L, "SchedulerHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StartTimer(System.IntPtr L)
	{
		// Two arguments call StartTimer(float, LuaFunction) and three call StartTimer(float,
		// float, LuaFunction); the function is always last. Any other count raises an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 2)
		{
			float arg0 = (float)LuaScriptMgr.GetNumber(L, 1);
			LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
			long o = SchedulerHelper.StartTimer(arg0,arg1);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 3)
		{
			float arg0 = (float)LuaScriptMgr.GetNumber(L, 1);
			float arg1 = (float)LuaScriptMgr.GetNumber(L, 2);
			LuaInterface.LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 3);
			long o = SchedulerHelper.StartTimer(arg0,arg1,arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: SchedulerHelper.StartTimer");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopTimer(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		// The id returns from Lua as a double, not as the long that StartTimer pushed.
		double arg0 = (double)LuaScriptMgr.GetNumber(L, 1);
		int o = SchedulerHelper.StopTimer(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
