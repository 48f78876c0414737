/*
 * Binds the UITutorial component to Lua. Register builds a list of method and field bindings and
 * passes it to LuaScriptMgr.RegisterLib under the name UITutorial, with MonoBehaviour as the base
 * type. Each binding is a static callback that takes the Lua state. It checks the argument count,
 * takes the component from slot 1 and the remaining arguments from the slots after it, and calls
 * the instance member with the same name. It returns the number of values it pushed back onto the
 * Lua stack.
 */
using System;
using LuaInterface;
using UnityEngine;

public class UITutorialWrap
{
	/// <summary>
	/// Created once and pushed by GetClassType, so Lua receives the same Type object on every call.
	/// </summary>
	private static Type classType = typeof(UITutorial);

	public static void Register(IntPtr L)
	{
		// The Lua-visible names here match the UITutorial members. The exceptions are New, which
		// maps to a callback that only raises an error, and __eq, which maps to Lua_Eq.
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("Reset", Reset),
			new LuaMethod("AddEvent", AddEvent),
			new LuaMethod("RemoveEvent", RemoveEvent),
			new LuaMethod("EnableUI", EnableUI),
			new LuaMethod("DisableUI", DisableUI),
			new LuaMethod("SetScrollViewDrag", SetScrollViewDrag),
			new LuaMethod("PlayUIFX", PlayUIFX),
			new LuaMethod("StopUIFX", StopUIFX),
			new LuaMethod("ShowMask", ShowMask),
			new LuaMethod("CloseMask", CloseMask),
			new LuaMethod("FindUIObject", FindUIObject),
			new LuaMethod("New", _CreateUITutorial),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// fxDepth is the only field exposed. Its getter and setter are the get_fxDepth and
		// set_fxDepth callbacks below.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("fxDepth", get_fxDepth, set_fxDepth),
		};

		LuaScriptMgr.RegisterLib(L, "UITutorial", typeof(UITutorial), methods, fields, typeof(MonoBehaviour));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateUITutorial(IntPtr L)
	{
		// Raises a Lua error on every call, so Lua scripts cannot construct a UITutorial through
		// New.
		LuaDLL.luaL_error(L, "UITutorial class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_fxDepth(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UITutorial obj = (UITutorial)o;

		// A null object means slot 1 did not resolve to a UITutorial. The message depends on the
		// Lua type of slot 1: a table gets the unknown-member message, and any other type gets the
		// nil-index message.
		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name fxDepth");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index fxDepth on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.fxDepth);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_fxDepth(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UITutorial obj = (UITutorial)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name fxDepth");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index fxDepth on a nil value");
			}
		}

		// The new value comes from slot 3, and slot 2 is skipped. GetNumber returns a double,
		// which is narrowed to float to fit the field.
		obj.fxDepth = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Reset(IntPtr L)
	{
		// One argument: the component itself.
		LuaScriptMgr.CheckArgsCount(L, 1);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		obj.Reset();
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int AddEvent(IntPtr L)
	{
		// Five slots: the component followed by four strings, passed in order as sender, name,
		// value and dlg.
		LuaScriptMgr.CheckArgsCount(L, 5);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string sender = LuaScriptMgr.GetLuaString(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 3);
		string value = LuaScriptMgr.GetLuaString(L, 4);
		string dlg = LuaScriptMgr.GetLuaString(L, 5);
		obj.AddEvent(sender, name, value, dlg);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int RemoveEvent(IntPtr L)
	{
		// Four slots: the same as AddEvent but without dlg.
		LuaScriptMgr.CheckArgsCount(L, 4);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string sender = LuaScriptMgr.GetLuaString(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 3);
		string value = LuaScriptMgr.GetLuaString(L, 4);
		obj.RemoveEvent(sender, name, value);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableUI(IntPtr L)
	{
		// Seven slots: the component, then four strings (slots 2 to 5), then two booleans (slots 6
		// and 7), passed in that order.
		LuaScriptMgr.CheckArgsCount(L, 7);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		string arg2 = LuaScriptMgr.GetLuaString(L, 4);
		string arg3 = LuaScriptMgr.GetLuaString(L, 5);
		bool arg4 = LuaScriptMgr.GetBoolean(L, 6);
		bool arg5 = LuaScriptMgr.GetBoolean(L, 7);
		obj.EnableUI(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int DisableUI(IntPtr L)
	{
		// Four slots: the component, two strings and one boolean.
		LuaScriptMgr.CheckArgsCount(L, 4);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		obj.DisableUI(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SetScrollViewDrag(IntPtr L)
	{
		// Five slots. The two numbers in slots 4 and 5 are read as doubles and narrowed to float
		// for x and y.
		LuaScriptMgr.CheckArgsCount(L, 5);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string sender = LuaScriptMgr.GetLuaString(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 3);
		float x = (float)LuaScriptMgr.GetNumber(L, 4);
		float y = (float)LuaScriptMgr.GetNumber(L, 5);
		obj.SetScrollViewDrag(sender, name, x, y);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PlayUIFX(IntPtr L)
	{
		// Three slots: the component, sender and name. StopUIFX below reads the same layout.
		LuaScriptMgr.CheckArgsCount(L, 3);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string sender = LuaScriptMgr.GetLuaString(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 3);
		obj.PlayUIFX(sender, name);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int StopUIFX(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string sender = LuaScriptMgr.GetLuaString(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 3);
		obj.StopUIFX(sender, name);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ShowMask(IntPtr L)
	{
		// Slot 2 must resolve to a Transform. GetUnityObject is given typeof(Transform) to resolve
		// it.
		LuaScriptMgr.CheckArgsCount(L, 4);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		string ui = LuaScriptMgr.GetLuaString(L, 3);
		bool defaultAnchor = LuaScriptMgr.GetBoolean(L, 4);
		obj.ShowMask(target, ui, defaultAnchor);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int CloseMask(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		obj.CloseMask();
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int FindUIObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		UITutorial obj = (UITutorial)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UITutorial");
		string sender = LuaScriptMgr.GetLuaString(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 3);
		bool flag = LuaScriptMgr.GetBoolean(L, 4);
		GameObject result = obj.FindUIObject(sender, name, flag);
		// The cast to UnityEngine.Object selects the Push overload for Unity objects, so the found
		// GameObject goes back to Lua as a Unity object. The method then returns 1.
		LuaScriptMgr.Push(L, (UnityEngine.Object)result);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// If a slot holds something other than a UnityEngine.Object, the as-cast yields null. In
		// that case two non-Unity values compare equal.
		UnityEngine.Object lhs = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object rhs = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This uses UnityEngine.Object's overloaded equality, not plain reference equality, so a
		// destroyed object compares equal to null.
		bool equal = lhs == rhs;
		LuaScriptMgr.Push(L, equal);
		return 1;
	}
}
