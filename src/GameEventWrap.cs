/*
 * Publishes the GameEvent enum to Lua: each entry in enums maps a member name to a getter that
 * pushes that value, and IntToEnum converts a Lua number into a GameEvent. Register passes the
 * array to RegisterLib under the name GameEvent, with no fields or base type.
 */
using UnityEngine;
using System;
using LuaInterface;

public class GameEventWrap
{
	/// <summary>
	/// The array is static, so it is built once, and adding an enum member needs both an entry here
	/// and a matching getter.
	/// </summary>
	static LuaMethod[] enums = new LuaMethod[]
	{
		new LuaMethod("CLICK_SETTING", GetCLICK_SETTING),
		new LuaMethod("CLICK_ROLE_ACCOUNT", GetCLICK_ROLE_ACCOUNT),
		new LuaMethod("CLICK_ANNOUCEMENT", GetCLICK_ANNOUCEMENT),
		new LuaMethod("CLICK_SKIP", GetCLICK_SKIP),
		new LuaMethod("CLICK_SKILL", GetCLICK_SKILL),
		new LuaMethod("CLICK_RANK", GetCLICK_RANK),
		new LuaMethod("CLICK_MALL", GetCLICK_MALL),
		new LuaMethod("IntToEnum", IntToEnum),
	};


	public static void Register(IntPtr L)
	{
		LuaScriptMgr.RegisterLib(L, "GameEvent", typeof(GameEvent), enums);
	}


	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_SETTING(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_SETTING);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_ROLE_ACCOUNT(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_ROLE_ACCOUNT);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_ANNOUCEMENT(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_ANNOUCEMENT);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_SKIP(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_SKIP);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_SKILL(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_SKILL);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_RANK(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_RANK);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetCLICK_MALL(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameEvent.CLICK_MALL);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// There is no count or range check: lua_tonumber yields 0 for a non-number and 2.7
		// truncates to 2, and the result is cast to GameEvent even when no member has that value.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		GameEvent o = (GameEvent)arg0;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
