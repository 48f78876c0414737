/*
 * Exposes LobbyManager's static members to Lua scripts through LuaInterface. Register builds one
 * table of method callbacks and one of field getter/setter pairs, then passes both to
 * LuaScriptMgr.RegisterLib under the Lua name "LobbyManager". Most callbacks read their arguments
 * from the Lua stack, call the matching static member and return the number of values they pushed.
 * Field setters take the new value from stack index 3, and the enterTrigger setter can wrap a Lua
 * function in a C# delegate. Register must run before Lua code can reach any of these names.
 */
using System;
using LuaInterface;
using UnityEngine;
using System.Collections.Generic;

public class LobbyManagerWrap
{
	/// <summary>
	/// Cached once and pushed back to Lua by GetClassType.
	/// </summary>
	private static Type classType = typeof(LobbyManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("EnterTrigger", EnterTrigger),
			new LuaMethod("Init", Init),
			new LuaMethod("Clear", Clear),
			new LuaMethod("RotateLobbySceneCamera", RotateLobbySceneCamera),
			new LuaMethod("ScrollLobby", ScrollLobby),
			new LuaMethod("RotateLobbyCamera", RotateLobbyCamera),
			new LuaMethod("New", _CreateLobbyManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("enterTrigger", get_enterTrigger, set_enterTrigger),
			new LuaField("LOBBY_CAMERA_INIT_ANGLE", get_LOBBY_CAMERA_INIT_ANGLE, set_LOBBY_CAMERA_INIT_ANGLE),
			new LuaField("LOBBY_CAMERA_ANGLE_RANGE", get_LOBBY_CAMERA_ANGLE_RANGE, set_LOBBY_CAMERA_ANGLE_RANGE),
			new LuaField("lobbyBuildingHudTexts", get_lobbyBuildingHudTexts, set_lobbyBuildingHudTexts),
		};

		LuaScriptMgr.RegisterLib(L, "LobbyManager", typeof(LobbyManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateLobbyManager(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Only a call with no arguments constructs an instance; any argument count above zero
		// raises a Lua error instead.
		if (count == 0)
		{
			LobbyManager obj = new LobbyManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: LobbyManager.New");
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
	static int get_enterTrigger(IntPtr L)
	{
		// The cast to Delegate picks the Push overload for delegates rather than the generic
		// object one.
		LuaScriptMgr.Push(L, (Delegate)LobbyManager.enterTrigger);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LOBBY_CAMERA_INIT_ANGLE(IntPtr L)
	{
		LuaScriptMgr.Push(L, LobbyManager.LOBBY_CAMERA_INIT_ANGLE);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LOBBY_CAMERA_ANGLE_RANGE(IntPtr L)
	{
		LuaScriptMgr.Push(L, LobbyManager.LOBBY_CAMERA_ANGLE_RANGE);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_lobbyBuildingHudTexts(IntPtr L)
	{
		LuaScriptMgr.PushObject(L, LobbyManager.lobbyBuildingHudTexts);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_enterTrigger(IntPtr L)
	{
		// In a field assignment the Lua stack holds the table, the key and then the value, so the
		// new value is at index 3.
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		// A value that is not a Lua function is treated as an existing .NET EnterTriggerDelegate
		// and cast directly.
		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 LobbyManager.enterTrigger = (LobbyManager.EnterTriggerDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LobbyManager.EnterTriggerDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			// The lambda captures func and L. Each call pushes both ints and calls the function
			// with 2 arguments between BeginPCall and EndPCall, so the stack returns to the saved
			// top.
			LobbyManager.enterTrigger = (param0,param1) => 
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(top, 2);
				func.EndPCall(top);
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LOBBY_CAMERA_INIT_ANGLE(IntPtr L)
	{
		LobbyManager.LOBBY_CAMERA_INIT_ANGLE = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LOBBY_CAMERA_ANGLE_RANGE(IntPtr L)
	{
		LobbyManager.LOBBY_CAMERA_ANGLE_RANGE = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_lobbyBuildingHudTexts(IntPtr L)
	{
		LobbyManager.lobbyBuildingHudTexts = (Dictionary<GameObject,Transform>)LuaScriptMgr.GetNetObject(L, 3, typeof(Dictionary<GameObject,Transform>));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnterTrigger(IntPtr L)
	{
		// Exactly two arguments are required.
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The cast truncates Lua numbers toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		LobbyManager.EnterTrigger(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LobbyManager.Init();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Clear(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LobbyManager.Clear();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RotateLobbySceneCamera(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is narrowed from double to float.
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 1);
		LobbyManager.RotateLobbySceneCamera(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ScrollLobby(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Both arguments are fetched as Unity objects of type Transform, in stack order 1 then 2.
		Transform arg0 = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform arg1 = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		LobbyManager.ScrollLobby(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RotateLobbyCamera(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Transform arg0 = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		LobbyManager.RotateLobbyCamera(arg0);
		return 0;
	}
}
