/*
 * Exposes the static methods of KTPlayHelper to Lua scripts as a library table named KTPlayHelper.
 * Register builds a table of name and handler pairs and hands it to LuaScriptMgr, which must
 * happen on a Lua state before scripts can call any of these functions. Each handler checks how
 * many arguments Lua passed, reads them from the Lua stack by 1-based index, converts them to C#
 * types, and forwards them to the KTPlayHelper method of the same name. Its return value is the
 * number of results it pushed back onto the stack. Most Set...Delegate handlers have an
 * Invoke...CB partner, so Lua can both register a Lua function and trigger the matching callback
 * path itself.
 */
using System;
using LuaInterface;

public class KTPlayHelperWrap
{
	public static void Register(IntPtr L)
	{
		// The string in each entry is the name Lua sees, and it need not match the C# handler
		// name. For example, Lua's KTPlayHelper.New runs _CreateKTPlayHelper.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("LoginWithGameUser", LoginWithGameUser),
			new LuaMethod("UpdateProfile", UpdateProfile),
			new LuaMethod("IsNicknameChanged", IsNicknameChanged),
			new LuaMethod("Logout", Logout),
			new LuaMethod("IsEnabled", IsEnabled),
			new LuaMethod("Show", Show),
			new LuaMethod("SetViewDidAppearDelegate", SetViewDidAppearDelegate),
			new LuaMethod("InvokeViewDidAppearCB", InvokeViewDidAppearCB),
			new LuaMethod("SetViewDidDisappearDelegate", SetViewDidDisappearDelegate),
			new LuaMethod("InvokeViewDidDisappearCB", InvokeViewDidDisappearCB),
			new LuaMethod("SetActivityStatusChangedDelegate", SetActivityStatusChangedDelegate),
			new LuaMethod("InvokeActivityStatusChangedCB", InvokeActivityStatusChangedCB),
			new LuaMethod("SetAvailabilityChangedDelegate", SetAvailabilityChangedDelegate),
			new LuaMethod("InvokeAvailabilityChangedCB", InvokeAvailabilityChangedCB),
			new LuaMethod("SetDeepLinkDelegate", SetDeepLinkDelegate),
			new LuaMethod("InvokeDeepLinkCB", InvokeDeepLinkCB),
			new LuaMethod("SetSoundStartDelegate", SetSoundStartDelegate),
			new LuaMethod("InvokeSoundStartCB", InvokeSoundStartCB),
			new LuaMethod("SetSoundStopDelegate", SetSoundStopDelegate),
			new LuaMethod("InvokeSoundStopCB", InvokeSoundStopCB),
			new LuaMethod("SetLanguage", SetLanguage),
			new LuaMethod("SetDidDispatchRewardsDelegate", SetDidDispatchRewardsDelegate),
			new LuaMethod("InvokeDidDispatchRewardsCB", InvokeDidDispatchRewardsCB),
			new LuaMethod("ReportScore", ReportScore),
			new LuaMethod("OpenDeepLink", OpenDeepLink),
			new LuaMethod("SetNotificationEnabled", SetNotificationEnabled),
			new LuaMethod("SetUserProfileLocks", SetUserProfileLocks),
			new LuaMethod("New", _CreateKTPlayHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Adding or renaming a function needs an entry in regs above, or Lua cannot reach its
		// handler.
		LuaScriptMgr.RegisterLib(L, "KTPlayHelper", regs);
	}

	/// <summary>
	/// Mono AOT platforms need this attribute so that a static method can be passed to native Lua
	/// as a LuaCSFunction callback. Every handler here carries it for that reason.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateKTPlayHelper(IntPtr L)
	{
		// KTPlayHelper is used only through static calls, so KTPlayHelper.New() from Lua raises a
		// Lua error and creates no instance.
		LuaDLL.luaL_error(L, "KTPlayHelper class does not have a constructor function");
		return 0;
	}

	/// <summary>
	/// Cached once, so GetClassType can push the same Type object on every call.
	/// </summary>
	static Type classType = typeof(KTPlayHelper);

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Pushes one value, the Type, so the handler returns 1.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		// Init takes no arguments, so any argument passed from Lua fails this count check before
		// KTPlayHelper.Init runs.
		LuaScriptMgr.CheckArgsCount(L, 0);
		KTPlayHelper.Init();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoginWithGameUser(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The Lua function is passed to KTPlayHelper as a LuaFunction handle, and the script gets
		// no result back here. Argument order is string at index 1, function at index 2.
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		KTPlayHelper.LoginWithGameUser(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdateProfile(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// GetNumber yields a double, and the int cast drops the fraction toward zero: 7.8 becomes
		// 7 and -2.5 becomes -2.
		int arg2 = (int)LuaScriptMgr.GetNumber(L, 3);
		LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 4);
		KTPlayHelper.UpdateProfile(arg0,arg1,arg2,arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsNicknameChanged(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// The C# bool reaches Lua as a Lua boolean, and the handler returns 1 because one value
		// was pushed.
		bool o = KTPlayHelper.IsNicknameChanged();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Logout(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		KTPlayHelper.Logout();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsEnabled(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		bool o = KTPlayHelper.IsEnabled();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Show(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		KTPlayHelper.Show();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetViewDidAppearDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Only one argument is accepted, and it is read as a function. The other Set...Delegate
		// handlers below follow the same shape.
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetViewDidAppearDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeViewDidAppearCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Lets a Lua script fire the view-appeared callback path itself, with no arguments,
		// through KTPlayHelper.
		KTPlayHelper.InvokeViewDidAppearCB();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetViewDidDisappearDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetViewDidDisappearDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeViewDidDisappearCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		KTPlayHelper.InvokeViewDidDisappearCB();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetActivityStatusChangedDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetActivityStatusChangedDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeActivityStatusChangedCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The status flag is read from index 1 as a boolean and forwarded unchanged.
		bool arg0 = LuaScriptMgr.GetBoolean(L, 1);
		KTPlayHelper.InvokeActivityStatusChangedCB(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetAvailabilityChangedDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetAvailabilityChangedDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeAvailabilityChangedCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool arg0 = LuaScriptMgr.GetBoolean(L, 1);
		KTPlayHelper.InvokeAvailabilityChangedCB(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetDeepLinkDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetDeepLinkDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeDeepLinkCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// A single string, read from index 1, is forwarded as the deep-link argument.
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		KTPlayHelper.InvokeDeepLinkCB(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSoundStartDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetSoundStartDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeSoundStartCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		KTPlayHelper.InvokeSoundStartCB();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSoundStopDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetSoundStopDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeSoundStopCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		KTPlayHelper.InvokeSoundStopCB();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetLanguage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Both strings are passed in stack order: index 1 becomes the first parameter and index 2
		// the second.
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 2);
		KTPlayHelper.SetLanguage(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetDidDispatchRewardsDelegate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		KTPlayHelper.SetDidDispatchRewardsDelegate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeDidDispatchRewardsCB(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// GetNetObject fetches a C# object that was earlier pushed to Lua as userdata and checks
		// it against KTPlayReward. The cast then gives the typed reward to forward.
		KTPlayReward arg0 = (KTPlayReward)LuaScriptMgr.GetNetObject(L, 1, typeof(KTPlayReward));
		KTPlayHelper.InvokeDidDispatchRewardsCB(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReportScore(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		// The score arrives as a Lua number, which is a double, and is cast to long. Fractions are
		// dropped, so 1500.9 becomes 1500, and integers beyond 2^53 may already have lost
		// precision in Lua.
		long arg0 = (long)LuaScriptMgr.GetNumber(L, 1);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 2);
		System.String arg2 = LuaScriptMgr.GetLuaString(L, 3);
		KTPlayHelper.ReportScore(arg0,arg1,arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenDeepLink(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The link string is forwarded as is, with no check on its content here.
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		KTPlayHelper.OpenDeepLink(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetNotificationEnabled(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// One boolean at index 1 toggles notifications through KTPlayHelper.
		bool arg0 = LuaScriptMgr.GetBoolean(L, 1);
		KTPlayHelper.SetNotificationEnabled(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetUserProfileLocks(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The lock value is truncated to int the same way as in UpdateProfile, so 3.7 becomes 3
		// before it is forwarded.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		KTPlayHelper.SetUserProfileLocks(arg0);
		return 0;
	}
}
