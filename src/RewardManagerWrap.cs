/*
 * Exposes the static RewardManager API to Lua scripts. Register builds a list of method bindings
 * and field accessors and passes them to LuaScriptMgr.RegisterLib under the name RewardManager.
 * Each binding is a Lua callback that checks the argument count, converts stack slots into C#
 * types and forwards to the matching static RewardManager member. It then pushes any result and
 * returns how many values it pushed. Four accessors let Lua read and replace function hooks held
 * in static RewardManager fields, and monsterKillBonusData can only be read. Register must run on
 * a Lua state before scripts can call any of these names.
 */
using System;
using LuaInterface;

public class RewardManagerWrap
{
	public RewardManagerWrap()
    {
	}

	/// <summary>
	/// The same Type passed to RegisterLib, cached so that GetClassType can return it to Lua.
	/// </summary>
	private static Type classType = typeof(RewardManager);

	public static void Register(System.IntPtr L)
    {
		// The Lua-visible names map to RewardManager members of the same name. The exceptions are
		// New, which maps to the constructor wrapper, and GetClassType, which the wrapper supplies
		// itself.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("InitRewardItemData", InitRewardItemData),
			new LuaMethod("InitTreasureBoxData", InitTreasureBoxData),
			new LuaMethod("InitMonsterKillBonus", InitMonsterKillBonus),
			new LuaMethod("GetRewardData", GetRewardData),
			new LuaMethod("GetTreasureBoxData", GetTreasureBoxData),
			new LuaMethod("HasKeyForTreasureBox", HasKeyForTreasureBox),
			new LuaMethod("RequestMonsterReward", RequestMonsterReward),
			new LuaMethod("RequestPotReward", RequestPotReward),
			new LuaMethod("RequestPotRewardAt", RequestPotRewardAt),
			new LuaMethod("RequestTreasureBoxReward", RequestTreasureBoxReward),
			new LuaMethod("RequestRewardCallback", RequestRewardCallback),
			new LuaMethod("PickReward", PickReward),
			new LuaMethod("PreloadRewardPrefabs", PreloadRewardPrefabs),
			new LuaMethod("New", _CreateRewardManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Each entry pairs a getter with a setter. monsterKillBonusData gets null as its setter,
		// so Lua can read that field but has no binding to assign it.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("LuaRequestReward", get_LuaRequestReward, set_LuaRequestReward),
			new LuaField("LuaRequestPickingReward", get_LuaRequestPickingReward, set_LuaRequestPickingReward),
			new LuaField("LuaRequestPotReward", get_LuaRequestPotReward, set_LuaRequestPotReward),
			new LuaField("LuaRequestTreasureBoxReward", get_LuaRequestTreasureBoxReward, set_LuaRequestTreasureBoxReward),
			new LuaField("monsterKillBonusData", get_monsterKillBonusData, null),
		};

		// typeof(object) is given as the base type, so the Lua library inherits no members from
		// another wrapped class.
		LuaScriptMgr.RegisterLib(L, "RewardManager", typeof(RewardManager), regs, fields, typeof(object));
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateRewardManager(System.IntPtr L)
    {
		// The number of values on the Lua stack, which is the number of arguments passed to New.
		int count = LuaDLL.lua_gettop(L);

		// Only the zero-argument form is accepted. A call such as RewardManager.New(5) falls
		// through to the error below.
		if (count == 0)
        {
			RewardManager obj = new RewardManager();
			LuaScriptMgr.PushObject(L, obj);
			// One value, the new instance, was pushed, so one result is reported to Lua.
			return 1;
		}
		
		LuaDLL.luaL_error(L, "invalid arguments to method: RewardManager.New");
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetClassType(System.IntPtr L)
    {
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_LuaRequestReward(System.IntPtr L)
    {
		// Each hook getter pushes the field's current value and reports one result. The three
		// getters below have the same shape.
		LuaScriptMgr.Push(L, RewardManager.LuaRequestReward);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_LuaRequestPickingReward(System.IntPtr L)
    {
		LuaScriptMgr.Push(L, RewardManager.LuaRequestPickingReward);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_LuaRequestPotReward(System.IntPtr L)
    {
		LuaScriptMgr.Push(L, RewardManager.LuaRequestPotReward);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_LuaRequestTreasureBoxReward(System.IntPtr L)
    {
		LuaScriptMgr.Push(L, RewardManager.LuaRequestTreasureBoxReward);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_monsterKillBonusData(System.IntPtr L)
    {
		// This getter uses PushObject rather than the Push used by the hook getters, because it
		// exposes a data object rather than a function.
		LuaScriptMgr.PushObject(L, RewardManager.monsterKillBonusData);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_LuaRequestReward(System.IntPtr L)
    {
		// The assigned function is read from stack slot 3, not slot 1. The field is static, so the
		// new hook replaces the old one for every caller. The three setters below follow the same
		// convention.
		RewardManager.LuaRequestReward = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_LuaRequestPickingReward(System.IntPtr L)
    {
		RewardManager.LuaRequestPickingReward = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_LuaRequestPotReward(System.IntPtr L)
    {
		RewardManager.LuaRequestPotReward = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_LuaRequestTreasureBoxReward(System.IntPtr L)
    {
		RewardManager.LuaRequestTreasureBoxReward = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitRewardItemData(System.IntPtr L)
    {
		// Exactly one argument is required before slot 1 is read as a table. The two Init bindings
		// below use the same check.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		RewardManager.InitRewardItemData(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitTreasureBoxData(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		RewardManager.InitTreasureBoxData(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitMonsterKillBonus(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		RewardManager.InitMonsterKillBonus(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetRewardData(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is cast to Int32, which truncates toward zero. For example, an id of 3.7
		// becomes 3 and -2.5 becomes -2.
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 1);
		RewardData o = RewardManager.GetRewardData(arg0);
		// The returned RewardData goes back as an object. Lua can later hand it to PickReward,
		// which reads it with GetNetObject.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetTreasureBoxData(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 1);
		TreasureBoxData o = RewardManager.GetTreasureBoxData(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int HasKeyForTreasureBox(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 1);
		// The Boolean result is pushed as a plain Lua value rather than as an object.
		Boolean o = RewardManager.HasKeyForTreasureBox(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int RequestMonsterReward(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The monster is read with GetNetObject as a plain .NET object, whereas pots and treasure
		// boxes are read with GetUnityObject.
		IMonster arg0 = (IMonster)LuaScriptMgr.GetNetObject(L, 1, typeof(IMonster));
        RewardManager.RequestMonsterReward(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int RequestPotReward(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The pot is read with GetUnityObject and cast to Pot.
		Pot arg0 = (Pot)LuaScriptMgr.GetUnityObject(L, 1, typeof(Pot));
		RewardManager.RequestPotReward(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int RequestPotRewardAt(System.IntPtr L)
    {
		// Exactly three arguments are expected: two numbers truncated to Int32 and a Vector3 in
		// slot 3.
		LuaScriptMgr.CheckArgsCount(L, 3);
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 1);
		Int32 arg1 = (Int32)LuaScriptMgr.GetNumber(L, 2);
		UnityEngine.Vector3 arg2 = LuaScriptMgr.GetVector3(L, 3);
		RewardManager.RequestPotRewardAt(arg0, arg1, arg2);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int RequestTreasureBoxReward(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		TreasureBox arg0 = (TreasureBox)LuaScriptMgr.GetUnityObject(L, 1, typeof(TreasureBox));
		RewardManager.RequestTreasureBoxReward(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int RequestRewardCallback(System.IntPtr L)
    {
		// Expects an integer in slot 1 and a table in slot 2, and passes both to RewardManager in
		// that order.
		LuaScriptMgr.CheckArgsCount(L, 2);
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 1);
		LuaTable arg1 = LuaScriptMgr.GetLuaTable(L, 2);
		RewardManager.RequestRewardCallback(arg0, arg1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PickReward(System.IntPtr L)
    {
		LuaScriptMgr.CheckArgsCount(L, 1);
		RewardData arg0 = (RewardData)LuaScriptMgr.GetNetObject(L, 1, typeof(RewardData));
		RewardManager.PickReward(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PreloadRewardPrefabs(System.IntPtr L)
    {
		// Takes no arguments. Any call that passes a value fails the count check before the
		// preload runs.
		LuaScriptMgr.CheckArgsCount(L, 0);
		RewardManager.PreloadRewardPrefabs();
		return 0;
	}
}
