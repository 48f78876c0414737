/*
 * Exposes a Unity component to Lua scripts by registering a table of static C functions under the
 * name "RealTimeVoiceManager". Each bound function follows the same pattern: check the exact Lua
 * argument count, take the component from stack slot 1, convert the remaining slots to C# types in
 * order, forward the call, and return how many results it pushed. Lua callbacks are passed through
 * as LuaFunction objects, and the component decides when to invoke them. Register must run on a
 * Lua state before any of these functions can be reached from scripts.
 */
using System;
using LuaInterface;

public class RealTimeVoiceManagerWrap
{
	public RealTimeVoiceManagerWrap()
	{
	}

	/// <summary>
	/// Cached once so GetClassType can push the same Type object on every call.
	/// </summary>
	private static Type classType = typeof(RealTimeVoiceManager);

	public static void Register(IntPtr L)
	{
		// Each string is the key Lua code uses to reach the paired C# function. "__eq" becomes the
		// equality metamethod, so it runs for the == operator and is not called by name.
		LuaMethod[] funcs = new LuaMethod[]
		{
			new LuaMethod("Init", Init), 
			new LuaMethod("Login", Login), 
			new LuaMethod("LoginBindingWithTT", LoginBindingWithTT), 
			new LuaMethod("ChatMicWithTimeLimit", ChatMicWithTimeLimit), 
			new LuaMethod("Logout", Logout), 
			new LuaMethod("ChatMic", ChatMic), 
			new LuaMethod("SetPausePlayRealAudio", SetPausePlayRealAudio), 
			new LuaMethod("IsPausePlayRealAudio", IsPausePlayRealAudio), 
			new LuaMethod("MicModeSettingReq", MicModeSettingReq), 
			new LuaMethod("OnVoiceMessage", OnVoiceMessage), 
			new LuaMethod("SetAudioPlayStreamType", SetAudioPlayStreamType), 
			new LuaMethod("AudioToolsStartRecord", AudioToolsStartRecord), 
			new LuaMethod("AudioToolsStopRecord", AudioToolsStopRecord), 
			new LuaMethod("AudioToolsPlayAudio", AudioToolsPlayAudio), 
			new LuaMethod("SendVoiceMessage", SendVoiceMessage), 
			new LuaMethod("VoiceRecognizeReq", VoiceRecognizeReq), 
			new LuaMethod("New", _CreateRealTimeVoiceManager), 
			new LuaMethod("GetClassType", GetClassType), 
			new LuaMethod("__eq", Lua_Eq)
		};

		// Left empty, so no properties or fields of the component can be read or written from Lua.
		LuaField[] fields = new LuaField[]
		{
		};

		// Passing MonoBehaviour as the base type lets Lua lookups that miss this table fall back
		// to members registered for the MonoBehaviour binding.
		LuaScriptMgr.RegisterLib(L, "RealTimeVoiceManager", typeof(RealTimeVoiceManager), funcs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateRealTimeVoiceManager(IntPtr L)
	{
		// luaL_error raises a Lua error, so calling New from Lua fails with this message instead
		// of creating an object. A component has to be obtained some other way before its methods
		// can be called.
		LuaDLL.luaL_error(L, "RealTimeVoiceManager class does not have a constructor function");
		// Present only to match the LuaCSFunction signature.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		// Returns 1 because exactly one value, the Type, is left on the Lua stack as the result.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		// The count includes the receiver. A call such as mgr:Init(id, cb) gives 3: the manager,
		// the number and the callback. Any other count raises an error before anything is read.
		LuaScriptMgr.CheckArgsCount(L, 3);
		// Slot 1 must hold the component itself, which is why scripts call these with colon
		// syntax.
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		// Lua numbers arrive as double, and the cast drops the fraction. For example, 3.7 becomes
		// 3.
		uint arg0 = (uint)LuaScriptMgr.GetNumber(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.Init(arg0, arg1);
		// Returning 0 tells Lua that the call produces no results.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Login(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.Login(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoginBindingWithTT(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 4);
		obj.LoginBindingWithTT(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ChatMicWithTimeLimit(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		// The same truncation applies here: 10.9 becomes 10.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 4);
		obj.ChatMicWithTimeLimit(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Logout(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		obj.Logout(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ChatMic(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		// The flag is taken from Lua's truthiness, where nil and false read as false.
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 4);
		obj.ChatMic(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetPausePlayRealAudio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.SetPausePlayRealAudio(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IsPausePlayRealAudio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		// This is the only wrapper besides GetClassType and __eq that returns a value to Lua. It
		// pushes a single boolean and reports 1 result.
		bool o = obj.IsPausePlayRealAudio();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int MicModeSettingReq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.MicModeSettingReq(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnVoiceMessage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		obj.OnVoiceMessage(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetAudioPlayStreamType(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		obj.SetAudioPlayStreamType(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AudioToolsStartRecord(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		// The two numeric arguments are read in stack order, slots 2 and 3, and each is truncated
		// to int before being forwarded.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 4);
		obj.AudioToolsStartRecord(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AudioToolsStopRecord(IntPtr L)
	{
		// With a count of 1, only the receiver may be passed. Any extra argument is rejected.
		LuaScriptMgr.CheckArgsCount(L, 1);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		obj.AudioToolsStopRecord();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AudioToolsPlayAudio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.AudioToolsPlayAudio(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendVoiceMessage(IntPtr L)
	{
		// Five slots means the receiver plus four forwarded arguments, with the callback always
		// last.
		LuaScriptMgr.CheckArgsCount(L, 5);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		string arg2 = LuaScriptMgr.GetLuaString(L, 4);
		LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 5);
		obj.SendVoiceMessage(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int VoiceRecognizeReq(IntPtr L)
	{
		// This is the widest signature: the receiver plus six arguments. The numbers, strings and
		// final callback must appear in exactly this order, because each slot is read with a fixed
		// converter.
		LuaScriptMgr.CheckArgsCount(L, 7);
		RealTimeVoiceManager obj = (RealTimeVoiceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "RealTimeVoiceManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		string arg2 = LuaScriptMgr.GetLuaString(L, 4);
		int arg3 = (int)LuaScriptMgr.GetNumber(L, 5);
		string arg4 = LuaScriptMgr.GetLuaString(L, 6);
		LuaFunction arg5 = LuaScriptMgr.GetLuaFunction(L, 7);
		obj.VoiceRecognizeReq(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Values that are not Unity objects become null through the as cast. Two such values
		// therefore compare equal, even when the Lua values differ.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This uses UnityEngine.Object's overloaded ==, so it follows Unity's equality rules
		// rather than plain C# reference comparison.
		bool o = obj1 == obj2;
		// Pushes the boolean that Lua's == will produce for the comparison.
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
