/*
 * Exposes the PushNotificationManager component to Lua scripts. Register builds a table of C#
 * callbacks and hands it to LuaScriptMgr.RegisterLib under the name "PushNotificationManager".
 * Each callback reads its arguments off the Lua stack, forwards them to the component or to its
 * static methods, and returns how many results it pushed back. Instance callbacks expect the
 * component itself in stack slot 1, as a colon call from Lua supplies it. SetMainActivityClassName
 * and SetNotifyIconSmall are static and read their single string from slot 1.
 */
using System;
using LuaInterface;

public class PushNotificationManagerWrap
{
	public PushNotificationManagerWrap()
	{
	}

	/// <summary>
	/// Cached Type handed to Lua by GetClassType.
	/// </summary>
	private static Type classType = typeof(PushNotificationManager);

	public static void Register(IntPtr L)
	{
		// Each entry pairs the name Lua sees with its callback; the names match the component's
		// method spellings exactly, so Lua code must use the same spelling.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("SendNotificatoin", SendNotificatoin),
			new LuaMethod("SendRepeatNotificatoin", SendRepeatNotificatoin),
			new LuaMethod("CancelAllNotifications", CancelAllNotifications),
			new LuaMethod("CancelNotification", CancelNotification),
			new LuaMethod("SetMainActivityClassName", SetMainActivityClassName),
			new LuaMethod("SetNotifyIconSmall", SetNotifyIconSmall),
			new LuaMethod("AddLocalNotificatoin", AddLocalNotificatoin),
			new LuaMethod("ClearLocalNotificatoins", ClearLocalNotificatoins),
			new LuaMethod("RegisterNotificationMessages", RegisterNotificationMessages),
			new LuaMethod("New", _CreatePushNotificationManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// No fields or properties are exposed, so Lua sees only the methods above.
		LuaField[] fields = new LuaField[]
		{
		};

		// MonoBehaviour is passed as the base type of the registered library.
		LuaScriptMgr.RegisterLib(L, "PushNotificationManager", typeof(PushNotificationManager), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatePushNotificationManager(IntPtr L)
	{
		// "New" maps here so that constructing from Lua raises a Lua error instead of creating a
		// component. luaL_error raises the error itself, so the return below is not reached in
		// normal flow.
		LuaDLL.luaL_error(L, "PushNotificationManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// One result, the Type object, goes back to Lua.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SendNotificatoin(IntPtr L)
	{
		// Five slots means self plus four arguments; any other count is rejected before the
		// component is touched.
		LuaScriptMgr.CheckArgsCount(L, 5);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		// Lua numbers are cast to int, which truncates toward zero, so 12.9 arrives as 12.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		string arg2 = LuaScriptMgr.GetLuaString(L, 4);
		int arg3 = (int)LuaScriptMgr.GetNumber(L, 5);
		// Nothing is pushed, hence the return of 0.
		obj.SendNotificatoin(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SendRepeatNotificatoin(IntPtr L)
	{
		// Same layout as SendNotificatoin, with a sixth slot read as one more integer and passed
		// last.
		LuaScriptMgr.CheckArgsCount(L, 6);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		string arg2 = LuaScriptMgr.GetLuaString(L, 4);
		int arg3 = (int)LuaScriptMgr.GetNumber(L, 5);
		int arg4 = (int)LuaScriptMgr.GetNumber(L, 6);
		obj.SendRepeatNotificatoin(arg0, arg1, arg2, arg3, arg4);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CancelAllNotifications(IntPtr L)
	{
		// Only self is expected on the stack.
		LuaScriptMgr.CheckArgsCount(L, 1);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		obj.CancelAllNotifications();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CancelNotification(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		obj.CancelNotification(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetMainActivityClassName(IntPtr L)
	{
		// This is a static call, so slot 1 holds the string rather than an instance, and Lua calls
		// it with a dot rather than a colon.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		PushNotificationManager.SetMainActivityClassName(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetNotifyIconSmall(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		PushNotificationManager.SetNotifyIconSmall(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddLocalNotificatoin(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		// The second argument must be a Lua table; it is handed on as a LuaTable with no
		// conversion here.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 2);
		obj.AddLocalNotificatoin(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearLocalNotificatoins(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		obj.ClearLocalNotificatoins();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterNotificationMessages(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		PushNotificationManager obj = (PushNotificationManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PushNotificationManager");
		obj.RegisterNotificationMessages();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The as cast turns any value that is not a UnityEngine.Object into null. The comparison
		// then uses Unity's overloaded == operator, which also treats a destroyed object as equal
		// to null.
		UnityEngine.Object arg0 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object arg1 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = arg0 == arg1;
		// The boolean is pushed as the single result.
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
