using System;
using LuaInterface;

/// <summary>
/// Lua binding for HttpHelper.RequestWWW: the page's text, or nil on failure or timeout, goes to
/// the Lua function.
/// </summary>
public class HttpHelperWrap
{
	private static Type classType = typeof(HttpHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("RequestWWW", new LuaCSFunction(RequestWWW)),
			new LuaMethod("New", new LuaCSFunction(_CreateHttpHelper)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "HttpHelper", typeof(HttpHelper), regs, fields, null);
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateHttpHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "HttpHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int RequestWWW(IntPtr L)
	{
		// Static: url, timeout in seconds and the Lua function, with no self.
		LuaScriptMgr.CheckArgsCount(L, 3);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 3);
		HttpHelper.RequestWWW(arg0, arg1, arg2);
		return 0;
	}
}
