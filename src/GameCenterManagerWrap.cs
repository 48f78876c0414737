/*
 * Binds GameCenterManager, a MonoBehaviour, to Lua: Register lists its instance methods, a Lua
 * equality hook and a New that always errors, and registers them with MonoBehaviour as the base
 * type. Each method reads the Unity object from slot 1 with GetUnityObjectSelf, so Lua calls it
 * with colon syntax and each argument count includes that self value. A Lua function given as a
 * callback is wrapped in a delegate that calls back into the same Lua state.
 */
using UnityEngine;
using System;
using LuaInterface;

public class GameCenterManagerWrap
{
	static Type classType = typeof(GameCenterManager);

    public static void Register(IntPtr L)
    {
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Authenticate", Authenticate),
			new LuaMethod("ReportProgress", ReportProgress),
			new LuaMethod("ShowAchievements", ShowAchievements),
			new LuaMethod("ReportScore", ReportScore),
			new LuaMethod("HandleScoreReported", HandleScoreReported),
			new LuaMethod("ShowLeaderboard", ShowLeaderboard),
			new LuaMethod("New", _CreateGameCenterManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "GameCenterManager", typeof(GameCenterManager), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateGameCenterManager(IntPtr L)
	{
		// New reports an error on every call, so Lua must obtain an existing instance some other
		// way.
		LuaDLL.luaL_error(L, "GameCenterManager class does not have a constructor function");
		return 0;
	}

	// Get class type
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	// Authenticate
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Authenticate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameCenterManager obj = (GameCenterManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameCenterManager");
		GameCenterManager.AuthCallback arg0 = null;
		LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

		// A non-function value is treated as an existing AuthCallback delegate object and
		// converted back to that type.
		if (funcType2 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (GameCenterManager.AuthCallback)LuaScriptMgr.GetNetObject(L, 2, typeof(GameCenterManager.AuthCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			// The delegate captures L and func, and when it is invoked it pushes its two
			// parameters and calls the Lua function with them.
			arg0 = (param0, param1) =>
			{
				// BeginPCall saves the stack top and EndPCall(top) closes the call around it,
				// while PCall(top, 2) passes exactly the two values pushed after it.
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.PushObject(L, param1);
				func.PCall(top, 2);
				func.EndPCall(top);
			};
		}

		obj.Authenticate(arg0);
		return 0;
	}

	// ReportProgress
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ReportProgress(IntPtr L)
	{
		// There are three slots: self, the string in slot 2 and the number in slot 3, so
		// obj:ReportProgress(name, 50) arrives with a count of 3.
		LuaScriptMgr.CheckArgsCount(L, 3);
		GameCenterManager obj = (GameCenterManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameCenterManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		double arg1 = (double)LuaScriptMgr.GetNumber(L, 3);
		obj.ReportProgress(arg0, arg1);
		return 0;
	}

	// ShowAchievements
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ShowAchievements(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameCenterManager obj = (GameCenterManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameCenterManager");
		obj.ShowAchievements();
		return 0;
	}

	// ReportScore
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ReportScore(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		GameCenterManager obj = (GameCenterManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameCenterManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// The long cast truncates a fractional score, so 1234.8 is reported as 1234.
		long arg1 = (long)LuaScriptMgr.GetNumber(L, 3);
		obj.ReportScore(arg0, arg1);
		return 0;
	}

	// HandleScoreReported
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int HandleScoreReported(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameCenterManager obj = (GameCenterManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameCenterManager");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.HandleScoreReported(arg0);
		return 0;
	}

	// ShowLeaderboard
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ShowLeaderboard(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameCenterManager obj = (GameCenterManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameCenterManager");
		obj.ShowLeaderboard();
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The as casts give null for anything that is not a UnityEngine.Object, and the comparison
		// uses the overloaded == operator of UnityEngine.Object.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
