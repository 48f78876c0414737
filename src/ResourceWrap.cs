/*
 * Binds the Resource class to Lua so scripts can create instances, read and write ten of its
 * members, and call its methods. The fields table pairs each member name with a getter and a
 * setter. Register hands that table, the method list, the Resource type and object as base type to
 * RegisterLib. Getters and setters take the Resource from stack slot 1, and setters read the new
 * value from slot 3 without reading slot 2. Method callbacks fetch self through GetNetObjectSelf
 * and forward to the instance method of the same name.
 */
using System;
using LuaInterface;

public class ResourceWrap
{
	public ResourceWrap()
	{
	}

	/// <summary>
	/// Pushed to Lua by GetClassType so scripts can obtain the Type object for Resource.
	/// </summary>
	static Type classType = typeof(Resource);

	/// <summary>
	/// Each entry's name is the member name Lua code uses. The error messages inside each getter
	/// and setter repeat the same names.
	/// </summary>
	static LuaField[] fields = new LuaField[]
	{
		new LuaField("www", get_www, set_www),
		new LuaField("resName", get_resName, set_resName),
		new LuaField("assetBundleName", get_assetBundleName, set_assetBundleName),
		new LuaField("waitCount", get_waitCount, set_waitCount),
		new LuaField("refCount", get_refCount, set_refCount),
		new LuaField("type", get_type, set_type),
		new LuaField("loadCompleted", get_loadCompleted, set_loadCompleted),
		new LuaField("notifyList", get_notifyList, set_notifyList),
		new LuaField("prefab", get_prefab, set_prefab),
		new LuaField("gameobject", get_gameobject, set_gameobject),
	};

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("AddDependencyCell", AddDependencyCell),
			new LuaMethod("CheckLoadCompleted", CheckLoadCompleted),
			new LuaMethod("LoadCompleted", LoadCompleted),
			new LuaMethod("GetPrefab", GetPrefab),
			new LuaMethod("GetObject", GetObject),
			new LuaMethod("LoadProgress", LoadProgress),
			new LuaMethod("Dispose", Dispose),
			new LuaMethod("New", _CreateResource),
			new LuaMethod("GetClassType", GetClassType),
		};

		// This registration passes the Resource type, the field accessors and object as base type
		// along with the methods.
		LuaScriptMgr.RegisterLib(L, "Resource", typeof(Resource), regs, fields, typeof(object));
	}

	/// <summary>
	/// Lua-side constructor that accepts exactly four arguments: a name string, a ResourceType, a
	/// ReleaseType and a callback. It pushes the new Resource as its one result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateResource(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 4)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			ResourceType arg1 = (ResourceType)LuaScriptMgr.GetNetObject(L, 2, typeof(ResourceType));
			ReleaseType arg2 = (ReleaseType)LuaScriptMgr.GetNetObject(L, 3, typeof(ReleaseType));
			Action<Resource> arg3 = null;
			LuaTypes funcType4 = LuaDLL.lua_type(L, 4);

			// The fourth argument may be a Lua function or an existing .NET Action<Resource>.
			// Anything that is not a Lua function is read as a .NET object.
			if (funcType4 != LuaTypes.LUA_TFUNCTION)
			{
 				arg3 = (Action<Resource>)LuaScriptMgr.GetNetObject(L, 4, typeof(Action<Resource>));
			}
			else
			{
				LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
				// The Lua function is wrapped in an Action so Resource can call it like any
				// delegate. Each call pushes the Resource onto the stack of the state L captured
				// at construction and runs the function with that one argument.
				arg3 = (param0) => 
				{
					// BeginPCall returns the stack top before the call, and the same value goes to
					// EndPCall, so the stack is put back to that point after each invocation.
					int top = func.BeginPCall();
					LuaScriptMgr.PushObject(L, param0);
					func.PCall(top, 1 );
					func.EndPCall(top);
				};
			}

			Resource obj = new Resource(arg0, arg1, arg2, arg3);
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		// Reached for any argument count other than 4, for example Resource.New called with three
		// arguments.
		LuaDLL.luaL_error(L, "invalid arguments to method: Resource.New");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// All ten getters share this pattern, in which slot 1 should hold a Resource. When it yields
	/// null, the error text separates a plain table, reported as an unknown member, from anything
	/// else such as nil, reported as indexing a nil value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_www(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name www");
			else
				LuaDLL.luaL_error(L, "attempt to index www on a nil value");
		}

		// luaL_error does not return, so this dereference is only reached with a non-null obj.
		LuaScriptMgr.PushObject(L, obj.www);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_resName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name resName");
			else
				LuaDLL.luaL_error(L, "attempt to index resName on a nil value");
		}

		// Strings, numbers and booleans go through Push overloads, while www and notifyList go
		// through PushObject as plain .NET objects.
		LuaScriptMgr.Push(L, obj.resName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_assetBundleName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name assetBundleName");
			else
				LuaDLL.luaL_error(L, "attempt to index assetBundleName on a nil value");
		}

		LuaScriptMgr.Push(L, obj.assetBundleName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_waitCount(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name waitCount");
			else
				LuaDLL.luaL_error(L, "attempt to index waitCount on a nil value");
		}

		LuaScriptMgr.Push(L, obj.waitCount);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_refCount(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name refCount");
			else
				LuaDLL.luaL_error(L, "attempt to index refCount on a nil value");
		}

		LuaScriptMgr.Push(L, obj.refCount);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_type(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name type");
			else
				LuaDLL.luaL_error(L, "attempt to index type on a nil value");
		}

		// The cast to Enum makes the call use the Enum overload of Push for the ResourceType
		// value.
		LuaScriptMgr.Push(L, (Enum)obj.type);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_loadCompleted(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name loadCompleted");
			else
				LuaDLL.luaL_error(L, "attempt to index loadCompleted on a nil value");
		}

		LuaScriptMgr.Push(L, obj.loadCompleted);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_notifyList(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name notifyList");
			else
				LuaDLL.luaL_error(L, "attempt to index notifyList on a nil value");
		}

		LuaScriptMgr.PushObject(L, obj.notifyList);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_prefab(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name prefab");
			else
				LuaDLL.luaL_error(L, "attempt to index prefab on a nil value");
		}

		// prefab and gameobject are UnityEngine.Object fields and use the Push overload for that
		// type.
		LuaScriptMgr.Push(L, obj.prefab);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_gameobject(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name gameobject");
			else
				LuaDLL.luaL_error(L, "attempt to index gameobject on a nil value");
		}

		LuaScriptMgr.Push(L, obj.gameobject);
		return 1;
	}

	/// <summary>
	/// All ten setters share this pattern. They run the same null check on slot 1 as the getters,
	/// convert the value at slot 3 to the field's type and store it. Nothing is pushed, so the
	/// callback returns 0.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_www(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name www");
			else
				LuaDLL.luaL_error(L, "attempt to index www on a nil value");
		}

		// The object at slot 3 is requested as UnityEngine.WWW and replaces the field's current
		// value.
		obj.www = (UnityEngine.WWW)LuaScriptMgr.GetNetObject(L, 3, typeof(UnityEngine.WWW));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_resName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name resName");
			else
				LuaDLL.luaL_error(L, "attempt to index resName on a nil value");
		}

		obj.resName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_assetBundleName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name assetBundleName");
			else
				LuaDLL.luaL_error(L, "attempt to index assetBundleName on a nil value");
		}

		obj.assetBundleName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_waitCount(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name waitCount");
			else
				LuaDLL.luaL_error(L, "attempt to index waitCount on a nil value");
		}

		// The int cast truncates the Lua number toward zero, so 3.7 stores 3 and -1.5 stores -1.
		obj.waitCount = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_refCount(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name refCount");
			else
				LuaDLL.luaL_error(L, "attempt to index refCount on a nil value");
		}

		obj.refCount = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_type(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name type");
			else
				LuaDLL.luaL_error(L, "attempt to index type on a nil value");
		}

		obj.type = (ResourceType)LuaScriptMgr.GetNetObject(L, 3, typeof(ResourceType));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_loadCompleted(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name loadCompleted");
			else
				LuaDLL.luaL_error(L, "attempt to index loadCompleted on a nil value");
		}

		obj.loadCompleted = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_notifyList(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name notifyList");
			else
				LuaDLL.luaL_error(L, "attempt to index notifyList on a nil value");
		}

		// The whole notifyList is replaced by the List<Action<Resource>> found at slot 3. No items
		// are merged with the old list.
		obj.notifyList = (System.Collections.Generic.List<System.Action<Resource>>)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Collections.Generic.List<System.Action<Resource>>));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_prefab(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name prefab");
			else
				LuaDLL.luaL_error(L, "attempt to index prefab on a nil value");
		}

		// Unity objects are read with GetUnityObject instead of GetNetObject, for both prefab and
		// gameobject.
		obj.prefab = (UnityEngine.Object)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Object));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_gameobject(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Resource obj = (Resource)o;

		if (obj == null)
		{
			LuaTypes type = LuaDLL.lua_type(L, 1);

			if (type == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name gameobject");
			else
				LuaDLL.luaL_error(L, "attempt to index gameobject on a nil value");
		}

		obj.gameobject = (UnityEngine.Object)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Object));
		return 0;
	}

	/// <summary>
	/// All instance methods share one shape. CheckArgsCount counts self, so 2 here means self plus
	/// one AssetBundleCell, and GetNetObjectSelf takes self from slot 1 with Resource passed as the
	/// expected type name.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddDependencyCell(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		AssetBundleCell arg0 = (AssetBundleCell)LuaScriptMgr.GetNetObject(L, 2, typeof(AssetBundleCell));
		obj.AddDependencyCell(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckLoadCompleted(IntPtr L)
	{
		// A count of 1 means the method takes nothing but self.
		LuaScriptMgr.CheckArgsCount(L, 1);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		obj.CheckLoadCompleted();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadCompleted(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		obj.LoadCompleted();
		return 0;
	}

	/// <summary>
	/// GetPrefab and GetObject both push a single UnityEngine.Object, so Lua gets one return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPrefab(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		UnityEngine.Object o = obj.GetPrefab();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		UnityEngine.Object o = obj.GetObject();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadProgress(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		// The float from LoadProgress is pushed as the only result.
		float o = obj.LoadProgress();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Calls Dispose on the Resource in slot 1 and returns nothing to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Dispose(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Resource obj = (Resource)LuaScriptMgr.GetNetObjectSelf(L, 1, "Resource");
		obj.Dispose();
		return 0;
	}
}
