/*
 * Binds the UICloseMask component into Lua so scripts can read and write its settings, call Close
 * and compare instances. Register builds a method table and a field table and passes both to
 * LuaScriptMgr.RegisterLib, with MonoBehaviour as the base type. Every accessor takes the target
 * object from stack slot 1. Setters take the new value from slot 3, because slot 2 holds the field
 * name. If slot 1 yields null, the accessor raises a Lua error instead of touching the object. New
 * only raises an error, so any instance Lua sees has to be pushed from C#.
 */
using LuaInterface;

public class UICloseMaskWrap
{
	public UICloseMaskWrap(){}
	/// <summary>
	/// Cached Type object that GetClassType pushes on each call, rather than evaluating typeof
	/// every time.
	/// </summary>
	private static System.Type classType = typeof(UICloseMask);

	/// <summary>
	/// The strings in regs and fields are the exact keys Lua code uses, so renaming one here
	/// changes the Lua-visible API.
	/// </summary>
	public static void Register(System.IntPtr L) {
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Close", Close),
			new LuaMethod("New", _CreateUICloseMask),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each entry pairs a getter with a setter. uiName passes null as its setter, so Lua can
		// only read it.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("uiType", get_uiType, set_uiType),
			new LuaField("depth", get_depth, set_depth),
			new LuaField("closeTarget", get_closeTarget, set_closeTarget),
			new LuaField("closeOnButton", get_closeOnButton, set_closeOnButton),
			new LuaField("closeOnClick", get_closeOnClick, set_closeOnClick),
			new LuaField("soundEnabled", get_soundEnabled, set_soundEnabled),
			new LuaField("colorEnabled", get_colorEnabled, set_colorEnabled),
			new LuaField("validationDelay", get_validationDelay, set_validationDelay),
			new LuaField("onClose", get_onClose, set_onClose),
			new LuaField("uiName", get_uiName, null),
		};

		LuaScriptMgr.RegisterLib(L, "UICloseMask", typeof(UICloseMask), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	/// <summary>
	/// Registered as New only to give a clear message. luaL_error does not return, so the trailing
	/// return value is never used.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUICloseMask(System.IntPtr L) {
		LuaDLL.luaL_error(L, "UICloseMask class does not have a constructor function");
		return 0;
	}

	/// <summary>
	/// Pushes the cached classType as the single result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(System.IntPtr L) {
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// Pattern shared by every accessor below. When slot 1 gives null, a Lua table there is
	/// reported as an unknown member name, and any other value as indexing nil. Because luaL_error
	/// does not return, obj is dereferenced only when it is non-null.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_uiType(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name uiType");
			else
				LuaDLL.luaL_error(L, "attempt to index uiType on a nil value");
		}

		// The cast to System.Enum makes the compiler pick the Push overload that takes an enum.
		LuaScriptMgr.Push(L, (System.Enum)obj.uiType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_depth(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name depth");
			else
				LuaDLL.luaL_error(L, "attempt to index depth on a nil value");
		}

		LuaScriptMgr.Push(L, obj.depth);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_closeTarget(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name closeTarget");
			else
				LuaDLL.luaL_error(L, "attempt to index closeTarget on a nil value");
		}

		LuaScriptMgr.Push(L, obj.closeTarget);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_closeOnButton(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name closeOnButton");
			else
				LuaDLL.luaL_error(L, "attempt to index closeOnButton on a nil value");
		}

		LuaScriptMgr.Push(L, obj.closeOnButton);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_closeOnClick(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name closeOnClick");
			else
				LuaDLL.luaL_error(L, "attempt to index closeOnClick on a nil value");
		}

		LuaScriptMgr.Push(L, obj.closeOnClick);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_soundEnabled(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name soundEnabled");
			else
				LuaDLL.luaL_error(L, "attempt to index soundEnabled on a nil value");
		}

		LuaScriptMgr.Push(L, obj.soundEnabled);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_colorEnabled(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name colorEnabled");
			else
				LuaDLL.luaL_error(L, "attempt to index colorEnabled on a nil value");
		}

		LuaScriptMgr.Push(L, obj.colorEnabled);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_validationDelay(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name validationDelay");
			else
				LuaDLL.luaL_error(L, "attempt to index validationDelay on a nil value");
		}

		LuaScriptMgr.Push(L, obj.validationDelay);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_onClose(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name onClose");
			else
				LuaDLL.luaL_error(L, "attempt to index onClose on a nil value");
		}

		LuaScriptMgr.Push(L, obj.onClose);
		return 1;
	}

	/// <summary>
	/// The only getter with no matching setter; see the fields table in Register.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_uiName(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name uiName");
			else
				LuaDLL.luaL_error(L, "attempt to index uiName on a nil value");
		}

		LuaScriptMgr.Push(L, obj.uiName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_uiType(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name uiType");
			else
				LuaDLL.luaL_error(L, "attempt to index uiType on a nil value");
		}

		// GetNetObject converts slot 3 toward UIType, and the result is unboxed as int before the
		// enum cast. The boxed value therefore has to carry an int-sized enum or an int.
		obj.uiType = (UICloseMask.UIType)(int)LuaScriptMgr.GetNetObject(L, 3, typeof(UICloseMask.UIType));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_depth(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name depth");
			else
				LuaDLL.luaL_error(L, "attempt to index depth on a nil value");
		}

		// GetNumber returns a double, and the int cast truncates toward zero: 2.9 becomes 2, and
		// -1.5 becomes -1.
		obj.depth = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_closeTarget(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name closeTarget");
			else
				LuaDLL.luaL_error(L, "attempt to index closeTarget on a nil value");
		}

		// Slot 3 is read as a UnityEngine.GameObject through GetUnityObject. closeOnButton below
		// uses the same conversion.
		obj.closeTarget = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_closeOnButton(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name closeOnButton");
			else
				LuaDLL.luaL_error(L, "attempt to index closeOnButton on a nil value");
		}

		obj.closeOnButton = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_closeOnClick(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name closeOnClick");
			else
				LuaDLL.luaL_error(L, "attempt to index closeOnClick on a nil value");
		}

		// GetBoolean reads slot 3 as a Lua boolean. soundEnabled and colorEnabled follow the same
		// path.
		obj.closeOnClick = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_soundEnabled(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name soundEnabled");
			else
				LuaDLL.luaL_error(L, "attempt to index soundEnabled on a nil value");
		}

		obj.soundEnabled = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_colorEnabled(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name colorEnabled");
			else
				LuaDLL.luaL_error(L, "attempt to index colorEnabled on a nil value");
		}

		obj.colorEnabled = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_validationDelay(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name validationDelay");
			else
				LuaDLL.luaL_error(L, "attempt to index validationDelay on a nil value");
		}

		// Narrowing double to float loses precision, so a value such as 0.1 is stored as the
		// nearest float.
		obj.validationDelay = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_onClose(System.IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UICloseMask obj = (UICloseMask)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name onClose");
			else
				LuaDLL.luaL_error(L, "attempt to index onClose on a nil value");
		}

        // A Lua function at slot 3 is wrapped in a C# Action. Any other value goes through
        // GetNetObject and has to convert to System.Action.
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
            obj.onClose = (System.Action)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Action));
        }
        else
        {
            LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The closure holds func for as long as onClose references it. It calls func with no
            // arguments and ignores any results.
            obj.onClose = () =>
            {
                func.Call();
            };
        }
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Close(System.IntPtr L) {
		// Only one argument, the receiver, is accepted. It is fetched as a UICloseMask by type
		// name before Close runs.
		LuaScriptMgr.CheckArgsCount(L, 1);
		UICloseMask obj = (UICloseMask)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UICloseMask");
		obj.Close();

		return 0;
	}

    /// <summary>
    /// Backs Lua's == operator. Both sides are converted with as, so any value that is not a
    /// UnityEngine.Object becomes null: for example, two non-Unity values both become null and
    /// compare true. Unity's overloaded == is then used, under which a destroyed object equals
    /// null.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Lua_Eq(System.IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
        UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
        bool o = obj1 == obj2;
        LuaScriptMgr.Push(L, o);
        return 1;
    }
}
