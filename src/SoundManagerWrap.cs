/*
 * Exposes SoundManager to Lua through LuaInterface. Register builds one table of method callbacks
 * and one of field getter/setter pairs, then hands both to LuaScriptMgr.RegisterLib under the name
 * "SoundManager", with MonoBehaviour as the base type. Each callback reads its arguments from the
 * Lua stack L, calls or reads the matching SoundManager member, pushes any result and returns how
 * many values it pushed. Instance callbacks take the SoundManager at stack slot 1, and field
 * setters read the new value from slot 3. Overloaded methods pick a target by argument count and,
 * when counts tie, by checking argument types.
 */
using System;
using System.Text;
using LuaInterface;

public class SoundManagerWrap
{
	/// <summary>
	/// Cached Type object that GetClassType pushes, so repeated calls avoid re-evaluating typeof.
	/// </summary>
	private static Type classType = typeof( SoundManager );
	
	public static void Register(IntPtr L)
	{
    	// Each entry maps a Lua-visible name to its callback. "New" points at _CreateSoundManager,
    	// which only raises an error, and "__eq" makes Lua's == on two SoundManager values run
    	// Lua_Eq.
    	LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("OnApplyMusic", OnApplyMusic),
			new LuaMethod("ApplyMusic", ApplyMusic),
			new LuaMethod("SetMusicVolume", SetMusicVolume),
			new LuaMethod("SetSoundVolume", SetSoundVolume),
			new LuaMethod("ApplySound", ApplySound),
			new LuaMethod("OnApplySound", OnApplySound),
			new LuaMethod("GetCurMusicFmodAudioSource", GetCurMusicFmodAudioSource),
			new LuaMethod("StopMusic", StopMusic),
			new LuaMethod("PlayMusic", PlayMusic),
			new LuaMethod("FadeOutMusic", FadeOutMusic),
			new LuaMethod("PlaySound", PlaySound),
			new LuaMethod("StopSound", StopSound),
			new LuaMethod("StopAllSound", StopAllSound),
			new LuaMethod("New", _CreateSoundManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each field pairs a getter with a setter. fadeDelay and Instance are given null for the
		// setter.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("fadeDelay", get_fadeDelay, null),
			new LuaField("globalMusicVolume", get_globalMusicVolume, set_globalMusicVolume),
			new LuaField("globalSoundVolume", get_globalSoundVolume, set_globalSoundVolume),
			new LuaField("globalUISoundVolume", get_globalUISoundVolume, set_globalUISoundVolume),
			new LuaField("fadeVolumeStep", get_fadeVolumeStep, set_fadeVolumeStep),
			new LuaField("debug", get_debug, set_debug),
			new LuaField("Instance", get_Instance, null),
		};

		// Registration needs both tables finished first, because they are passed here as whole
		// arrays.
		LuaScriptMgr.RegisterLib(L, "SoundManager", typeof(SoundManager), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateSoundManager(IntPtr L)
	{
		// luaL_error raises a Lua error instead of returning normally, so Lua code cannot
		// construct a SoundManager through New.
		LuaDLL.luaL_error(L, "SoundManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{		
		// Pushes one value (the cached Type), so the callback reports 1 result.
		LuaScriptMgr.Push(L, classType);
		return 1;		
	}
		
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_fadeDelay(IntPtr L)
	{
		// fadeDelay never reads slot 1, so SoundManager.fadeDelay and sm.fadeDelay both yield 0.1
		// without touching any instance.
		LuaScriptMgr.Push(L, 0.1f);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_globalMusicVolume(IntPtr L)
	{
		// Slot 1 holds the object being indexed. If it doesn't resolve to an object, the error
		// text depends on its Lua type: a table gets "unknown member name", and anything else,
		// such as nil, gets "attempt to index ... on a nil value".
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name globalMusicVolume");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index globalMusicVolume on a nil value");
			}
		}

		// Reached only with a non-null obj, because both error branches above raise a Lua error
		// and do not fall through.
		LuaScriptMgr.Push(L, obj.globalMusicVolume);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_globalSoundVolume(IntPtr L)
	{
		// Same null check and error choice as get_globalMusicVolume, differing only in the member
		// named.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name globalSoundVolume");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index globalSoundVolume on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.globalSoundVolume);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_globalUISoundVolume(IntPtr L)
	{
		// Same slot-1 check as the other instance getters, for the UI sound volume.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name globalUISoundVolume");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index globalUISoundVolume on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.globalUISoundVolume);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_fadeVolumeStep(IntPtr L)
	{
		// Same slot-1 check as the other instance getters, for the fade step.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name fadeVolumeStep");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index fadeVolumeStep on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.fadeVolumeStep);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_debug(IntPtr L)
	{
		// Same slot-1 check as the other instance getters, for the debug flag.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name debug");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index debug on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.debug);
		return 1;
	}	
		
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		// A static read: it ignores the stack contents and pushes whatever SoundManager.Instance
		// holds.
		LuaScriptMgr.Push(L, SoundManager.Instance);
		return 1;
	}
		
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_globalMusicVolume(IntPtr L)
	{
		// Setters share the getters' slot-1 check, then take the new value from slot 3 rather than
		// slot 2.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name globalMusicVolume");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index globalMusicVolume on a nil value");
			}
		}

		// The Lua number arrives as a double and is narrowed to float. For example,
		// sm.globalMusicVolume = 0.75 stores 0.75f.
		obj.globalMusicVolume = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_globalSoundVolume(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name globalSoundVolume");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index globalSoundVolume on a nil value");
			}
		}

		// Same narrowing as globalMusicVolume, for the sound volume.
		obj.globalSoundVolume = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_globalUISoundVolume(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name globalUISoundVolume");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index globalUISoundVolume on a nil value");
			}
		}

		// Same narrowing as globalMusicVolume, for the UI sound volume.
		obj.globalUISoundVolume = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_fadeVolumeStep(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name fadeVolumeStep");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index fadeVolumeStep on a nil value");
			}
		}

		// Same narrowing as globalMusicVolume, for the fade step.
		obj.fadeVolumeStep = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_debug(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		SoundManager obj = (SoundManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name debug");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index debug on a nil value");
			}
		}

		// The flag is read with GetBoolean from the same slot 3 that the numeric setters use.
		obj.debug = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnApplyMusic(IntPtr L)
	{
		// Exactly one argument, the SoundManager itself, so the Lua call form is
		// sm:OnApplyMusic().
		LuaScriptMgr.CheckArgsCount(L, 1);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		obj.OnApplyMusic();
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplyMusic(IntPtr L)
	{
		// Two arguments: self in slot 1 and the bool in slot 2.
		LuaScriptMgr.CheckArgsCount(L, 2);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.ApplyMusic(arg0);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetMusicVolume(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		// The volume is narrowed from a Lua double to float before the call. For example,
		// sm:SetMusicVolume(0.5) passes 0.5f.
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 2);
		obj.SetMusicVolume(arg0);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSoundVolume(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		// Same narrowing as SetMusicVolume, for sound volume.
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 2);
		obj.SetSoundVolume(arg0);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ApplySound(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		// Two arguments: self in slot 1 and the bool in slot 2.
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.ApplySound(arg0);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnApplySound(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		obj.OnApplySound();
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetCurMusicFmodAudioSource(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		// The returned FmodAudioSource is pushed as the single result.
		FmodAudioSource o = obj.GetCurMusicFmodAudioSource();
		LuaScriptMgr.Push(L, o);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StopMusic(IntPtr L)
	{
		// The overload is chosen purely by stack size. For example, sm:StopMusic() gives count 1
		// and calls StopMusic(), while sm:StopMusic("x") gives count 2 and calls
		// StopMusic(string).
		int count = LuaDLL.lua_gettop(L);
		
		if(count == 1)
		{
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			obj.StopMusic();
			return 0;
		}
		else if(count == 2)
		{
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			obj.StopMusic(arg0);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: SoundManager.StopMusic");
			return 0;
		}
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayMusic(IntPtr L)
	{
		// The 4-argument form has one overload; the two 5-argument forms differ only in slot 2, so
		// CheckTypes separates them. The string test comes before the FmodAudioClip test.
		int count = LuaDLL.lua_gettop(L);
		
		if(count == 4)
		{
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject) LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
			FmodAudioClip arg1 = (FmodAudioClip)LuaScriptMgr.GetNetObject(L, 3, typeof(FmodAudioClip));
			float arg2 = (float)LuaScriptMgr.GetNumber(L, 4);
			obj.PlayMusic(arg0, arg1, arg2);
			return 0;
		}
		else if(count == 5 && LuaScriptMgr.CheckTypes(L, 1, typeof(SoundManager), typeof(string), typeof(float), typeof(float), typeof(float)))
		{
			// CheckTypes has already confirmed that slots 3 to 5 are numbers, so this branch reads
			// them with lua_tonumber directly instead of GetNumber.
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			string arg0 = LuaScriptMgr.GetString(L, 2);
			float arg1 = (float)LuaDLL.lua_tonumber(L, 3);
			float arg2 = (float)LuaDLL.lua_tonumber(L, 4);
			float arg3 = (float)LuaDLL.lua_tonumber(L, 5);
			obj.PlayMusic(arg0, arg1, arg2, arg3);
			return 0;
		}
		else if(count == 5 && LuaScriptMgr.CheckTypes(L, 1, typeof(SoundManager), typeof(FmodAudioClip), typeof(float), typeof(float), typeof(float)))
		{
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			// Slot 2 passed CheckTypes as an FmodAudioClip, so a plain GetLuaObject cast is used
			// here instead of GetNetObject.
			FmodAudioClip arg0 = (FmodAudioClip)LuaScriptMgr.GetLuaObject(L, 2);
			float arg1 = (float)LuaDLL.lua_tonumber(L, 3);
			float arg2 = (float)LuaDLL.lua_tonumber(L, 4);
			float arg3 = (float)LuaDLL.lua_tonumber(L, 5);
			obj.PlayMusic(arg0, arg1, arg2, arg3);
			return 0;
		}
		else
		{
			// Reached for any other count, or for a 5-argument call whose slot 2 is neither a
			// string nor an FmodAudioClip.
			LuaDLL.luaL_error(L, "invalid arguments to method: SoundManager.PlayMusic");
			return 0;
		}
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FadeOutMusic(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		obj.FadeOutMusic();
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlaySound(IntPtr L)
	{
		// Dispatches on count. With 5 arguments it calls the clip-plus-three-floats overload; with
		// 6, a GameObject comes first in slot 2. Both paths push the returned FmodAudioSource.
		int count = LuaDLL.lua_gettop(L);
		
		if(count == 5)
		{
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			FmodAudioClip arg0 = (FmodAudioClip)LuaScriptMgr.GetNetObject(L, 2, typeof(FmodAudioClip));
			float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
			float arg2 = (float)LuaScriptMgr.GetNumber(L, 4);
			float arg3 = (float)LuaScriptMgr.GetNumber(L, 5);
			FmodAudioSource o = obj.PlaySound(arg0, arg1, arg2, arg3);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if(count == 6)
		{
			SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject) LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
			FmodAudioClip arg1 = (FmodAudioClip)LuaScriptMgr.GetNetObject(L, 3, typeof(FmodAudioClip));
			float arg2 = (float)LuaScriptMgr.GetNumber(L, 4);
			float arg3 = (float)LuaScriptMgr.GetNumber(L, 5);
			float arg4 = (float)LuaScriptMgr.GetNumber(L, 6);
			FmodAudioSource o = obj.PlaySound(arg0, arg1, arg2, arg3, arg4);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			// The error path pushes nothing, hence 0 results, unlike the two success paths.
			LuaDLL.luaL_error(L, "invalid arguments to method: SoundManager.PlaySound");
			return 0;
		}
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StopSound(IntPtr L)
	{
		// Four arguments: self, an FmodAudioSource, a string and a bool, in that order.
		LuaScriptMgr.CheckArgsCount(L, 4);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		FmodAudioSource arg0 = (FmodAudioSource) LuaScriptMgr.GetUnityObject(L, 2, typeof(FmodAudioSource));
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		obj.StopSound(arg0, arg1, arg2);
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StopAllSound(IntPtr L)
	{
		// Three arguments: self, an FmodAudioSource and a bool.
		LuaScriptMgr.CheckArgsCount(L, 3);
		SoundManager obj = (SoundManager) LuaScriptMgr.GetUnityObjectSelf(L, 1, "SoundManager" );
		FmodAudioSource arg0 = (FmodAudioSource) LuaScriptMgr.GetUnityObject(L, 2, typeof(FmodAudioSource));
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		obj.StopAllSound(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		// Both operands go through an "as UnityEngine.Object" cast, so a non-Unity value becomes
		// null. The == is UnityEngine.Object's overloaded equality, which also treats a destroyed
		// object as equal to null.
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
