/*
 * Exposes UIDataManager's static NPC text API to Lua: a zero-argument New, the static getNPCText
 * delegate field, GetNPCText and OnNPCTextCallback. Wherever C# expects a delegate and Lua passes
 * a function, the function is wrapped in a lambda. The lambda pushes the delegate's arguments onto
 * the captured Lua state and runs the function through BeginPCall, PCall and EndPCall. Any other
 * value falls back to GetNetObject conversion to the delegate type.
 */
using LuaInterface;

public class UIDataManagerWrap
{
	public UIDataManagerWrap(){}
	private static System.Type classType = typeof(UIDataManager);

	public static void Register(System.IntPtr L) {
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("GetNPCText", GetNPCText),
			new LuaMethod("OnNPCTextCallback", OnNPCTextCallback),
			new LuaMethod("New", _CreateUIDataManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("getNPCText", get_getNPCText, set_getNPCText),
		};

		LuaScriptMgr.RegisterLib(L, "UIDataManager", typeof(UIDataManager), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUIDataManager(System.IntPtr L) {
		// Only a call with no arguments creates an instance. Passing any argument raises an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			UIDataManager obj = new UIDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		
		LuaDLL.luaL_error(L, "invalid arguments to method: UIDataManager.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(System.IntPtr L) {
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_getNPCText(System.IntPtr L) {
		// getNPCText is static, so no receiver is read from the stack.
		LuaScriptMgr.Push(L, UIDataManager.getNPCText);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_getNPCText(System.IntPtr L) {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
            UIDataManager.getNPCText = (UIDataManager.GetTextDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(UIDataManager.GetTextDelegate));
        }
        else
        {
            LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Both delegate arguments are pushed in order and the function is run with an argument
            // count of 2. Results are not read back, and later calls push onto the L captured
            // here.
            UIDataManager.getNPCText = (param0,param1) =>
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
	static int GetNPCText(System.IntPtr L) {
		// Slot 1 is read as a string, and slot 2 as the callback that receives a string.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		System.Action<string> arg1;
        LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

        if (funcType2 != LuaTypes.LUA_TFUNCTION)
        {
             arg1 = (System.Action<string>)LuaScriptMgr.GetNetObject(L, 2, typeof(System.Action<string>));
        }
        else
        {
            LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
            arg1 = (param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                func.EndPCall(top);
            };
        }

		UIDataManager.GetNPCText(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnNPCTextCallback(System.IntPtr L) {
		// Same conversions as GetNPCText, but in reverse order: the callback comes from slot 1 and
		// the string from slot 2.
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.Action<string> arg0;
        LuaTypes funcType = LuaDLL.lua_type(L, 1);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             arg0 = (System.Action<string>)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Action<string>));
        }
        else
        {
            LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
            arg0 = (param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                func.EndPCall(top);
            };
        }

		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UIDataManager.OnNPCTextCallback(arg0, arg1);
		return 0;
	}
}
