/*
 * Exposes the static members of ThirdPartyManager to Lua scripts. Register pairs Lua-visible names
 * with static handlers and two string fields, then passes them to LuaScriptMgr.RegisterLib under
 * the name ThirdPartyManager. Each handler checks the argument count, reads arguments from the Lua
 * stack by position starting at 1, calls the matching static ThirdPartyManager method, and returns
 * how many values it pushed back (0 or 1). Where the manager expects a typed callback delegate, a
 * Lua function argument is wrapped in a C# lambda that forwards the delegate's parameters to it,
 * and any other value is read as a .NET object of the delegate type. Those lambdas keep the
 * LuaFunction and the state pointer alive for as long as the manager holds the delegate.
 */
using System;
using LuaInterface;

public class ThirdPartyManagerWrap
{
	/// <summary>
	/// The instance constructor does nothing; every handler is static and is reached only through
	/// the tables built in Register.
	/// </summary>
	public ThirdPartyManagerWrap()
	{
	}

	/// <summary>
	/// Computed once when the wrapper type initializes, so each GetClassType call pushes the same
	/// Type object.
	/// </summary>
	static Type classType = typeof(ThirdPartyManager);

	/// <summary>
	/// Must run against a live Lua state before scripts touch ThirdPartyManager, since the library
	/// table exists only after RegisterLib.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// The strings are what Lua code calls; a handler can be renamed freely, but changing a
		// string here breaks every script using the old name.
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("GetThirdParty", new LuaCSFunction(GetThirdParty)),
			new LuaMethod("OnGameBegin", new LuaCSFunction(OnGameBegin)),
			new LuaMethod("OnGameEnd", new LuaCSFunction(OnGameEnd)),
			new LuaMethod("Login", new LuaCSFunction(Login)),
			new LuaMethod("LoginWithPlatform", new LuaCSFunction(LoginWithPlatform)),
			new LuaMethod("Logout", new LuaCSFunction(Logout)),
			new LuaMethod("Quit", new LuaCSFunction(Quit)),
			new LuaMethod("Pay", new LuaCSFunction(Pay)),
			new LuaMethod("SetGameRoleData", new LuaCSFunction(SetGameRoleData)),
			new LuaMethod("OnRoleCreate", new LuaCSFunction(OnRoleCreate)),
			new LuaMethod("OnRoleLogin", new LuaCSFunction(OnRoleLogin)),
			new LuaMethod("OnRoleUpgrade", new LuaCSFunction(OnRoleUpgrade)),
			new LuaMethod("OnLogin", new LuaCSFunction(OnLogin)),
			new LuaMethod("OnEnterGameZone", new LuaCSFunction(OnEnterGameZone)),
			new LuaMethod("OnNormalClick", new LuaCSFunction(OnNormalClick)),
			new LuaMethod("OnGetMission", new LuaCSFunction(OnGetMission)),
			new LuaMethod("OnMissionFinish", new LuaCSFunction(OnMissionFinish)),
			new LuaMethod("OnClickStage", new LuaCSFunction(OnClickStage)),
			new LuaMethod("OnStageFinsh", new LuaCSFunction(OnStageFinsh)),
			new LuaMethod("OnSkillUpdateClick", new LuaCSFunction(OnSkillUpdateClick)),
			new LuaMethod("OnGiftClick", new LuaCSFunction(OnGiftClick)),
			new LuaMethod("OnRewardClick", new LuaCSFunction(OnRewardClick)),
			new LuaMethod("OnLogout", new LuaCSFunction(OnLogout)),
			new LuaMethod("OnClickGuide", new LuaCSFunction(OnClickGuide)),
			new LuaMethod("OnGuideFinish", new LuaCSFunction(OnGuideFinish)),
			new LuaMethod("OnGamePageStart", new LuaCSFunction(OnGamePageStart)),
			new LuaMethod("OnGamePageStop", new LuaCSFunction(OnGamePageStop)),
			new LuaMethod("CheckActivityList", new LuaCSFunction(CheckActivityList)),
			new LuaMethod("ShareActivity", new LuaCSFunction(ShareActivity)),
			new LuaMethod("CheckH5ActivityList", new LuaCSFunction(CheckH5ActivityList)),
			new LuaMethod("JoinH5Activity", new LuaCSFunction(JoinH5Activity)),
			new LuaMethod("SharePictureByWechat", new LuaCSFunction(SharePictureByWechat)),
			new LuaMethod("QueryIdentityStatus", new LuaCSFunction(QueryIdentityStatus)),
			new LuaMethod("IsNeedShowIDAuthentication", new LuaCSFunction(IsNeedShowIDAuthentication)),
			new LuaMethod("ShowIDAuthentication", new LuaCSFunction(ShowIDAuthentication)),
			new LuaMethod("GetProductInfo", new LuaCSFunction(GetProductInfo)),
			new LuaMethod("RateUs", new LuaCSFunction(RateUs)),
			new LuaMethod("Translate", new LuaCSFunction(Translate)),
			new LuaMethod("CheckAgentChargeSupport", new LuaCSFunction(CheckAgentChargeSupport)),
			new LuaMethod("SharePicture", new LuaCSFunction(SharePicture)),
			new LuaMethod("SdkDataTracking", new LuaCSFunction(SdkDataTracking)),
			new LuaMethod("New", _CreateThirdPartyManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Each field pairs a getter and a setter, so Lua can both read and assign these two static
		// strings on ThirdPartyManager.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("LOGIN_PLATFROM_QQ", get_LOGIN_PLATFROM_QQ, set_LOGIN_PLATFROM_QQ),
			new LuaField("LOGIN_PLATFROM_WECHAT", get_LOGIN_PLATFROM_WECHAT, set_LOGIN_PLATFROM_WECHAT),
		};

		// System.Object is passed as the base type, so no other registered library is named as a
		// parent of this one.
		LuaScriptMgr.RegisterLib(L, "ThirdPartyManager", typeof(ThirdPartyManager), methods, fields, typeof(System.Object));
	}

	/// <summary>
	/// Required for static methods invoked from native code on ahead-of-time compiled platforms,
	/// where the runtime cannot create a reverse-call stub otherwise; every handler below carries
	/// it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateThirdPartyManager(IntPtr L)
	{
		// lua_gettop gives the number of arguments passed from Lua, which is the current stack
		// height.
		int count = LuaDLL.lua_gettop(L);

		// Only the no-argument form is accepted; for example ThirdPartyManager.New(1) gives a
		// count of 1 and falls through to the error below.
		if (count == 0)
		{
			ThirdPartyManager obj = new ThirdPartyManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		// The error message names the Lua-side method, not this handler, so script authors see the
		// name they called.
		LuaDLL.luaL_error(L, "invalid arguments to method: ThirdPartyManager.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Returning 1 tells Lua that one value, the cached Type, was pushed as the call's result.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LOGIN_PLATFROM_QQ(IntPtr L)
	{
		// Pushes the current static value, so a read from Lua reflects any earlier write made
		// through the setter below.
		LuaScriptMgr.Push(L, ThirdPartyManager.LOGIN_PLATFROM_QQ);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LOGIN_PLATFROM_WECHAT(IntPtr L)
	{
		LuaScriptMgr.Push(L, ThirdPartyManager.LOGIN_PLATFROM_WECHAT);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LOGIN_PLATFROM_QQ(IntPtr L)
	{
		// The new value is taken from stack slot 3; slots 1 and 2 are not read here. The value is
		// read as a string, so assigning a different Lua type goes through GetString's conversion.
		ThirdPartyManager.LOGIN_PLATFROM_QQ = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LOGIN_PLATFROM_WECHAT(IntPtr L)
	{
		ThirdPartyManager.LOGIN_PLATFROM_WECHAT = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetThirdParty(IntPtr L)
	{
		// Takes no arguments and returns the ThirdPartyBase object from the manager, pushed as a
		// .NET object, so Lua receives a userdata rather than a table.
		LuaScriptMgr.CheckArgsCount(L, 0);
		ThirdPartyBase o = ThirdPartyManager.GetThirdParty();
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGameBegin(IntPtr L)
	{
		// This handler sets the shape the callback-taking handlers share: read the argument type,
		// then either unwrap an existing delegate or build one around a Lua function.
		LuaScriptMgr.CheckArgsCount(L, 1);
		ThirdPartyInitCallback arg0 = null;
		LuaTypes funcType1 = LuaDLL.lua_type(L, 1);

		if (funcType1 != LuaTypes.LUA_TFUNCTION)
		{
			 // Any non-function value, such as a delegate that was handed to Lua from C#, is read
			 // as a .NET object and cast to the callback type.
			 arg0 = (ThirdPartyInitCallback)LuaScriptMgr.GetNetObject(L, 1, typeof(ThirdPartyInitCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
			// The lambda captures both func and L, so when the manager later invokes the callback,
			// the Lua function runs on the state that made this call.
			arg0 = (bool param0, System.String param1) =>
			{
				// The arguments are pushed between BeginPCall and PCall, and the count given to
				// PCall (2) must equal the number of pushes; EndPCall then restores the stack to
				// top1.
				int top1 = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(top1, 2);
				func.EndPCall(top1);
			};
		}

		ThirdPartyManager.OnGameBegin(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGameEnd(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Takes no arguments and pushes no result; the manager call is all it does.
		ThirdPartyManager.OnGameEnd();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Login(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		ThirdPartyLoginCallback arg0 = null;
		LuaTypes funcType1 = LuaDLL.lua_type(L, 1);

		if (funcType1 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (ThirdPartyLoginCallback)LuaScriptMgr.GetNetObject(L, 1, typeof(ThirdPartyLoginCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
			// The four delegate parameters reach the Lua function in the same order: a bool, two
			// strings, then the int.
			arg0 = (bool param0, System.String param1, System.String param2, System.Int32 param3) =>
			{
				int top1 = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				LuaScriptMgr.Push(L, param2);
				LuaScriptMgr.Push(L, param3);
				func.PCall(top1, 4);
				func.EndPCall(top1);
			};
		}

		ThirdPartyManager.Login(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoginWithPlatform(IntPtr L)
	{
		// The platform string comes first and the callback second, so the type test and the
		// function read both use slot 2, not 1.
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		ThirdPartyLoginCallback arg1 = null;
		LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

		if (funcType2 != LuaTypes.LUA_TFUNCTION)
		{
			 arg1 = (ThirdPartyLoginCallback)LuaScriptMgr.GetNetObject(L, 2, typeof(ThirdPartyLoginCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			arg1 = (bool param0, System.String param1, System.String param2, System.Int32 param3) =>
			{
				int top2 = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				LuaScriptMgr.Push(L, param2);
				LuaScriptMgr.Push(L, param3);
				func.PCall(top2, 4);
				func.EndPCall(top2);
			};
		}

		ThirdPartyManager.LoginWithPlatform(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Logout(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		ThirdPartyLogoutCallback arg0 = null;
		LuaTypes funcType1 = LuaDLL.lua_type(L, 1);

		if (funcType1 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (ThirdPartyLogoutCallback)LuaScriptMgr.GetNetObject(L, 1, typeof(ThirdPartyLogoutCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
			// The logout callback carries one bool, so exactly one value is pushed and PCall is
			// told 1.
			arg0 = (bool param0) =>
			{
				int top1 = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top1, 1);
				func.EndPCall(top1);
			};
		}

		ThirdPartyManager.Logout(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Quit(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		ThirdPartyQuitCallback arg0 = null;
		LuaTypes funcType1 = LuaDLL.lua_type(L, 1);

		if (funcType1 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (ThirdPartyQuitCallback)LuaScriptMgr.GetNetObject(L, 1, typeof(ThirdPartyQuitCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
			// Quit's callback carries two bools, forwarded in order.
			arg0 = (bool param0, bool param1) =>
			{
				int top1 = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				func.PCall(top1, 2);
				func.EndPCall(top1);
			};
		}

		ThirdPartyManager.Quit(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Pay(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The pay parameters are read as a .NET PayParams object, not built from a Lua table, so
		// Lua must pass an object that came from C#.
		PayParams arg0 = (PayParams)LuaScriptMgr.GetNetObject(L, 1, typeof(PayParams));
		ThirdPartyPayCallback arg1 = null;
		LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

		if (funcType2 != LuaTypes.LUA_TFUNCTION)
		{
			 arg1 = (ThirdPartyPayCallback)LuaScriptMgr.GetNetObject(L, 2, typeof(ThirdPartyPayCallback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			arg1 = (bool param0, System.Nullable<OrderData> param1) =>
			{
				int top2 = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				// The order data is nullable, so it goes through PushValue rather than the plain
				// Push used for the bool.
				LuaScriptMgr.PushValue(L, param1);
				func.PCall(top2, 2);
				func.EndPCall(top2);
			};
		}

		ThirdPartyManager.Pay(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetGameRoleData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua table is passed as it is; which keys it must hold is up to the manager.
		// OnRoleCreate, OnRoleLogin and OnRoleUpgrade below take the same single table.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		ThirdPartyManager.SetGameRoleData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnRoleCreate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		ThirdPartyManager.OnRoleCreate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnRoleLogin(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		ThirdPartyManager.OnRoleLogin(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnRoleUpgrade(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		ThirdPartyManager.OnRoleUpgrade(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnLogin(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// One string argument, forwarded unchanged.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		ThirdPartyManager.OnLogin(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnEnterGameZone(IntPtr L)
	{
		// Three strings in slots 1 to 3, passed in the same order.
		LuaScriptMgr.CheckArgsCount(L, 3);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		ThirdPartyManager.OnEnterGameZone(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnNormalClick(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 5);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		// The fourth argument is a .NET GameEvent object between strings, so argument positions
		// from Lua must match exactly; a string in slot 4 does not read as a GameEvent.
		GameEvent arg3 = (GameEvent)LuaScriptMgr.GetNetObject(L, 4, typeof(GameEvent));
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		ThirdPartyManager.OnNormalClick(arg0, arg1, arg2, arg3, arg4);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGetMission(IntPtr L)
	{
		// Six strings read in order. OnMissionFinish, OnClickStage, OnStageFinsh, OnGiftClick,
		// OnRewardClick and OnLogout use the same six-string layout.
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnGetMission(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnMissionFinish(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnMissionFinish(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnClickStage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnClickStage(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnStageFinsh(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnStageFinsh(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnSkillUpdateClick(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		// Lua numbers arrive as doubles and the cast truncates toward zero, so 3.9 becomes 3 and
		// -2.7 becomes -2; the remaining four slots are strings.
		System.Int32 arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		System.Int32 arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnSkillUpdateClick(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGiftClick(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnGiftClick(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnRewardClick(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnRewardClick(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnLogout(IntPtr L)
	{
		// Unlike Logout above, this takes six strings and no callback, and it is a separate method
		// on the manager.
		LuaScriptMgr.CheckArgsCount(L, 6);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		ThirdPartyManager.OnLogout(arg0, arg1, arg2, arg3, arg4, arg5);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnClickGuide(IntPtr L)
	{
		// Five strings, one fewer than the mission and stage handlers.
		LuaScriptMgr.CheckArgsCount(L, 5);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		string arg4 = LuaScriptMgr.GetLuaString(L, 5);
		ThirdPartyManager.OnClickGuide(arg0, arg1, arg2, arg3, arg4);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGuideFinish(IntPtr L)
	{
		// Four strings in slots 1 to 4.
		LuaScriptMgr.CheckArgsCount(L, 4);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		ThirdPartyManager.OnGuideFinish(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGamePageStart(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// The third argument is a .NET GamePage object; OnGamePageStop reads the same layout.
		GamePage arg2 = (GamePage)LuaScriptMgr.GetNetObject(L, 3, typeof(GamePage));
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		ThirdPartyManager.OnGamePageStart(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnGamePageStop(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		GamePage arg2 = (GamePage)LuaScriptMgr.GetNetObject(L, 3, typeof(GamePage));
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		ThirdPartyManager.OnGamePageStop(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckActivityList(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// From here on, callbacks are passed as raw LuaFunction objects rather than wrapped
		// delegates, so the manager decides when and with what arguments to call them.
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		ThirdPartyManager.CheckActivityList(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShareActivity(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		ThirdPartyManager.ShareActivity(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckH5ActivityList(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		// Both arguments are Lua functions, kept in the order given.
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		ThirdPartyManager.CheckH5ActivityList(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int JoinH5Activity(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		// Three strings, then the callback in slot 4.
		LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 4);
		ThirdPartyManager.JoinH5Activity(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SharePictureByWechat(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 is turned into a byte array from the Lua value; SharePicture below reads its
		// image the same way.
		byte[] arg0 = LuaScriptMgr.GetArrayNumber<byte>(L, 1);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		ThirdPartyManager.SharePictureByWechat(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int QueryIdentityStatus(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// The manager's int result is pushed back, so the handler returns 1.
		System.Int32 o = ThirdPartyManager.QueryIdentityStatus();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsNeedShowIDAuthentication(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Pushes the manager's bool, so Lua receives true or false.
		System.Boolean o = ThirdPartyManager.IsNeedShowIDAuthentication();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowIDAuthentication(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// Two strings, then the callback in slot 3.
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 3);
		ThirdPartyManager.ShowIDAuthentication(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetProductInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// A Lua table and a callback; the table is forwarded untouched.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		ThirdPartyManager.GetProductInfo(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RateUs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		// Only a callback is taken; any result reaches Lua through it, not through the return
		// value.
		ThirdPartyManager.RateUs(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Translate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The number in slot 2 is truncated to an int the same way as in OnSkillUpdateClick, so
		// 1.5 is passed as 1.
		System.Int32 arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 3);
		ThirdPartyManager.Translate(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckAgentChargeSupport(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Callback only; the answer arrives through the Lua function.
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		ThirdPartyManager.CheckAgentChargeSupport(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SharePicture(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same argument layout as SharePictureByWechat, but it calls a different manager method.
		byte[] arg0 = LuaScriptMgr.GetArrayNumber<byte>(L, 1);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		ThirdPartyManager.SharePicture(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SdkDataTracking(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Two strings forwarded in order; nothing is returned to Lua.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		ThirdPartyManager.SdkDataTracking(arg0, arg1);
		return 0;
	}
}
