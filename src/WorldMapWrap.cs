/*
 * Exposes WorldMap to Lua by registering a table of method callbacks and a table of field getters
 * and setters under the name "WorldMap". Every callback gets the Lua state, reads its arguments
 * from stack slots, calls the matching WorldMap member, and returns how many values it pushed.
 * Slot 1 holds the WorldMap in every accessor and method callback. Instance and GetClassType read
 * nothing from the stack, and Lua_Eq compares slots 1 and 2. The member accessors share one guard:
 * a missing target raises a Lua error whose text depends on whether slot 1 was a table. Setters
 * take the new value from slot 3.
 */
using UnityEngine;
using System;
using LuaInterface;
using Object = UnityEngine.Object;


public class WorldMapWrap {

	static Type classType = typeof(WorldMap);

	public static void Register(IntPtr L)
	{
		// Each LuaMethod pairs the Lua-visible name with its static callback; "New" and "__eq" are
		// routed to constructor refusal and equality.
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("InitMap", InitMap),
			new LuaMethod("UpdateCamera", UpdateCamera),
			new LuaMethod("SetCameraRootPos", SetCameraRootPos),
			new LuaMethod("PickStage", PickStage),
			new LuaMethod("ZoomCameraFrom", ZoomCameraFrom),
			new LuaMethod("ZoomCameraTo", ZoomCameraTo),
			new LuaMethod("ZoomCameraBack", ZoomCameraBack),
			new LuaMethod("EnableNPCCamera", EnableNPCCamera),
			new LuaMethod("DisableNPCCamera", DisableNPCCamera),
			new LuaMethod("ShowSelEffect", ShowSelEffect),
			new LuaMethod("SetGameObjectPosition", SetGameObjectPosition),
			new LuaMethod("GetGameObject", GetGameObject),
			new LuaMethod("New", _CreateWorldMap),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// A null setter makes a field read-only from Lua; Instance, stages, iniCamBackward and
		// iniCamDistance are registered that way.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("mapRoot", get_mapRoot, set_mapRoot),
			new LuaField("edgeTopLeft", get_edgeTopLeft, set_edgeTopLeft),
			new LuaField("edgeBottomRight", get_edgeBottomRight, set_edgeBottomRight),
			new LuaField("cameraRoot", get_cameraRoot, set_cameraRoot),
			new LuaField("npcCameraRoot", get_npcCameraRoot, set_npcCameraRoot),
			new LuaField("myTransform", get_myTransform, set_myTransform),
			new LuaField("camLerpTime", get_camLerpTime, set_camLerpTime),
			new LuaField("Instance", get_Instance, null),
			new LuaField("stages", get_stages, null),
			new LuaField("iniCamBackward", get_iniCamBackward, null),
			new LuaField("iniCamDistance", get_iniCamDistance, null),
		};

		// MonoBehaviour is passed as the base type of the registered library.
		LuaScriptMgr.RegisterLib(L, "WorldMap", typeof(WorldMap), methods, fields, typeof(MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateWorldMap(IntPtr L)
	{
		// The registration has no way to construct a WorldMap, so Lua code reaches the component
		// through Instance instead.
		LuaDLL.luaL_error(L, "WorldMap class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Pushes the System.Type of WorldMap, cached once in classType.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mapRoot(IntPtr L)
	{
		// Slot 1 is the object being indexed. The cast to WorldMap turns a null lookup result into
		// a null map.
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			// A table in slot 1 means the name was looked up on something that is not a live
			// WorldMap, reported as an unknown member. Any other type, such as nil, is reported as
			// indexing a nil value. The dereference below depends on luaL_error not returning.
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name mapRoot");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index mapRoot on a nil value");
			}
		}

		// The cast to UnityEngine.Object selects the Push overload for Unity objects.
		LuaScriptMgr.Push(L, (Object)map.mapRoot);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_edgeTopLeft(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name edgeTopLeft");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index edgeTopLeft on a nil value");
			}
		}

		LuaScriptMgr.Push(L, (Object)map.edgeTopLeft);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_edgeBottomRight(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name edgeBottomRight");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index edgeBottomRight on a nil value");
			}
		}

		LuaScriptMgr.Push(L, (Object)map.edgeBottomRight);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_cameraRoot(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name cameraRoot");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index cameraRoot on a nil value");
			}
		}

		LuaScriptMgr.Push(L, (Object)map.cameraRoot);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_npcCameraRoot(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name npcCameraRoot");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index npcCameraRoot on a nil value");
			}
		}

		LuaScriptMgr.Push(L, (Object)map.npcCameraRoot);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_myTransform(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name myTransform");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index myTransform on a nil value");
			}
		}

		LuaScriptMgr.Push(L, (Object)map.myTransform);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_camLerpTime(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name camLerpTime");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index camLerpTime on a nil value");
			}
		}

		// The float is pushed as a Lua number.
		LuaScriptMgr.Push(L, map.camLerpTime);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		// Reads the static singleton with no target check, so it works however it is called. It
		// pushes whatever Awake last stored.
		LuaScriptMgr.Push(L, (Object)WorldMap.Instance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_stages(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name stages");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index stages on a nil value");
			}
		}

		// The Transform array is pushed with PushArray, unlike the single-object getters.
		LuaScriptMgr.PushArray(L, map.stages);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_iniCamBackward(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name iniCamBackward");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index iniCamBackward on a nil value");
			}
		}

		// iniCamBackward is a constant property, so every WorldMap reports the same value.
		LuaScriptMgr.Push(L, map.iniCamBackward);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_iniCamDistance(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name iniCamDistance");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index iniCamDistance on a nil value");
			}
		}

		LuaScriptMgr.Push(L, map.iniCamDistance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mapRoot(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name mapRoot");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index mapRoot on a nil value");
			}
		}

		// The assigned value comes from slot 3 and is converted to Transform by GetUnityObject.
		map.mapRoot = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_edgeTopLeft(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name edgeTopLeft");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index edgeTopLeft on a nil value");
			}
		}

		map.edgeTopLeft = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_edgeBottomRight(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name edgeBottomRight");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index edgeBottomRight on a nil value");
			}
		}

		map.edgeBottomRight = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_cameraRoot(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name cameraRoot");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index cameraRoot on a nil value");
			}
		}

		map.cameraRoot = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_npcCameraRoot(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name npcCameraRoot");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index npcCameraRoot on a nil value");
			}
		}

		map.npcCameraRoot = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_myTransform(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name myTransform");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index myTransform on a nil value");
			}
		}

		map.myTransform = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_camLerpTime(IntPtr L)
	{
		object target = LuaScriptMgr.GetLuaObject(L, 1);
		WorldMap map = (WorldMap)target;

		if (map == null)
		{
			LuaTypes luaType = LuaDLL.lua_type(L, 1);

			if (luaType == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name camLerpTime");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index camLerpTime on a nil value");
			}
		}

		// Lua numbers arrive as double and are narrowed to float here.
		map.camLerpTime = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitMap(IntPtr L)
	{
		// The count includes the self argument, so four means the map plus atlas name, map root
		// and NPC camera root.
		LuaScriptMgr.CheckArgsCount(L, 4);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		string atlasName = LuaScriptMgr.GetLuaString(L, 2);
		Transform mapRoot = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
		Transform npcCameraRoot = (Transform)LuaScriptMgr.GetUnityObject(L, 4, typeof(Transform));
		map.InitMap(atlasName, mapRoot, npcCameraRoot);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdateCamera(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		map.UpdateCamera();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCameraRootPos(IntPtr L)
	{
		// This one Lua name serves both C# overloads, chosen by stack size. Two values call the
		// transform-only form, and three add a Lua function for the tween callback.
		int count = LuaDLL.lua_gettop(L);

		if (count == 2)
		{
			WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
			Transform trans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
			bool result = map.SetCameraRootPos(trans);
			LuaScriptMgr.Push(L, result);
			return 1;
		}
		else if (count == 3)
		{
			WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
			Transform trans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 3);
			bool result = map.SetCameraRootPos(trans, func);
			LuaScriptMgr.Push(L, result);
			return 1;
		}
		else
		{
			// Any other argument count, including a bare self, raises an error naming the method.
			LuaDLL.luaL_error(L, "invalid arguments to method: WorldMap.SetCameraRootPos");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PickStage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		Transform stage = map.PickStage();
		// A miss gives a null Transform, which is pushed too, so the call always returns one
		// value.
		LuaScriptMgr.Push(L, (Object)stage);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ZoomCameraFrom(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		float fromY = (float)LuaScriptMgr.GetNumber(L, 2);
		float destY = (float)LuaScriptMgr.GetNumber(L, 3);
		Action callback = null;
		// The callback slot accepts two kinds of value: a Lua function is wrapped in an Action,
		// and anything else is read as a .NET Action object.
		LuaTypes callbackType = LuaDLL.lua_type(L, 4);

		if (callbackType != LuaTypes.LUA_TFUNCTION)
		{
			callback = (Action)LuaScriptMgr.GetNetObject(L, 4, typeof(Action));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
			// The lambda captures the LuaFunction, so the Lua function stays referenced for as
			// long as the Action is held.
			callback = () =>
			{
				func.Call();
			};
		}

		map.ZoomCameraFrom(fromY, destY, callback);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ZoomCameraTo(IntPtr L)
	{
		// Four values: self, fromY, distance and the callback, handled the same way as in
		// ZoomCameraFrom.
		LuaScriptMgr.CheckArgsCount(L, 4);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		float fromY = (float)LuaScriptMgr.GetNumber(L, 2);
		float distance = (float)LuaScriptMgr.GetNumber(L, 3);
		Action callback = null;
		LuaTypes callbackType = LuaDLL.lua_type(L, 4);

		if (callbackType != LuaTypes.LUA_TFUNCTION)
		{
			callback = (Action)LuaScriptMgr.GetNetObject(L, 4, typeof(Action));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
			callback = () =>
			{
				func.Call();
			};
		}

		map.ZoomCameraTo(fromY, distance, callback);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ZoomCameraBack(IntPtr L)
	{
		// Only three values here, self, distance and callback, so the callback is read from slot
		// 3.
		LuaScriptMgr.CheckArgsCount(L, 3);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		float distance = (float)LuaScriptMgr.GetNumber(L, 2);
		Action callback = null;
		LuaTypes callbackType = LuaDLL.lua_type(L, 3);

		if (callbackType != LuaTypes.LUA_TFUNCTION)
		{
			callback = (Action)LuaScriptMgr.GetNetObject(L, 3, typeof(Action));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 3);
			callback = () =>
			{
				func.Call();
			};
		}

		map.ZoomCameraBack(distance, callback);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableNPCCamera(IntPtr L)
	{
		// Two values: self and the Transform under which the NPC camera root is placed.
		LuaScriptMgr.CheckArgsCount(L, 2);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		Transform trans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		map.EnableNPCCamera(trans);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DisableNPCCamera(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		map.DisableNPCCamera();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowSelEffect(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		Transform trans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		map.ShowSelEffect(trans);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetGameObjectPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		string path = LuaScriptMgr.GetLuaString(L, 2);
		// The position is read from slot 3 as a Vector3 and set as a world position by
		// SetGameObjectPosition.
		Vector3 pos = LuaScriptMgr.GetVector3(L, 3);
		map.SetGameObjectPosition(path, pos);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetGameObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		WorldMap map = (WorldMap)LuaScriptMgr.GetUnityObjectSelf(L, 1, "WorldMap");
		string path = LuaScriptMgr.GetLuaString(L, 2);
		// The path is relative to the map root, and the found GameObject is pushed as a Unity
		// object.
		GameObject go = map.GetGameObject(path);
		LuaScriptMgr.Push(L, (Object)go);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Values that are not UnityEngine objects become null through the as cast. So two such
		// values compare equal.
		Object left = LuaScriptMgr.GetLuaObject(L, 1) as Object;
		Object right = LuaScriptMgr.GetLuaObject(L, 2) as Object;
		// This uses UnityEngine.Object's overloaded ==, which also treats a destroyed object as
		// equal to null.
		bool isEqual = left == right;
		LuaScriptMgr.Push(L, isEqual);
		return 1;
	}
}
