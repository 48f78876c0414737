/*
 * Exposes ResourceManager to Lua as the "ResourceManager" library, registered with View as its
 * base type. Every binding except New and GetClassType reads its arguments from the Lua stack by
 * index, calls the matching C# method and returns how many values it pushed back. The methods that
 * take the manager read it from index 1, so scripts call them with colon syntax on the Instance
 * field. Loads that hand back a Resource push it as their only result, and Unload later takes that
 * handle. New raises a Lua error, so Instance is the only way to reach the manager.
 */
using System;
using LuaInterface;

/// <summary>
/// Lua bindings for the ResourceManager view: the loads that call a Lua function back, reached
/// through Instance with colon syntax, and Unload for what Lua loaded.
/// </summary>
public class ResourceManagerWrap
{
	/// <summary>
	/// Cached once and pushed by GetClassType, so scripts can get the C# Type without a lookup each
	/// time.
	/// </summary>
	private static Type classType = typeof(ResourceManager);

	public static void Register(IntPtr L)
	{
		// Each entry maps the name a script calls to the static binding below; "__eq" is Lua's
		// equality metamethod name and is bound to Lua_Eq.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("LoadAtlas", new LuaCSFunction(LoadAtlas)),
			new LuaMethod("LoadCommon", new LuaCSFunction(LoadCommon)),
			new LuaMethod("LoadUITexture", new LuaCSFunction(LoadUITexture)),
			new LuaMethod("LoadUIEquipment", new LuaCSFunction(LoadUIEquipment)),
			new LuaMethod("LoadStoreyMap", new LuaCSFunction(LoadStoreyMap)),
			new LuaMethod("LoadScene", new LuaCSFunction(LoadScene)),
			new LuaMethod("LoadJsonFile", new LuaCSFunction(LoadJsonFile)),
			new LuaMethod("LoadCSVFileInJson", new LuaCSFunction(LoadCSVFileInJson)),
			new LuaMethod("LoadCSVFileInLua", new LuaCSFunction(LoadCSVFileInLua)),
			new LuaMethod("LoadTextFile", new LuaCSFunction(LoadTextFile)),
			new LuaMethod("CreateCharacter", new LuaCSFunction(CreateCharacter)),
			new LuaMethod("PreloadMonsters", new LuaCSFunction(PreloadMonsters)),
			new LuaMethod("PreloadPuppets", new LuaCSFunction(PreloadPuppets)),
			new LuaMethod("Unload", new LuaCSFunction(Unload)),
			new LuaMethod("New", new LuaCSFunction(_CreateResourceManager)),
			new LuaMethod("GetClassType", new LuaCSFunction(GetClassType)),
			new LuaMethod("__eq", new LuaCSFunction(Lua_Eq)),
		};

		// Instance gets a getter and a null setter, so it is read-only from Lua.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("Instance", get_Instance, null),
		};

		LuaScriptMgr.RegisterLib(L, "ResourceManager", typeof(ResourceManager), regs, fields, typeof(View));
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateResourceManager(IntPtr L)
	{
		// The manager is a component the framework adds; scripts use Instance.
		LuaDLL.luaL_error(L, "ResourceManager class does not have a constructor function");
		// In the Lua C API luaL_error does not return to its caller, so this return only completes
		// the method's signature.
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		LuaScriptMgr.PushObject(L, ResourceManager.Instance);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadAtlas(IntPtr L)
	{
		// Three slots: the manager at index 1, the atlas name at 2 and the Lua callback at 3; for
		// example ResourceManager.Instance:LoadAtlas("name", fn) fills all three.
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		// The returned Resource is pushed as the one result, and a script can pass that same
		// handle to Unload later.
		Resource o = obj.LoadAtlas(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadCommon(IntPtr L)
	{
		// The same three slots as LoadAtlas: manager, name, callback.
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		Resource o = obj.LoadCommon(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadUITexture(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		// One result is pushed, the Resource handle from the load.
		Resource o = obj.LoadUITexture(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadUIEquipment(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		Resource o = obj.LoadUIEquipment(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadStoreyMap(IntPtr L)
	{
		// Manager, map name and callback, as in the other name-and-callback loads.
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		Resource o = obj.LoadStoreyMap(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadScene(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		Resource o = obj.LoadScene(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadJsonFile(IntPtr L)
	{
		// These file loads return nothing, so their bindings push nothing and the Lua call yields
		// no values.
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		// Nothing is returned here; only the callback passed at index 3 is given to the manager.
		obj.LoadJsonFile(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadCSVFileInJson(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.LoadCSVFileInJson(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadCSVFileInLua(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.LoadCSVFileInLua(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadTextFile(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.LoadTextFile(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int CreateCharacter(IntPtr L)
	{
		// Five slots: the manager, a number, a string, a boolean and the callback.
		LuaScriptMgr.CheckArgsCount(L, 5);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		// Lua numbers arrive as floating point and the cast truncates toward zero, so 3.7 becomes
		// 3 and -3.7 becomes -3.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 5);
		Resource o = obj.CreateCharacter(arg0, arg1, arg2, arg3);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PreloadMonsters(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		Resource[] o = obj.PreloadMonsters(arg0);
		// The whole array goes back as one value, so the binding reports a single result.
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PreloadPuppets(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		Resource[] o = obj.PreloadPuppets(arg0);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Unload(IntPtr L)
	{
		// The count includes the manager at index 1: Instance:Unload(res) gives 2,
		// Instance:Unload(obj, true) gives 3.
		int count = LuaDLL.lua_gettop(L);

		// The overload is picked by the second argument: a Resource (force optional) or an
		// instance made from one (force given).
		if ((count == 2 || count == 3) && LuaScriptMgr.CheckTypes(L, 2, typeof(Resource)))
		{
			ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
			Resource arg0 = (Resource)LuaScriptMgr.GetNetObject(L, 2, typeof(Resource));
			// The force flag is false when the script omits it; it is read from index 3 only when
			// three arguments were passed.
			bool arg1 = count == 3 && LuaScriptMgr.GetBoolean(L, 3);
			obj.Unload(arg0, arg1);
			return 0;
		}
		else if (count == 3)
		{
			// Reached only with three arguments whose second is not a Resource, so it is read as a
			// Unity object and force must be given.
			ResourceManager obj = (ResourceManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ResourceManager");
			UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Object));
			bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
			obj.Unload(arg0, arg1);
			return 0;
		}
		else
		{
			// One argument, four or more, or two whose second is not a Resource match neither
			// form.
			LuaDLL.luaL_error(L, "invalid arguments to method: ResourceManager.Unload");
			return 0;
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Values that are not Unity objects become null through the "as" cast before they are
		// compared.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This is Unity's overloaded == for UnityEngine.Object, so a destroyed object compares
		// equal to null.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
