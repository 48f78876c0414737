/*
 * Exposes the BattleManager class to Lua scripts. Register hands the interop layer a table of
 * callable methods, a table of field accessors and a constructor, all under the Lua name
 * "BattleManager". Every callback follows the Lua C-function convention: it reads its arguments
 * from the Lua stack of state L and returns how many results it pushed back. Field getters and
 * setters first resolve the instance in stack slot 1 and raise a Lua error when it is missing,
 * then copy one value across. Method wrappers check the argument count, convert each argument to
 * its C# type and forward the call to the matching BattleManager method. Register has to run for a
 * state before Lua code can reach any other member here, since those members are reached only
 * through the tables it builds.
 */
using System;
using LuaInterface;

/// <summary>
/// Holds only static members and no per-object state, so the same callbacks serve every
/// BattleManager object that Lua passes to them.
/// </summary>
public class BattleManagerWrap
{
	/// <summary>
	/// Cached Type that GetClassType hands back to Lua, so the typeof lookup happens once per type
	/// initialisation rather than on every call.
	/// </summary>
	static Type classType = typeof(BattleManager);

	/// <summary>
	/// Builds both registration tables and passes them to LuaScriptMgr.RegisterLib. The string in
	/// each LuaMethod or LuaField is the name Lua code uses, so renaming a C# method does not
	/// change the Lua name, and the reverse is also true.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// Pairs each Lua-visible name with its static callback. "New" maps to _CreateBattleManager
		// and "GetClassType" returns the cached Type. Every other entry forwards to the
		// BattleManager instance method of the same name, keeping the spelling
		// IsCurrentStageCompoleted.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("Clear", Clear),
			new LuaMethod("IsInBattleStage", IsInBattleStage),
			new LuaMethod("ExecuteCreateFlagAction", ExecuteCreateFlagAction),
			new LuaMethod("OnCreateFlag", OnCreateFlag),
			new LuaMethod("ExecuteFlagSpawner", ExecuteFlagSpawner),
			new LuaMethod("OnSetFlagState", OnSetFlagState),
			new LuaMethod("AddFlag", AddFlag),
			new LuaMethod("ExecuteCreateTreasureBoxAction", ExecuteCreateTreasureBoxAction),
			new LuaMethod("ExecuteCreateMonsterAction", ExecuteCreateMonsterAction),
			new LuaMethod("ShowKillBonus", ShowKillBonus),
			new LuaMethod("WaitCutscene", WaitCutscene),
			new LuaMethod("RegisterSceneObject", RegisterSceneObject),
			new LuaMethod("UnregisterSceneObject", UnregisterSceneObject),
			new LuaMethod("SetBossRaged", SetBossRaged),
			new LuaMethod("OnBattleStart", OnBattleStart),
			new LuaMethod("NotifyOrePointCountChanged", NotifyOrePointCountChanged),
			new LuaMethod("IsCurrentStageCompoleted", IsCurrentStageCompoleted),
			new LuaMethod("IsStageCompleted", IsStageCompleted),
			new LuaMethod("New", _CreateBattleManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Gives each BattleManager member a getter and a setter callback. The "battle" entry
		// passes null as its setter, so Lua has an accessor to read that member but none to assign
		// it.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("isStageCompleted", get_isStageCompleted, set_isStageCompleted),
			new LuaField("stageID", get_stageID, set_stageID),
			new LuaField("stageTime", get_stageTime, set_stageTime),
			new LuaField("stageLevel", get_stageLevel, set_stageLevel),
			new LuaField("stageLevelAddition", get_stageLevelAddition, set_stageLevelAddition),
			new LuaField("monsterHPBonus", get_monsterHPBonus, set_monsterHPBonus),
			new LuaField("monsterAttackBonus", get_monsterAttackBonus, set_monsterAttackBonus),
			new LuaField("isInBossStage", get_isInBossStage, set_isInBossStage),
			new LuaField("isFullMapBattle", get_isFullMapBattle, set_isFullMapBattle),
			new LuaField("isFullMapActive", get_isFullMapActive, set_isFullMapActive),
			new LuaField("isMinimapEnabled", get_isMinimapEnabled, set_isMinimapEnabled),
			new LuaField("listenMonsterDamaged", get_listenMonsterDamaged, set_listenMonsterDamaged),
			new LuaField("isBattleStarted", get_isBattleStarted, set_isBattleStarted),
			new LuaField("isBattleEnded", get_isBattleEnded, set_isBattleEnded),
			new LuaField("autoSwitchCameraToPlayer", get_autoSwitchCameraToPlayer, set_autoSwitchCameraToPlayer),
			new LuaField("autoSwitchCameraToMonster", get_autoSwitchCameraToMonster, set_autoSwitchCameraToMonster),
			new LuaField("enablePlayerIntro", get_enablePlayerIntro, set_enablePlayerIntro),
			new LuaField("disableSpawnerFinding", get_disableSpawnerFinding, set_disableSpawnerFinding),
			new LuaField("canIgnoreSlaveDamText", get_canIgnoreSlaveDamText, set_canIgnoreSlaveDamText),
			new LuaField("monsterNeedServerVerify", get_monsterNeedServerVerify, set_monsterNeedServerVerify),
			new LuaField("treasureBoxNeedServerVerify", get_treasureBoxNeedServerVerify, set_treasureBoxNeedServerVerify),
			new LuaField("battle", get_battle, null),
		};

		// Registers typeof(BattleManager) under the library name "BattleManager" with the two
		// tables above, and names Singleton<BattleManager> as the final type argument.
		LuaScriptMgr.RegisterLib(L, "BattleManager", typeof(BattleManager), regs, fields, typeof(Singleton<BattleManager>));
	}

	/// <summary>
	/// Lua constructor behind BattleManager.New; accepts only a call with no arguments.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateBattleManager(IntPtr L)
	{
		// lua_gettop gives the number of values on this call's stack, which is the argument count.
		// BattleManager.New() gives 0 and BattleManager.New(x) gives 1.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			// Builds a fresh object with new on each call, so two New() calls give two distinct
			// instances.
			BattleManager obj = new BattleManager();
			LuaScriptMgr.PushObject(L, obj);
			// Returning 1 tells Lua that exactly one result, the pushed object, is on the stack.
			return 1;
		}
		else
		{
			// luaL_error raises a Lua error rather than returning normally, so a script calling
			// BattleManager.New(5) fails at that call with this message.
			LuaDLL.luaL_error(L, "invalid arguments to method: BattleManager.New");
			return 0;
		}
	}

	/// <summary>
	/// Pushes the System.Type of BattleManager to Lua. It does not read the stack, so any arguments
	/// are ignored, and it always yields exactly one result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// isStageCompleted holds a delegate rather than plain data. This getter pushes the current
	/// delegate value itself and does not call it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isStageCompleted(IntPtr L)
	{
		// Slot 1 holds the object being indexed. GetLuaObject maps it back to a C# object, and the
		// cast throws InvalidCastException if that object is some other C# type.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		// A null here means slot 1 did not resolve to a BattleManager. The two messages tell a
		// plain Lua table, reported as an unknown member, apart from anything else, reported as
		// indexing nil.
		if (obj == null)
		{
			// lua_type reports the raw Lua type of slot 1, for example LUA_TTABLE for a table or
			// LUA_TNIL for nil.
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isStageCompleted");
			else
				LuaDLL.luaL_error(L, "attempt to index isStageCompleted on a nil value");
		}

		// Runs only with a non-null obj, because luaL_error in the branch above raises a Lua error
		// instead of returning.
		LuaScriptMgr.Push(L, obj.isStageCompleted);
		return 1;
	}

	/// <summary>
	/// Uses the same null guard as every getter here; the int field reaches Lua as a number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_stageID(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageID");
			else
				LuaDLL.luaL_error(L, "attempt to index stageID on a nil value");
		}

		LuaScriptMgr.Push(L, obj.stageID);
		return 1;
	}

	/// <summary>
	/// Pairs with set_stageTime, which narrows incoming numbers with a float cast before storing
	/// them.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_stageTime(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageTime");
			else
				LuaDLL.luaL_error(L, "attempt to index stageTime on a nil value");
		}

		LuaScriptMgr.Push(L, obj.stageTime);
		return 1;
	}

	/// <summary>
	/// stageLevel and stageLevelAddition have separate accessors, and nothing in this class adds
	/// them together, so any combination is left to BattleManager or the script.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_stageLevel(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageLevel");
			else
				LuaDLL.luaL_error(L, "attempt to index stageLevel on a nil value");
		}

		LuaScriptMgr.Push(L, obj.stageLevel);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_stageLevelAddition(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageLevelAddition");
			else
				LuaDLL.luaL_error(L, "attempt to index stageLevelAddition on a nil value");
		}

		LuaScriptMgr.Push(L, obj.stageLevelAddition);
		return 1;
	}

	/// <summary>
	/// Because set_monsterHPBonus narrows values to float, a value written from Lua can read back
	/// slightly different: 0.1 comes back as about 0.10000000149.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_monsterHPBonus(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name monsterHPBonus");
			else
				LuaDLL.luaL_error(L, "attempt to index monsterHPBonus on a nil value");
		}

		LuaScriptMgr.Push(L, obj.monsterHPBonus);
		return 1;
	}

	/// <summary>
	/// Shows the same float round-trip behaviour as monsterHPBonus, since its setter uses the same
	/// cast.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_monsterAttackBonus(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name monsterAttackBonus");
			else
				LuaDLL.luaL_error(L, "attempt to index monsterAttackBonus on a nil value");
		}

		LuaScriptMgr.Push(L, obj.monsterAttackBonus);
		return 1;
	}

	/// <summary>
	/// The boolean fields from here through treasureBoxNeedServerVerify are pushed with the bool
	/// overload, so Lua sees true or false.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isInBossStage(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isInBossStage");
			else
				LuaDLL.luaL_error(L, "attempt to index isInBossStage on a nil value");
		}

		LuaScriptMgr.Push(L, obj.isInBossStage);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isFullMapBattle(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isFullMapBattle");
			else
				LuaDLL.luaL_error(L, "attempt to index isFullMapBattle on a nil value");
		}

		LuaScriptMgr.Push(L, obj.isFullMapBattle);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isFullMapActive(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isFullMapActive");
			else
				LuaDLL.luaL_error(L, "attempt to index isFullMapActive on a nil value");
		}

		LuaScriptMgr.Push(L, obj.isFullMapActive);
		return 1;
	}

	/// <summary>
	/// Reads the field only; turning the minimap on or off from Lua goes through
	/// set_isMinimapEnabled.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isMinimapEnabled(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isMinimapEnabled");
			else
				LuaDLL.luaL_error(L, "attempt to index isMinimapEnabled on a nil value");
		}

		LuaScriptMgr.Push(L, obj.isMinimapEnabled);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_listenMonsterDamaged(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name listenMonsterDamaged");
			else
				LuaDLL.luaL_error(L, "attempt to index listenMonsterDamaged on a nil value");
		}

		LuaScriptMgr.Push(L, obj.listenMonsterDamaged);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isBattleStarted(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isBattleStarted");
			else
				LuaDLL.luaL_error(L, "attempt to index isBattleStarted on a nil value");
		}

		LuaScriptMgr.Push(L, obj.isBattleStarted);
		return 1;
	}

	/// <summary>
	/// isBattleEnded is read independently of isBattleStarted, so a script can see any combination
	/// of the two flags.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isBattleEnded(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isBattleEnded");
			else
				LuaDLL.luaL_error(L, "attempt to index isBattleEnded on a nil value");
		}

		LuaScriptMgr.Push(L, obj.isBattleEnded);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_autoSwitchCameraToPlayer(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name autoSwitchCameraToPlayer");
			else
				LuaDLL.luaL_error(L, "attempt to index autoSwitchCameraToPlayer on a nil value");
		}

		LuaScriptMgr.Push(L, obj.autoSwitchCameraToPlayer);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_autoSwitchCameraToMonster(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name autoSwitchCameraToMonster");
			else
				LuaDLL.luaL_error(L, "attempt to index autoSwitchCameraToMonster on a nil value");
		}

		LuaScriptMgr.Push(L, obj.autoSwitchCameraToMonster);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_enablePlayerIntro(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name enablePlayerIntro");
			else
				LuaDLL.luaL_error(L, "attempt to index enablePlayerIntro on a nil value");
		}

		LuaScriptMgr.Push(L, obj.enablePlayerIntro);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_disableSpawnerFinding(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name disableSpawnerFinding");
			else
				LuaDLL.luaL_error(L, "attempt to index disableSpawnerFinding on a nil value");
		}

		LuaScriptMgr.Push(L, obj.disableSpawnerFinding);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_canIgnoreSlaveDamText(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name canIgnoreSlaveDamText");
			else
				LuaDLL.luaL_error(L, "attempt to index canIgnoreSlaveDamText on a nil value");
		}

		LuaScriptMgr.Push(L, obj.canIgnoreSlaveDamText);
		return 1;
	}

	/// <summary>
	/// This getter and get_treasureBoxNeedServerVerify expose two separate flags; one does not
	/// mirror the other.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_monsterNeedServerVerify(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name monsterNeedServerVerify");
			else
				LuaDLL.luaL_error(L, "attempt to index monsterNeedServerVerify on a nil value");
		}

		LuaScriptMgr.Push(L, obj.monsterNeedServerVerify);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_treasureBoxNeedServerVerify(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name treasureBoxNeedServerVerify");
			else
				LuaDLL.luaL_error(L, "attempt to index treasureBoxNeedServerVerify on a nil value");
		}

		LuaScriptMgr.Push(L, obj.treasureBoxNeedServerVerify);
		return 1;
	}

	/// <summary>
	/// Read-only from Lua, because Register pairs this getter with a null setter. No other accessor
	/// for battle exists in this class.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_battle(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name battle");
			else
				LuaDLL.luaL_error(L, "attempt to index battle on a nil value");
		}

		LuaScriptMgr.Push(L, obj.battle);
		return 1;
	}

	/// <summary>
	/// Setter for the delegate-typed field isStageCompleted. Unlike the other setters, it accepts
	/// either a C# delegate or a Lua function in slot 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isStageCompleted(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isStageCompleted");
			else
				LuaDLL.luaL_error(L, "attempt to index isStageCompleted on a nil value");
		}

		// Slot 3 holds the value being assigned. Slot 2 is not read by any setter in this class.
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		// Any value that is not a Lua function, such as a delegate object already wrapped from C#,
		// goes through GetNetObject and is cast to IsStageCompletedDelegate.
		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			obj.isStageCompleted = (BattleManager.IsStageCompletedDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(BattleManager.IsStageCompletedDelegate));
		}
		else
		{
			// A Lua function is kept as a LuaFunction reference and wrapped in a C# lambda, so
			// BattleManager can call it like any other delegate of that type.
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			// The lambda captures both func and the state pointer L from this setter call, and
			// uses that same L every time the delegate runs later.
			obj.isStageCompleted = (int param0) =>
			{
				// BeginPCall returns a stack position that PCall, PopValues and EndPCall all take,
				// marking where this call's values begin.
				int top = func.BeginPCall();
				// The single int argument is pushed as a Lua number, so a handler written as
				// function(id) ... end receives it as id.
				LuaScriptMgr.Push(L, param0);
				// The 1 passed to PCall is the number of arguments pushed just above, matching the
				// single Push call.
				func.PCall(top, 1);
				// PopValues gathers whatever the Lua function returned into an array, starting
				// from the recorded position.
				object[] objs = func.PopValues(top);
				func.EndPCall(top);
				// Only the first return value is used. It must be a Lua boolean, because the
				// unboxing cast to bool throws InvalidCastException for other types; a handler
				// returning 1 instead of true, for example, fails here.
				return (bool)objs[0];
			};
		}

		// A setter pushes nothing, so it reports zero results.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_stageID(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageID");
			else
				LuaDLL.luaL_error(L, "attempt to index stageID on a nil value");
		}

		// The Lua number in slot 3 is cast to int, which drops any fraction toward zero: 7.9
		// stores 7 and -7.9 stores -7.
		obj.stageID = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_stageTime(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageTime");
			else
				LuaDLL.luaL_error(L, "attempt to index stageTime on a nil value");
		}

		// The float cast keeps only about seven significant digits, so a very long stage time
		// loses its smallest fractions.
		obj.stageTime = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_stageLevel(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageLevel");
			else
				LuaDLL.luaL_error(L, "attempt to index stageLevel on a nil value");
		}

		// Uses the same truncating int cast as set_stageID, so a stageLevel of 12.5 from Lua
		// becomes 12.
		obj.stageLevel = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_stageLevelAddition(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name stageLevelAddition");
			else
				LuaDLL.luaL_error(L, "attempt to index stageLevelAddition on a nil value");
		}

		// Negative values also round toward zero under this cast: -1.5 becomes -1.
		obj.stageLevelAddition = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_monsterHPBonus(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name monsterHPBonus");
			else
				LuaDLL.luaL_error(L, "attempt to index monsterHPBonus on a nil value");
		}

		// Narrows the value to float before storing it, which is where the small round-trip
		// difference seen by the getter comes from.
		obj.monsterHPBonus = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_monsterAttackBonus(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name monsterAttackBonus");
			else
				LuaDLL.luaL_error(L, "attempt to index monsterAttackBonus on a nil value");
		}

		obj.monsterAttackBonus = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isInBossStage(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isInBossStage");
			else
				LuaDLL.luaL_error(L, "attempt to index isInBossStage on a nil value");
		}

		// Reads slot 3 through GetBoolean, the same call every remaining setter uses.
		obj.isInBossStage = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isFullMapBattle(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isFullMapBattle");
			else
				LuaDLL.luaL_error(L, "attempt to index isFullMapBattle on a nil value");
		}

		// Writes only isFullMapBattle. isFullMapActive has its own setter and is not changed here.
		obj.isFullMapBattle = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isFullMapActive(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isFullMapActive");
			else
				LuaDLL.luaL_error(L, "attempt to index isFullMapActive on a nil value");
		}

		obj.isFullMapActive = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isMinimapEnabled(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isMinimapEnabled");
			else
				LuaDLL.luaL_error(L, "attempt to index isMinimapEnabled on a nil value");
		}

		obj.isMinimapEnabled = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_listenMonsterDamaged(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name listenMonsterDamaged");
			else
				LuaDLL.luaL_error(L, "attempt to index listenMonsterDamaged on a nil value");
		}

		obj.listenMonsterDamaged = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isBattleStarted(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isBattleStarted");
			else
				LuaDLL.luaL_error(L, "attempt to index isBattleStarted on a nil value");
		}

		// Setting isBattleStarted leaves isBattleEnded untouched; the two flags are written
		// independently.
		obj.isBattleStarted = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isBattleEnded(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name isBattleEnded");
			else
				LuaDLL.luaL_error(L, "attempt to index isBattleEnded on a nil value");
		}

		// Changes only this field; set_isBattleStarted is not consulted, so both flags can be true
		// at once.
		obj.isBattleEnded = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_autoSwitchCameraToPlayer(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name autoSwitchCameraToPlayer");
			else
				LuaDLL.luaL_error(L, "attempt to index autoSwitchCameraToPlayer on a nil value");
		}

		obj.autoSwitchCameraToPlayer = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_autoSwitchCameraToMonster(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name autoSwitchCameraToMonster");
			else
				LuaDLL.luaL_error(L, "attempt to index autoSwitchCameraToMonster on a nil value");
		}

		obj.autoSwitchCameraToMonster = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_enablePlayerIntro(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name enablePlayerIntro");
			else
				LuaDLL.luaL_error(L, "attempt to index enablePlayerIntro on a nil value");
		}

		obj.enablePlayerIntro = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_disableSpawnerFinding(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name disableSpawnerFinding");
			else
				LuaDLL.luaL_error(L, "attempt to index disableSpawnerFinding on a nil value");
		}

		obj.disableSpawnerFinding = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_canIgnoreSlaveDamText(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name canIgnoreSlaveDamText");
			else
				LuaDLL.luaL_error(L, "attempt to index canIgnoreSlaveDamText on a nil value");
		}

		obj.canIgnoreSlaveDamText = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_monsterNeedServerVerify(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name monsterNeedServerVerify");
			else
				LuaDLL.luaL_error(L, "attempt to index monsterNeedServerVerify on a nil value");
		}

		// Writes the value straight to the field with no further checks, as every setter in this
		// class does.
		obj.monsterNeedServerVerify = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_treasureBoxNeedServerVerify(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		BattleManager obj = (BattleManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name treasureBoxNeedServerVerify");
			else
				LuaDLL.luaL_error(L, "attempt to index treasureBoxNeedServerVerify on a nil value");
		}

		obj.treasureBoxNeedServerVerify = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		// CheckArgsCount counts self as well, so obj:Init(battle) supplies the two values expected
		// here.
		LuaScriptMgr.CheckArgsCount(L, 2);
		// GetNetObjectSelf resolves slot 1 as the receiver, checking it against the type name
		// "BattleManager".
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// The second argument is fetched from slot 2 as a Unity object of type Battle.
		Battle arg0 = (Battle)LuaScriptMgr.GetUnityObject(L, 2, typeof(Battle));
		obj.Init(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Clear(IntPtr L)
	{
		// Clear and the other wrappers that check for a count of 1 take no arguments besides self.
		LuaScriptMgr.CheckArgsCount(L, 1);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		obj.Clear();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsInBattleStage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Pushes the bool result back, and returning 1 makes it the call's single Lua result.
		bool o = obj.IsInBattleStage();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ExecuteCreateFlagAction(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Reads the first argument as a string and the second as an array of GameObject. The flag,
		// treasure-box and monster Execute wrappers all share this shape.
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		UnityEngine.GameObject[] arg1 = LuaScriptMgr.GetArrayObject<UnityEngine.GameObject>(L, 3);
		obj.ExecuteCreateFlagAction(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCreateFlag(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Hands the Lua table to BattleManager as a LuaTable reference; no C# values are built
		// from it here.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 2);
		obj.OnCreateFlag(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ExecuteFlagSpawner(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Argument order matters: slot 2 must be the GameObject and slot 3 the table, matching
		// ExecuteFlagSpawner(GameObject, LuaTable).
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		LuaTable arg1 = LuaScriptMgr.GetLuaTable(L, 3);
		obj.ExecuteFlagSpawner(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnSetFlagState(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 2);
		obj.OnSetFlagState(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddFlag(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Casts the number in slot 2 to int, truncating any fraction, and fetches slot 3 as a
		// Flag.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		Flag arg1 = (Flag)LuaScriptMgr.GetUnityObject(L, 3, typeof(Flag));
		obj.AddFlag(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ExecuteCreateTreasureBoxAction(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		UnityEngine.GameObject[] arg1 = LuaScriptMgr.GetArrayObject<UnityEngine.GameObject>(L, 3);
		obj.ExecuteCreateTreasureBoxAction(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ExecuteCreateMonsterAction(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		UnityEngine.GameObject[] arg1 = LuaScriptMgr.GetArrayObject<UnityEngine.GameObject>(L, 3);
		obj.ExecuteCreateMonsterAction(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowKillBonus(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// GetNetObject returns the value boxed as an object. It is unboxed as int and then cast to
		// MonsterKillBonusType, so it keeps the numeric value Lua supplied.
		MonsterKillBonusType arg0 = (MonsterKillBonusType)(int)LuaScriptMgr.GetNetObject(L, 2, typeof(MonsterKillBonusType));
		obj.ShowKillBonus(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int WaitCutscene(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Passes the Lua function on as a LuaFunction reference; when or whether it runs is
		// decided inside BattleManager.WaitCutscene.
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		obj.WaitCutscene(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterSceneObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Accepts any UnityEngine.Object, not just a GameObject, because the argument is fetched
		// with the base Unity type.
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Object));
		obj.RegisterSceneObject(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UnregisterSceneObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Uses the same argument type as RegisterSceneObject, so the same object can be passed to
		// both.
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Object));
		obj.UnregisterSceneObject(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetBossRaged(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Takes no arguments besides self and returns nothing to Lua.
		obj.SetBossRaged();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnBattleStart(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// Forwards only the call; flags such as isBattleStarted are not touched in this wrapper.
		obj.OnBattleStart();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NotifyOrePointCountChanged(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		obj.NotifyOrePointCountChanged();
		return 0;
	}

	/// <summary>
	/// The Lua name in the method table uses this same spelling, IsCurrentStageCompoleted, so
	/// scripts must call it by that name.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsCurrentStageCompoleted(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		bool o = obj.IsCurrentStageCompoleted();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsStageCompleted(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		BattleManager obj = (BattleManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "BattleManager");
		// The number in slot 2 is truncated to int before the call, so IsStageCompleted(3.7)
		// passes 3.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		bool o = obj.IsStageCompleted(arg0);
		// Pushes the result as a Lua boolean, the single value returned to the script.
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
