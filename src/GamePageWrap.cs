/*
 * Exposes the GamePage enum to Lua scripts. Each named entry in a lookup table maps to a callback
 * that pushes one enum value onto the Lua stack. An extra IntToEnum entry turns a Lua number back
 * into a GamePage. Register must run against a Lua state before scripts can read GamePage.
 */
using System;
using LuaInterface;

public class GamePageWrap {
	public GamePageWrap() { }

	/// <summary>
	/// Pairs each Lua-visible name with the static callback that serves it. A new GamePage member
	/// is reachable from Lua only once a getter and an entry are added here.
	/// </summary>
	private static LuaMethod[] enums = new LuaMethod[] {
		new LuaMethod("PAGE_LOGIN", GetPAGE_LOGIN),
		new LuaMethod("PAGE_MAIN", GetPAGE_MAIN),
		new LuaMethod("PAGE_COMMODITY_MALL", GetPAGE_COMMODITY_MALL),
		new LuaMethod("PAGE_CHARGE", GetPAGE_CHARGE),
		new LuaMethod("PAGE_EQUIPMENT", GetPAGE_EQUIPMENT),
		new LuaMethod("PAGE_MISSION", GetPAGE_MISSION),
		new LuaMethod("PAGE_GAME_LEVEL", GetPAGE_GAME_LEVEL),
		new LuaMethod("PAGE_ROLE_ACCOUNT", GetPAGE_ROLE_ACCOUNT),
		new LuaMethod("PAGE_SETTING", GetPAGE_SETTING),
		new LuaMethod("PAGE_GAME", GetPAGE_GAME),
		new LuaMethod("PAGE_ANNOUCEMENT", GetPAGE_ANNOUCEMENT),
		new LuaMethod("PAGE_RANK", GetPAGE_RANK),
		new LuaMethod("PAGE_GIFT", GetPAGE_GIFT),
		new LuaMethod("PAGE_GUIDE", GetPAGE_GUIDE),
		new LuaMethod("PAGE_REWARD", GetPAGE_REWARD),
		new LuaMethod("IntToEnum", IntToEnum),
	};

	public static void Register(IntPtr L) {
		// Hands the name/callback table to LuaScriptMgr under the library name "GamePage", tagged
		// with the enum type.
		LuaScriptMgr.RegisterLib(L, "GamePage", typeof(GamePage), enums);
	}

	/// <summary>
	/// Marks the method as a callback native code may invoke, which Mono AOT and IL2CPP builds need
	/// for static functions passed to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_LOGIN(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_LOGIN);
		// The return value tells Lua how many results were pushed; here that is the single enum
		// value.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_MAIN(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_MAIN);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_COMMODITY_MALL(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_COMMODITY_MALL);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_CHARGE(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_CHARGE);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_EQUIPMENT(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_EQUIPMENT);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_MISSION(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_MISSION);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_GAME_LEVEL(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_GAME_LEVEL);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_ROLE_ACCOUNT(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_ROLE_ACCOUNT);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_SETTING(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_SETTING);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_GAME(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_GAME);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_ANNOUCEMENT(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_ANNOUCEMENT);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_RANK(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_RANK);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_GIFT(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_GIFT);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_GUIDE(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_GUIDE);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPAGE_REWARD(IntPtr L) {
		LuaScriptMgr.Push(L, GamePage.PAGE_REWARD);
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IntToEnum(IntPtr L)
    {
        // lua_tonumber yields a double, and the int cast truncates toward zero, so 2.7 becomes 2.
        int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
        // The enum cast does not check membership, so an integer matching no declared member still
        // yields a GamePage holding that number.
        GamePage o = (GamePage)arg0;
        LuaScriptMgr.Push(L, o);
        return 1;
    }
}
