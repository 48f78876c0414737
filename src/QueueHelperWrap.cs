/*
 * Lets Lua create and use CustomQueue objects through QueueHelper's static methods. Create returns
 * a queue to Lua as an object handle, and Enqueue and Dequeue take that handle back in slot 1.
 * Each callback checks its argument count first and returns the number of values it pushed.
 */
using System;
using LuaInterface;

public class QueueHelperWrap
{
	public QueueHelperWrap()
	{
	}

	private static Type classType = typeof(QueueHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Create", Create),
			new LuaMethod("Enqueue", Enqueue),
			new LuaMethod("Dequeue", Dequeue),
			new LuaMethod("New", _CreateQueueHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Registered without a type or base type, so only these static functions are exposed.
		LuaScriptMgr.RegisterLib(L, "QueueHelper", regs);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateQueueHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "QueueHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Create(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is truncated to int, so 4.5 becomes 4.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		CustomQueue o = QueueHelper.Create(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Enqueue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 must hold the CustomQueue that Create returned; GetNetObject is given the
		// expected type.
		CustomQueue arg0 = (CustomQueue)LuaScriptMgr.GetNetObject(L, 1, typeof(CustomQueue));
		// Slot 2 may be any Lua value and is read as a plain object.
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		int o = QueueHelper.Enqueue(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Dequeue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		CustomQueue arg0 = (CustomQueue)LuaScriptMgr.GetNetObject(L, 1, typeof(CustomQueue));
		object o = QueueHelper.Dequeue(arg0);
		// The dequeued object is pushed with PushVarObject, which mirrors the GetVarObject read in
		// Enqueue.
		LuaScriptMgr.PushVarObject(L, o);
		return 1;
	}
}
