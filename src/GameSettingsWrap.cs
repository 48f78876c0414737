/*
 * Exposes the static GameSettings members to Lua as a library table named GameSettings. Register
 * builds one array of callable entries and one of field accessors and passes both to
 * LuaScriptMgr.RegisterLib. Each callback then reads its inputs from the Lua stack of L and
 * returns how many results it pushed. The six *_KEY entries only have getters, while the eight
 * flag and mode fields each get a getter and a setter that read or write the static GameSettings
 * value directly. Init and the Apply entries take no arguments and forward to the static method of
 * the same name.
 */
using System;
using UnityEngine;
using LuaInterface;

public class GameSettingsWrap
{
	public GameSettingsWrap()
	{
	}

	/// <summary>
	/// The Type that GetClassType pushes to Lua; it is held in a static so each call reuses it.
	/// </summary>
	static Type classType = typeof(GameSettings);

	public static void Register(IntPtr L)
	{
		// The strings are the names Lua scripts call. New maps to the constructor wrapper, and
		// GetClassType returns the reflected type rather than a GameSettings member.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("ApplyMusic", ApplyMusic),
			new LuaMethod("ApplySound", ApplySound),
			new LuaMethod("ApplyJoystickMode", ApplyJoystickMode),
			new LuaMethod("ApplyMapIndicator", ApplyMapIndicator),
			new LuaMethod("ApplySlaveDamText", ApplySlaveDamText),
			new LuaMethod("ApplyBattleCardsShow", ApplyBattleCardsShow),
			new LuaMethod("New", _CreateGameSettings),
			new LuaMethod("GetClassType", GetClassType),
		};

		// A null third argument gives the *_KEY entries no setter, so Lua can only read them; the
		// other eight entries pair a getter with a setter.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("MUSIC_KEY", get_MUSIC_KEY, null),
			new LuaField("SOUND_KEY", get_SOUND_KEY, null),
			new LuaField("JOYSTICK_KEY", get_JOYSTICK_KEY, null),
			new LuaField("MAP_INDICATOR_KEY", get_MAP_INDICATOR_KEY, null),
			new LuaField("SLAVE_DAM_TEXT_KEY", get_SLAVE_DAM_TEXT_KEY, null),
			new LuaField("BATTLE_CARDS_SHOW_KEY", get_BATTLE_CARDS_SHOW_KEY, null),
			new LuaField("playFX", get_playFX, set_playFX),
			new LuaField("fxUsePool", get_fxUsePool, set_fxUsePool),
			new LuaField("playSound", get_playSound, set_playSound),
			new LuaField("playMusic", get_playMusic, set_playMusic),
			new LuaField("joystickMode", get_joystickMode, set_joystickMode),
			new LuaField("mapIndicator", get_mapIndicator, set_mapIndicator),
			new LuaField("ignoreSlaveDamText", get_ignoreSlaveDamText, set_ignoreSlaveDamText),
			new LuaField("battleCardsShow", get_battleCardsShow, set_battleCardsShow),
		};

		LuaScriptMgr.RegisterLib(L, "GameSettings", typeof(GameSettings), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGameSettings(IntPtr L)
	{
		// lua_gettop gives the number of arguments passed, so only the no-argument form is
		// accepted; GameSettings.New(5) sees a count of 1 and falls through to the error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			GameSettings obj = new GameSettings();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		// luaL_error raises a Lua error at the calling script instead of producing a value.
		LuaDLL.luaL_error(L, "invalid arguments to method: GameSettings.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Pushes the System.Type object, not an instance; returning 1 tells Lua that one result is
		// on the stack.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_MUSIC_KEY(IntPtr L)
	{
		// Each getter pushes the current static value at call time, so it sees later writes made
		// from C# or Lua, and returns 1 for its single result.
		LuaScriptMgr.Push(L, GameSettings.MUSIC_KEY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_SOUND_KEY(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.SOUND_KEY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_JOYSTICK_KEY(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.JOYSTICK_KEY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_MAP_INDICATOR_KEY(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.MAP_INDICATOR_KEY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_SLAVE_DAM_TEXT_KEY(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.SLAVE_DAM_TEXT_KEY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_BATTLE_CARDS_SHOW_KEY(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.BATTLE_CARDS_SHOW_KEY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_playFX(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.playFX);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_fxUsePool(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.fxUsePool);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_playSound(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.playSound);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_playMusic(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.playMusic);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_joystickMode(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.joystickMode);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mapIndicator(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.mapIndicator);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_ignoreSlaveDamText(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.ignoreSlaveDamText);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_battleCardsShow(IntPtr L)
	{
		LuaScriptMgr.Push(L, GameSettings.battleCardsShow);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_playFX(IntPtr L)
	{
		// The setters read the assigned value from stack slot 3, after the table and key of a
		// field assignment, and return 0 because they push nothing.
		GameSettings.playFX = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_fxUsePool(IntPtr L)
	{
		GameSettings.fxUsePool = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_playSound(IntPtr L)
	{
		GameSettings.playSound = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_playMusic(IntPtr L)
	{
		GameSettings.playMusic = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_joystickMode(IntPtr L)
	{
		// Lua numbers arrive as double, and the cast truncates toward zero: 2.7 becomes 2 and -1.5
		// becomes -1, with no range check here.
		GameSettings.joystickMode = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mapIndicator(IntPtr L)
	{
		GameSettings.mapIndicator = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_ignoreSlaveDamText(IntPtr L)
	{
		GameSettings.ignoreSlaveDamText = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_battleCardsShow(IntPtr L)
	{
		GameSettings.battleCardsShow = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		// Requires exactly zero arguments. The dot form GameSettings.Init() matches, but the colon
		// form GameSettings:Init() passes the table as an argument, gives a count of 1 and fails
		// the check.
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.Init();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplyMusic(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.ApplyMusic();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplySound(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.ApplySound();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplyJoystickMode(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.ApplyJoystickMode();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplyMapIndicator(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.ApplyMapIndicator();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplySlaveDamText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.ApplySlaveDamText();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplyBattleCardsShow(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GameSettings.ApplyBattleCardsShow();
		return 0;
	}
}
