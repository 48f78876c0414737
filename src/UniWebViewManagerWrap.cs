/*
 * Exposes UniWebViewManager to Lua: Register hands LuaScriptMgr.RegisterLib a table of static
 * callbacks and two getter-only fields, with MonoBehaviour as the base type. Each callback reads
 * its arguments from the Lua stack at L, taking the manager instance from index 1. It then calls
 * the matching C# member, pushes any result and returns the number of values pushed. Lua scripts
 * reach these names only through the library that Register builds.
 */
using System;
using LuaInterface;

public class UniWebViewManagerWrap
{
	public UniWebViewManagerWrap()
	{
	}

	/// <summary>
	/// Cached once and pushed by GetClassType, so Lua gets the same Type object on every call.
	/// </summary>
	private static Type classType = typeof(UniWebViewManager);

	public static void Register(IntPtr L)
	{
		// The strings are the names Lua code sees. "New" is bound to a function that only raises
		// an error, and "__eq" supplies the equality metamethod.
		LuaMethod[] reg = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("OpenWebView", OpenWebView),
			new LuaMethod("ShowWebView", ShowWebView),
			new LuaMethod("HideWebView", HideWebView),
			new LuaMethod("CleanCache", CleanCache),
			new LuaMethod("CleanCookie", CleanCookie),
			new LuaMethod("SetTransparentBackground", SetTransparentBackground),
			new LuaMethod("SetShowSpinnerWhenLoading", SetShowSpinnerWhenLoading),
			new LuaMethod("SetSpinnerLabelText", SetSpinnerLabelText),
			new LuaMethod("CalcUniWebViewEdgeInsets", CalcUniWebViewEdgeInsets),
			new LuaMethod("SetRectTransform", SetRectTransform),
			new LuaMethod("New", _CreateUniWebViewManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Both entries pass null as the setter, so only getters are supplied.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("uniWebViewObject", get_uniWebViewObject, null),
			new LuaField("Instance", get_Instance, null),
		};

		LuaScriptMgr.RegisterLib(L, "UniWebViewManager", typeof(UniWebViewManager), reg, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateUniWebViewManager(IntPtr L)
	{
		// luaL_error raises a Lua error instead of returning normally, so this return value is
		// never delivered to Lua.
		LuaDLL.luaL_error(L, "UniWebViewManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_uniWebViewObject(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UniWebViewManager obj = (UniWebViewManager)o;

		// Stack slot 1 did not hold a manager. A Lua table there means a missing member on a
		// table; any other value is reported as indexing nil.
		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name uniWebViewObject");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index uniWebViewObject on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.uniWebViewObject);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		// Reads the static Instance and ignores the stack, so it works whether or not a self
		// argument was passed.
		LuaScriptMgr.Push(L, UniWebViewManager.Instance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		// Exactly one argument, the instance, is expected, which matches a colon call such as
		// mgr:Init().
		LuaScriptMgr.CheckArgsCount(L, 1);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		obj.Init();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenWebView(IntPtr L)
	{
		// Chooses the overload by argument count. For example, mgr:OpenWebView(url, true) gives 3
		// stack slots and takes the two-argument form, while adding a Lua function as a fourth
		// value takes the callback form.
		int count = LuaDLL.lua_gettop(L);

		if (count == 3)
		{
			UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
			obj.OpenWebView(arg0, arg1);
			return 0;
		}
		else if (count == 4)
		{
			UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
			LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 4);
			obj.OpenWebView(arg0, arg1, arg2);
			return 0;
		}

		// Any other count, including a missing self, ends here.
		LuaDLL.luaL_error(L, "invalid arguments to method: UniWebViewManager.OpenWebView");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowWebView(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		obj.ShowWebView();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HideWebView(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		obj.HideWebView();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CleanCache(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		obj.CleanCache();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CleanCookie(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		obj.CleanCookie();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetTransparentBackground(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.SetTransparentBackground(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetShowSpinnerWhenLoading(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.SetShowSpinnerWhenLoading(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSpinnerLabelText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		obj.SetSpinnerLabelText(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CalcUniWebViewEdgeInsets(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		UniWebViewEdgeInsets o = obj.CalcUniWebViewEdgeInsets();
		// The insets value is pushed with PushObject rather than Push.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRectTransform(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UniWebViewManager obj = (UniWebViewManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UniWebViewManager");
		// Slots 2 and 3 are passed in that order as the first and second Transform arguments of
		// SetRectTransform.
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		obj.SetRectTransform(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Values that are not UnityEngine.Object become null through the as-cast. The comparison
		// then uses Unity's overloaded == operator, so two such non-Unity values compare equal.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
