/*
 * Exposes the static MessengerLuaHelper messaging calls to Lua as a library table named
 * "MessengerLuaHelper". Register must run against a Lua state before scripts can call these
 * functions. Each callback reads its arguments from the Lua stack by position, forwards them to
 * the matching MessengerLuaHelper overload, and returns the number of values it pushed.
 * Unsupported argument counts raise a Lua error instead of calling through.
 */
using System;
using LuaInterface;

public class MessengerLuaHelperWrap
{
	public MessengerLuaHelperWrap()
	{
	}

	/// <summary>
	/// GetClassType pushes this cached Type so Lua code can obtain the class's Type object.
	/// </summary>
	private static Type classType = typeof(MessengerLuaHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Broadcast", Broadcast),
			new LuaMethod("AddListener", AddListener),
			new LuaMethod("AddListenerOnce", AddListenerOnce),
			new LuaMethod("RemoveListener", RemoveListener),
			new LuaMethod("RemoveListenersByReceiver", RemoveListenersByReceiver),
			new LuaMethod("New", _CreateMessengerLuaHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// "New" is bound to a callback that raises an error, so scripts cannot construct
		// instances.
		LuaScriptMgr.RegisterLib(L, "MessengerLuaHelper", regs);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateMessengerLuaHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "MessengerLuaHelper class does not have a constructor function");
		// The return value only satisfies the C# delegate signature; luaL_error raises a Lua
		// error.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		// One value, the Type, is left on the stack for the caller.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Broadcast(IntPtr L)
	{
        // The stack height is the argument count and picks the overload. For example,
        // Broadcast("hit", 5) gives a count of 2 and calls the one-payload form. Zero, or more
        // than four arguments, falls through to the error.
        int count = LuaDLL.lua_gettop(L);

        if (count == 1)
        {
            string messageName = LuaScriptMgr.GetLuaString(L, 1);
            MessengerLuaHelper.Broadcast(messageName);
            return 0;
        }
        else if (count == 2)
        {
            string messageName = LuaScriptMgr.GetLuaString(L, 1);
            object arg1 = LuaScriptMgr.GetVarObject(L, 2);
            MessengerLuaHelper.Broadcast(messageName, arg1);
            return 0;
        }
        else if(count == 3)
        {
            string messageName = LuaScriptMgr.GetLuaString(L, 1);
            object arg1 = LuaScriptMgr.GetVarObject(L, 2);
            object arg2 = LuaScriptMgr.GetVarObject(L, 3);
            MessengerLuaHelper.Broadcast(messageName, arg1, arg2);
            return 0;
        }
        else if(count == 4)
        {
            string messageName = LuaScriptMgr.GetLuaString(L, 1);
            object arg1 = LuaScriptMgr.GetVarObject(L, 2);
            object arg2 = LuaScriptMgr.GetVarObject(L, 3);
            object arg3 = LuaScriptMgr.GetVarObject(L, 4);
            MessengerLuaHelper.Broadcast(messageName, arg1, arg2, arg3);
            return 0;
        }
        
        LuaDLL.luaL_error(L, "invalid arguments to method: MessengerLuaHelper.Broadcast");
        return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AddListener(IntPtr L)
    {
        int count = LuaDLL.lua_gettop(L);

        if (count == 3)
        {
            string messageName = LuaScriptMgr.GetLuaString(L, 1);
            // Lua numbers arrive as doubles, and the cast truncates toward zero, so 2.7 becomes 2.
            int _listenerType = (int)LuaScriptMgr.GetNumber(L, 2);
            LuaFunction listener = LuaScriptMgr.GetLuaFunction(L, 3);
            MessengerLuaHelper.AddListener(messageName, _listenerType, listener);
            return 0;

        }
        else if(count == 4)
        {
            string messageName = LuaScriptMgr.GetLuaString(L, 1);
            int _listenerType = (int)LuaScriptMgr.GetNumber(L, 2);
            LuaFunction listener = LuaScriptMgr.GetLuaFunction(L, 3);
            // Only the four-argument form passes a receiver table along with the listener.
            LuaTable receiver = LuaScriptMgr.GetLuaTable(L, 4);
            MessengerLuaHelper.AddListener(messageName, _listenerType, listener, receiver);
            return 0;
        }

        LuaDLL.luaL_error(L, "invalid arguments to method: MessengerLuaHelper.AddListener");
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AddListenerOnce(IntPtr L)
    {
        // Exactly three arguments are required, so this call has no receiver form.
        LuaScriptMgr.CheckArgsCount(L, 3);
        string messageName = LuaScriptMgr.GetLuaString(L, 1);
        int _listenerType = (int)LuaScriptMgr.GetNumber(L, 2);
        LuaFunction listener = LuaScriptMgr.GetLuaFunction(L, 3);
        MessengerLuaHelper.AddListenerOnce(messageName, _listenerType, listener);
        
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int RemoveListener(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        string messageName = LuaScriptMgr.GetLuaString(L, 1);
        // The listener is identified by message name and function alone.
        LuaFunction listener = LuaScriptMgr.GetLuaFunction(L, 2);
        MessengerLuaHelper.RemoveListener(messageName, listener);
        
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int RemoveListenersByReceiver(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        // The only argument is the receiver table that is passed to RemoveListenersByReceiver.
        LuaTable receiver = LuaScriptMgr.GetLuaTable(L, 1);
        MessengerLuaHelper.RemoveListenersByReceiver(receiver);

        return 0;
    }
}
