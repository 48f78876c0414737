/*
 * Exposes the SceneManager component to Lua. Register builds a table of method bindings and a
 * table of field accessors, then hands both to LuaScriptMgr.RegisterLib with MonoBehaviour as the
 * base type. Each binding is a static callback that checks its argument count, reads arguments
 * from the Lua stack by position, calls the matching SceneManager member and pushes any result. It
 * returns how many values it pushed. Most members are static; defaultMapName, enableSpawnPools and
 * Awake act on an instance taken from stack slot 1.
 */
using LuaInterface;

public class SceneManagerWrap
{
	/// <summary>
	/// Cached type object that GetClassType pushes back to Lua.
	/// </summary>
	private static System.Type classType = typeof(SceneManager);

	public static void Register(System.IntPtr L)
	{
		// Maps names to callbacks; the string is the name Lua code calls, so renaming an entry
		// breaks existing Lua callers. "New" points at a callback that only raises an error, and
		// "__eq" installs Lua_Eq as the equality metamethod.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Awake", Awake),
			new LuaMethod("GetCurLevelInstance", GetCurLevelInstance),
			new LuaMethod("GetCurLevelName", GetCurLevelName),
			new LuaMethod("AddToScene", AddToScene),
			new LuaMethod("AttachToScene", AttachToScene),
			new LuaMethod("RemoveFromScene", RemoveFromScene),
			new LuaMethod("Init", Init),
			new LuaMethod("GetCamera", GetCamera),
			new LuaMethod("GetCameraTarget", GetCameraTarget),
			new LuaMethod("AddCameraCullingMask", AddCameraCullingMask),
			new LuaMethod("RemoveCameraCullingMask", RemoveCameraCullingMask),
			new LuaMethod("LoadMonsterConfig", LoadMonsterConfig),
			new LuaMethod("LoadTreasureBoxConfig", LoadTreasureBoxConfig),
			new LuaMethod("GetStageMonsterConfig", GetStageMonsterConfig),
			new LuaMethod("GetStageTreasureBoxConfig", GetStageTreasureBoxConfig),
			new LuaMethod("Clear", Clear),
			new LuaMethod("SetCurMap", SetCurMap),
			new LuaMethod("GetCurMap", GetCurMap),
			new LuaMethod("EnableStaticBatching", EnableStaticBatching),
			new LuaMethod("DisableStaticBatching", DisableStaticBatching),
			new LuaMethod("PreloadMonsters", PreloadMonsters),
			new LuaMethod("PreloadPuppets", PreloadPuppets),
			new LuaMethod("Pause", Pause),
			new LuaMethod("Resume", Resume),
			new LuaMethod("FindObject", FindObject),
			new LuaMethod("FindObjects", FindObjects),
			new LuaMethod("New", _CreateSceneManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each field pairs a getter with a setter; getters push one value and setters take the new
		// value from stack slot 3.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("curObject", get_curObject, set_curObject),
			new LuaField("prevMapObj", get_prevMapObj, set_prevMapObj),
			new LuaField("curMapObj", get_curMapObj, set_curMapObj),
			new LuaField("curMapName", get_curMapName, set_curMapName),
			new LuaField("defaultMapName", get_defaultMapName, set_defaultMapName),
			new LuaField("enableSpawnPools", get_enableSpawnPools, set_enableSpawnPools),
			new LuaField("stEnableSpawnPools", get_stEnableSpawnPools, set_stEnableSpawnPools),
			new LuaField("isGamePaused", get_isGamePaused, set_isGamePaused),
		};

		// The last argument registers MonoBehaviour as the base type of the SceneManager table.
		LuaScriptMgr.RegisterLib(L, "SceneManager", typeof(SceneManager), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSceneManager(System.IntPtr L)
	{
		// luaL_error raises a Lua error and does not return, so the return below is not reached.
		// Lua code therefore cannot construct a SceneManager through this table.
		LuaDLL.luaL_error(L, "SceneManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(System.IntPtr L)
	{
		// Returning 1 tells Lua that exactly one result was pushed.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_curObject(System.IntPtr L)
	{
		// curObject is static, so whatever receiver sits in slot 1 is not read.
		LuaScriptMgr.Push(L, SceneManager.curObject);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_prevMapObj(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, SceneManager.prevMapObj);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_curMapObj(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, SceneManager.curMapObj);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_curMapName(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, SceneManager.curMapName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_defaultMapName(System.IntPtr L)
	{
		// defaultMapName belongs to an instance, so the receiver in slot 1 must first be resolved
		// to a SceneManager.
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		SceneManager v = (SceneManager)obj;

		if (v == null)
		{
			// With no SceneManager found, the error text depends on what was indexed: a table gets
			// "unknown member", anything else, such as nil, gets "attempt to index". Both calls
			// raise, so v is never dereferenced while null.
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name defaultMapName");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index defaultMapName on a nil value");
			}
		}

		LuaScriptMgr.Push(L, v.defaultMapName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_enableSpawnPools(System.IntPtr L)
	{
		// Same receiver check as get_defaultMapName, applied to the instance field
		// enableSpawnPools.
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		SceneManager v = (SceneManager)obj;

		if (v == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name enableSpawnPools");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index enableSpawnPools on a nil value");
			}
		}

		LuaScriptMgr.Push(L, v.enableSpawnPools);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_stEnableSpawnPools(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, SceneManager.stEnableSpawnPools);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_isGamePaused(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, SceneManager.isGamePaused);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_curObject(System.IntPtr L)
	{
		// Slot 3 holds the assigned value and is read as a Unity GameObject; slot 1 is ignored
		// because the field is static.
		SceneManager.curObject = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_prevMapObj(System.IntPtr L)
	{
		SceneManager.prevMapObj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_curMapObj(System.IntPtr L)
	{
		SceneManager.curMapObj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_curMapName(System.IntPtr L)
	{
		// The new name is read as a string from slot 3; no receiver is needed for this static
		// field.
		SceneManager.curMapName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_defaultMapName(System.IntPtr L)
	{
		// Setter for an instance field: the receiver in slot 1 must resolve to a SceneManager
		// before the value in slot 3 is stored.
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		SceneManager v = (SceneManager)obj;

		if (v == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name defaultMapName");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index defaultMapName on a nil value");
			}
		}

		v.defaultMapName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_enableSpawnPools(System.IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		SceneManager v = (SceneManager)obj;

		if (v == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name enableSpawnPools");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index enableSpawnPools on a nil value");
			}
		}

		// Slot 3 is read as a Lua boolean.
		v.enableSpawnPools = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_stEnableSpawnPools(System.IntPtr L)
	{
		// Static flag, so only slot 3 is read and no receiver check is made.
		SceneManager.stEnableSpawnPools = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_isGamePaused(System.IntPtr L)
	{
		SceneManager.isGamePaused = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Awake(System.IntPtr L)
	{
	 	// Awake takes the component itself as its only argument, so Lua calls it with method
	 	// syntax, for example mgr:Awake().
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		// GetUnityObjectSelf resolves slot 1 to the SceneManager instance; the type name is passed
		// for its error message.
		SceneManager obj = (SceneManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "SceneManager");
		obj.Awake();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCurLevelInstance(System.IntPtr L)
	{
	 	// Takes no arguments; CheckArgsCount rejects a call that passes any.
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		UnityEngine.GameObject o = SceneManager.GetCurLevelInstance();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCurLevelName(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		string o = SceneManager.GetCurLevelName();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddToScene(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 is the GameObject and slot 2 the boolean, forwarded in that order.
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		bool arg1 = LuaScriptMgr.GetBoolean(L, 2);
		SceneManager.AddToScene(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AttachToScene(System.IntPtr L)
	{
		// The overload is chosen by argument count. One argument calls AttachToScene(GameObject),
		// two add a string read from slot 2, and any other count raises an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
			SceneManager.AttachToScene(arg0);
			return 0;
		}
		else if (count == 2)
		{
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
			// Slot 2 is read with GetLuaString as the second argument of the string overload.
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			SceneManager.AttachToScene(arg0,arg1);
			return 0;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: SceneManager.AttachToScene");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveFromScene(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		SceneManager.RemoveFromScene(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		SceneManager.Init(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCamera(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		UnityEngine.Camera o = SceneManager.GetCamera();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCameraTarget(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		UnityEngine.Transform o = SceneManager.GetCameraTarget();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddCameraCullingMask(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 2);
		// Lua numbers arrive as doubles, and the cast truncates toward zero, so 3.9 becomes 3 and
		// -2.5 becomes -2.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		SceneManager.AddCameraCullingMask(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveCameraCullingMask(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		SceneManager.RemoveCameraCullingMask(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadMonsterConfig(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		System.Action arg1 = null;
		// The callback in slot 2 may be either a Lua function or a .NET Action; the type check
		// decides how it is obtained.
		LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

		if (funcType2 != LuaTypes.LUA_TFUNCTION)
		{
			 arg1 = (System.Action)LuaScriptMgr.GetNetObject(L, 2, typeof(System.Action));
		}
		else
		{
			// A Lua function is wrapped in an Action closure that calls it with no arguments
			// whenever SceneManager invokes the callback.
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
            
			arg1 = () =>
			{
				func.Call();
			};
		}

		SceneManager.LoadMonsterConfig(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadTreasureBoxConfig(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 2);
		// Same callback handling as LoadMonsterConfig: a Lua function is wrapped, anything else is
		// read as a .NET Action.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		System.Action arg1 = null;
		LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

		if (funcType2 != LuaTypes.LUA_TFUNCTION)
		{
			 arg1 = (System.Action)LuaScriptMgr.GetNetObject(L, 2, typeof(System.Action));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
            
			arg1 = () =>
			{
				func.Call();
			};
		}

		SceneManager.LoadTreasureBoxConfig(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetStageMonsterConfig(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		// The stage number is truncated to an int in the same way as the culling-mask arguments.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		SimpleJson.JsonObject o = SceneManager.GetStageMonsterConfig(arg0);
		// PushObject hands the JsonObject to Lua as a .NET object rather than converting it to a
		// Lua table.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetStageTreasureBoxConfig(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		SimpleJson.JsonObject o = SceneManager.GetStageTreasureBoxConfig(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Clear(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		SceneManager.Clear();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetCurMap(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		SceneManager.SetCurMap(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCurMap(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		UnityEngine.GameObject o = SceneManager.GetCurMap();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EnableStaticBatching(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		SceneManager.EnableStaticBatching();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int DisableStaticBatching(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		SceneManager.DisableStaticBatching();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PreloadMonsters(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		// Slot 1 is fetched as a Lua function and passed to PreloadMonsters as is.
		LuaInterface.LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		Resource[] o = SceneManager.PreloadMonsters(arg0);
		// The returned Resource array is pushed as a single result.
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PreloadPuppets(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		// Same pattern as PreloadMonsters: a Lua function goes in and a Resource array comes back
		// as one result.
		LuaInterface.LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		Resource[] o = SceneManager.PreloadPuppets(arg0);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Pause(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		SceneManager.Pause();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Resume(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 0);
		SceneManager.Resume();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FindObject(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The name from slot 1 is passed through, and whatever GameObject comes back is pushed as
		// the one result.
		UnityEngine.GameObject o = SceneManager.FindObject(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FindObjects(System.IntPtr L)
	{
	 	LuaScriptMgr.CheckArgsCount(L, 2);
		// Both arguments are read as .NET objects of the stated generic types, in slots 1 and 2.
		System.Collections.Generic.IEnumerable<string> arg0 = (System.Collections.Generic.IEnumerable<string>)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Generic.IEnumerable<string>));
		System.Collections.Generic.List<UnityEngine.GameObject> arg1 = (System.Collections.Generic.List<UnityEngine.GameObject>)LuaScriptMgr.GetNetObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.GameObject>));
		SceneManager.FindObjects(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Both sides are read with "as", so a value that is not a UnityEngine.Object becomes null.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This uses UnityEngine.Object's equality operator, which also treats a destroyed object
		// as equal to null.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
