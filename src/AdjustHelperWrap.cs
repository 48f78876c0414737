using System;
using LuaInterface;

public class AdjustHelperWrap
{
	/// <summary>
	/// Cached once so that GetClassType can push the same Type object on every call without calling
	/// typeof again.
	/// </summary>
	static Type classType = typeof(AdjustHelper);

	public static void Register(IntPtr L)
	{
		// Each entry pairs the name Lua scripts will use with the static bridge method that
		// unpacks the Lua stack and forwards to AdjustHelper.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("LaunchSDK", LaunchSDK),
			new LuaMethod("TrackEvent", TrackEvent),
			new LuaMethod("TrackLoginEvent", TrackLoginEvent),
			new LuaMethod("TrackRevenueEvent", TrackRevenueEvent),
			new LuaMethod("TrackTutorialEvent", TrackTutorialEvent),
			new LuaMethod("AttributionChangedCallback", AttributionChangedCallback),
			new LuaMethod("EventSuccessCallback", EventSuccessCallback),
			new LuaMethod("EventFailureCallback", EventFailureCallback),
			new LuaMethod("SessionSuccessCallback", SessionSuccessCallback),
			new LuaMethod("SessionFailureCallback", SessionFailureCallback),
			new LuaMethod("New", _CreateAdjustHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// After this, Lua code reaches these bridges as AdjustHelper.TrackEvent(...) and so on,
		// all under the single "AdjustHelper" library name.
		LuaScriptMgr.RegisterLib(L, "AdjustHelper", regs);
	}

	/// <summary>
	/// The attribute lets Mono ahead-of-time builds marshal this static method as a native Lua C
	/// function; every bridge below carries it for the same reason.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateAdjustHelper(IntPtr L)
	{
		// Lua's New is wired here only to fail, so scripts use AdjustHelper purely through its
		// static members; luaL_error raises a Lua error and does not return normally, and the
		// return after it only satisfies the signature.
		LuaDLL.luaL_error(L, "AdjustHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Returning 1 tells Lua that one value, the pushed Type, is the call's result; the other
		// bridges return 0 because they push nothing.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LaunchSDK(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// The two overloads are tested in order and the first whose type check passes wins; if
		// neither matches, the call falls through to the error below.
		if (count == 2 && LuaScriptMgr.CheckTypes(L, 1, typeof(com.adjust.sdk.AdjustEnvironment), typeof(com.adjust.sdk.AdjustLogLevel)))
		{
			com.adjust.sdk.AdjustEnvironment arg0 = (com.adjust.sdk.AdjustEnvironment)LuaScriptMgr.GetLuaObject(L, 1);
			com.adjust.sdk.AdjustLogLevel arg1 = (com.adjust.sdk.AdjustLogLevel)LuaScriptMgr.GetLuaObject(L, 2);
			AdjustHelper.LaunchSDK(arg0, arg1);
			return 0;
		}
		else if (count == 2 && LuaScriptMgr.CheckTypes(L, 1, typeof(System.Int32), typeof(System.Int32)))
		{
			// Lua numbers are doubles, so casting truncates toward zero: 2.9 arrives as 2.
			int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
			int arg1 = (int)LuaDLL.lua_tonumber(L, 2);
			AdjustHelper.LaunchSDK(arg0, arg1);
			return 0;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: AdjustHelper.LaunchSDK");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TrackEvent(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Only the argument count picks the overload: one argument calls the name-only version,
		// two add a Lua table, and zero or three or more raise an error.
		if (count == 1)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			AdjustHelper.TrackEvent(arg0);
			return 0;
		}
		else if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			LuaTable arg1 = LuaScriptMgr.GetLuaTable(L, 2);
			AdjustHelper.TrackEvent(arg0, arg1);
			return 0;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: AdjustHelper.TrackEvent");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TrackLoginEvent(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		AdjustHelper.TrackLoginEvent();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TrackRevenueEvent(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// A single argument is read as a table, while two are read as a number then a string; for
		// example (4.99, "abc") has count 2 and reaches the double/string overload.
		if (count == 1)
		{
			LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
			AdjustHelper.TrackRevenueEvent(arg0);
			return 0;
		}
		else if (count == 2)
		{
			double arg0 = (double)LuaScriptMgr.GetNumber(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			AdjustHelper.TrackRevenueEvent(arg0, arg1);
			return 0;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: AdjustHelper.TrackRevenueEvent");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TrackTutorialEvent(IntPtr L)
	{
		// The count is checked before the call so that AdjustHelper.TrackTutorialEvent runs only
		// on an argument count accepted by CheckArgsCount.
		LuaScriptMgr.CheckArgsCount(L, 0);
		AdjustHelper.TrackTutorialEvent();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AttributionChangedCallback(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// GetNetObject is given the expected type so the stack value is read as that SDK class
		// before the cast; the other callback bridges follow the same one-argument pattern.
		com.adjust.sdk.AdjustAttribution arg0 = (com.adjust.sdk.AdjustAttribution)LuaScriptMgr.GetNetObject(L, 1, typeof(com.adjust.sdk.AdjustAttribution));
		AdjustHelper.AttributionChangedCallback(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventSuccessCallback(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		com.adjust.sdk.AdjustEventSuccess arg0 = (com.adjust.sdk.AdjustEventSuccess)LuaScriptMgr.GetNetObject(L, 1, typeof(com.adjust.sdk.AdjustEventSuccess));
		AdjustHelper.EventSuccessCallback(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventFailureCallback(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		com.adjust.sdk.AdjustEventFailure arg0 = (com.adjust.sdk.AdjustEventFailure)LuaScriptMgr.GetNetObject(L, 1, typeof(com.adjust.sdk.AdjustEventFailure));
		AdjustHelper.EventFailureCallback(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SessionSuccessCallback(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		com.adjust.sdk.AdjustSessionSuccess arg0 = (com.adjust.sdk.AdjustSessionSuccess)LuaScriptMgr.GetNetObject(L, 1, typeof(com.adjust.sdk.AdjustSessionSuccess));
		AdjustHelper.SessionSuccessCallback(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SessionFailureCallback(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		com.adjust.sdk.AdjustSessionFailure arg0 = (com.adjust.sdk.AdjustSessionFailure)LuaScriptMgr.GetNetObject(L, 1, typeof(com.adjust.sdk.AdjustSessionFailure));
		// Like the other callback bridges, this forwards the unpacked object and pushes nothing
		// back to Lua.
		AdjustHelper.SessionFailureCallback(arg0);
		return 0;
	}
}
