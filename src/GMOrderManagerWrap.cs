/*
 * Exposes the static debug commands of GMOrderManager to Lua: Register builds a table of callbacks
 * and three read-only flags and passes them to LuaScriptMgr.RegisterLib under the name
 * GMOrderManager. Each callback checks the exact Lua argument count, reads its arguments from
 * stack slots starting at 1, forwards them to the matching static method and returns the number of
 * values it left on the Lua stack. Every command is static, so no self object is read and each
 * count equals the real argument count.
 */
using UnityEngine;
using System;
using LuaInterface;

public class GMOrderManagerWrap
{
	/// <summary>
	/// Cached Type that GetClassType pushes, so Lua gets the same Type object on each call.
	/// </summary>
	static Type classType = typeof(GMOrderManager);

    public static void Register(IntPtr L)
    {
		// Each string is the key Lua code indexes on the GMOrderManager table, so renaming an
		// entry here changes the Lua-side name without touching the C# method.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("InvokeGMOrder", InvokeGMOrder),
			new LuaMethod("InvokeDamage", InvokeDamage),
			new LuaMethod("ResetDamage", ResetDamage),
			new LuaMethod("KillAllMonster", KillAllMonster),
			new LuaMethod("KillPlayers", KillPlayers),
			new LuaMethod("KillSelf", KillSelf),
			new LuaMethod("RecoverAllHP", RecoverAllHP),
			new LuaMethod("ToggleSelfPlayerAI", ToggleSelfPlayerAI),
			new LuaMethod("ShowSelfPlayer", ShowSelfPlayer),
			new LuaMethod("ShowScene", ShowScene),
			new LuaMethod("EnableCameraRotation", EnableCameraRotation),
			new LuaMethod("SpawnMonster", SpawnMonster),
			new LuaMethod("EnableGameLogic", EnableGameLogic),
			new LuaMethod("EnableFX", EnableFX),
			new LuaMethod("EnableFog", EnableFog),
			new LuaMethod("EnableAnimation", EnableAnimation),
			new LuaMethod("EnableMeshRenderer", EnableMeshRenderer),
			new LuaMethod("EnableSkinnedMeshRenderer", EnableSkinnedMeshRenderer),
			new LuaMethod("EnableUICamera", EnableUICamera),
			new LuaMethod("New", _CreateGMOrderManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// The setter slot is null for all three flags, so Lua can read them through this table but
		// no assignment path is registered here.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("logEnabled", get_logEnabled, null),
			new LuaField("fxEnabled", get_fxEnabled, null),
			new LuaField("fogEnabled", get_fogEnabled, null),
		};

		// Methods and fields are registered together, with System.Object given as the base type.
		LuaScriptMgr.RegisterLib(L, "GMOrderManager", typeof(GMOrderManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateGMOrderManager(IntPtr L)
	{
		// lua_gettop gives the number of arguments Lua passed, and only a call with none creates
		// an instance.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			GMOrderManager obj = new GMOrderManager();
			// Returning 1 tells Lua that one value, the new object, is on the stack.
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			// Any argument at all, for example GMOrderManager.New(5), raises a Lua error instead
			// of being ignored.
			LuaDLL.luaL_error(L, "invalid arguments to method: GMOrderManager.New");
		}

		return 0;
	}

	// Get class type
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	// Get top static logEnabled
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_logEnabled(IntPtr L)
	{
		// The static flag is read on every call, so Lua sees its current value rather than one
		// captured when Register ran.
		LuaScriptMgr.Push(L, GMOrderManager.logEnabled);
		return 1;
	}
	// Get top static fxEnabled
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_fxEnabled(IntPtr L)
	{
		LuaScriptMgr.Push(L, GMOrderManager.fxEnabled);
		return 1;
	}
	// Get top static fogEnabled
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_fogEnabled(IntPtr L)
	{
		LuaScriptMgr.Push(L, GMOrderManager.fogEnabled);
		return 1;
	}

	// InvokeGMOrder
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int InvokeGMOrder(IntPtr L)
	{
		// Exactly one argument, a Lua function, is required, and its LuaFunction handle is passed
		// on to GMOrderManager unchanged.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
		GMOrderManager.InvokeGMOrder(func);
		return 0;
	}

	// InvokeDamage
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int InvokeDamage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
		GMOrderManager.InvokeDamage(func);
		return 0;
	}

	// ResetDamage
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ResetDamage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 1);
		GMOrderManager.ResetDamage(func);
		return 0;
	}

	// KillAllMonster
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int KillAllMonster(IntPtr L)
	{
		// No arguments are allowed, so a call such as KillAllMonster(1) fails the count check
		// before any command runs.
		LuaScriptMgr.CheckArgsCount(L, 0);
		GMOrderManager.KillAllMonster();
		return 0;
	}

	// KillPlayers
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int KillPlayers(IntPtr L)
	{
		// Slot 1 must hold a Lua table, which is passed on whole as a LuaTable handle for
		// GMOrderManager.KillPlayers to interpret.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable roleIDTable;
		roleIDTable = LuaScriptMgr.GetLuaTable(L, 1);
		GMOrderManager.KillPlayers(roleIDTable);
		return 0;
	}

	// KillSelf
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int KillSelf(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GMOrderManager.KillSelf();
		return 0;
	}

	// RecoverAllHP
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int RecoverAllHP(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GMOrderManager.RecoverAllHP();
		return 0;
	}

	// ToggleSelfPlayerAI
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ToggleSelfPlayerAI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		GMOrderManager.ToggleSelfPlayerAI();
		return 0;
	}

	// ShowSelfPlayer
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ShowSelfPlayer(IntPtr L)
	{
		// The same one-boolean pattern is used by each Show and Enable command below.
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool show = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.ShowSelfPlayer(show);
		return 0;
	}

	// ShowScene
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ShowScene(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool show = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.ShowScene(show);
		return 0;
	}

	// EnableCameraRotation
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableCameraRotation(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool enabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableCameraRotation(enabled);
		return 0;
	}

	// SpawnMonster
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SpawnMonster(IntPtr L)
	{
		// Exactly two arguments are taken, the name first and the level second.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string name = LuaScriptMgr.GetLuaString(L, 1);
		// The int cast truncates the Lua number toward zero, so a level of 3.9 becomes 3 and -2.5
		// becomes -2.
		int level = (int)LuaScriptMgr.GetNumber(L, 2);
		GMOrderManager.SpawnMonster(name, level);
		return 0;
	}

	// EnableGameLogic
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableGameLogic(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The local is named show but carries the enable flag that is passed straight to
		// EnableGameLogic.
		bool show = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableGameLogic(show);
		return 0;
	}

	// EnableFX
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableFX(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool isEnabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableFX(isEnabled);
		return 0;
	}

	// EnableFog
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableFog(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool isEnabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableFog(isEnabled);
		return 0;
	}

	// EnableAnimation
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableAnimation(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool isEnabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableAnimation(isEnabled);
		return 0;
	}

	// EnableMeshRenderer
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableMeshRenderer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool isEnabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableMeshRenderer(isEnabled);
		return 0;
	}

	// EnableSkinnedMeshRenderer
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableSkinnedMeshRenderer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool isEnabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableSkinnedMeshRenderer(isEnabled);
		return 0;
	}

	// EnableUICamera
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int EnableUICamera(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		bool isEnabled = LuaScriptMgr.GetBoolean(L, 1);
		GMOrderManager.EnableUICamera(isEnabled);
		return 0;
	}
}
