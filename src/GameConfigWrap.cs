/*
 * Gives Lua access to the static GameConfig settings: Register lists two static methods, New,
 * GetClassType and seven fields. Of these fields, language, channel, channelID, ellatoChannelID
 * and gameVersion can be assigned, while luaConfig and deviceID are read-only. Getters push the
 * current static value on every read and setters write straight into the static field, so Lua and
 * C# share one copy of the settings. Load accepts either a Lua function or an existing Action and
 * wraps the function, so GameConfig receives a plain Action either way.
 */
using UnityEngine;
using System;
using LuaInterface;

public class GameConfigWrap
{
	static Type classType = typeof(GameConfig);

    public static void Register(IntPtr L)
    {
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("SetLuaConfig", SetLuaConfig),
			new LuaMethod("Load", Load),
			new LuaMethod("New", _CreateGameConfig),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("language", get_language, set_language),
			new LuaField("channel", get_channel, set_channel),
			new LuaField("channelID", get_channelID, set_channelID),
			new LuaField("ellatoChannelID", get_ellatoChannelID, set_ellatoChannelID),
			new LuaField("gameVersion", get_gameVersion, set_gameVersion),
			new LuaField("luaConfig", get_luaConfig, null),
			new LuaField("deviceID", get_deviceID, null),
		};

		LuaScriptMgr.RegisterLib(L, "GameConfig", typeof(GameConfig), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateGameConfig(IntPtr L)
	{
		// Only a call with no arguments builds an instance, and any argument raises a Lua error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			GameConfig obj = new GameConfig();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: GameConfig.New");
		}

		return 0;
	}

	// Get class type
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	// Get top static language
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_language(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameConfig.language);
		return 1;
	}

	// Get top static channel
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_channel(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameConfig.channel);
		return 1;
	}

	// Get top static channelID
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_channelID(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameConfig.channelID);
		return 1;
	}

	// Get top static ellatoChannelID
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_ellatoChannelID(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameConfig.ellatoChannelID);
		return 1;
	}

	// Get top static gameVersion
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_gameVersion(IntPtr L)
	{
		// gameVersion is a GameVersionConfig object, so it is pushed with PushObject, unlike the
		// string fields.
		LuaScriptMgr.PushObject(L, GameConfig.gameVersion);
		return 1;
	}

	// Get top static luaConfig
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_luaConfig(IntPtr L)
	{
		LuaScriptMgr.PushObject(L, GameConfig.luaConfig);
		return 1;
	}

	// Get top static deviceID
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_deviceID(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameConfig.deviceID);
		return 1;
	}

	// Set top static language
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_language(IntPtr L)
	{
		// Setters read the new value from slot 3, the position after the table and key that a Lua
		// field assignment supplies.
		GameConfig.language = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	// Set top static channel
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_channel(IntPtr L)
	{
		GameConfig.channel = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	// Set top static channelID
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_channelID(IntPtr L)
	{
		GameConfig.channelID = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	// Set top static ellatoChannelID
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_ellatoChannelID(IntPtr L)
	{
		GameConfig.ellatoChannelID = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	// Set top static gameVersion
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_gameVersion(IntPtr L)
	{
		// The assigned value must wrap a GameVersionConfig object, which GetNetObject converts
		// back to that type.
		GameConfig.gameVersion = (GameConfig.GameVersionConfig)LuaScriptMgr.GetNetObject(L, 3, typeof(GameConfig.GameVersionConfig));
		return 0;
	}

	// SetLuaConfig
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SetLuaConfig(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable configTable;
		// The table handle is handed over whole, and GameConfig.SetLuaConfig decides which keys it
		// reads.
		configTable = LuaScriptMgr.GetLuaTable(L, 1);
		GameConfig.SetLuaConfig(configTable);
		return 0;
	}

	// Load
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Load(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.Action action = null;
		// lua_type is checked first because a Lua function and a .NET delegate need different
		// conversions.
		LuaTypes funcType1 = LuaDLL.lua_type(L, 1);

		// A non-function argument is taken as an existing System.Action object.
		if (funcType1 != LuaTypes.LUA_TFUNCTION)
		{
			 action = (System.Action)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Action));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
			// The wrapper calls func with no arguments and discards any values the Lua function
			// returns.
			action = () =>
			{
				func.Call();
			};
		}

		GameConfig.Load(action);
		return 0;
	}
}
