/*
 * Exposes PomeloClientManager to Lua through LuaScriptMgr: Register builds a table of method
 * callbacks and three field accessors, then registers them under the name "PomeloClientManager"
 * with View as the base type. Each callback reads its arguments from the Lua stack by position,
 * with the manager instance at index 1. It then calls the matching manager method, pushes any
 * result, and returns the number of values it pushed. Disconnect, Request and RegisterNetEvent
 * choose an overload by argument count and, for four arguments, by testing the argument types in
 * order. Lua functions given as handlers are either passed on as LuaFunction or wrapped in a C#
 * delegate that calls back into Lua.
 */
using System;
using LuaInterface;

public class PomeloClientManagerWrap
{
	/// <summary>
	/// Cached Type object that GetClassType hands back to Lua, so the typeof lookup is not repeated
	/// on every call.
	/// </summary>
	static Type classType = typeof(PomeloClientManager);

	public static void Register(IntPtr L)
	{
		// Maps each Lua-visible name to its callback. "New" points at a callback that only raises
		// an error, and "__eq" supplies the equality metamethod for instances.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("NewClient", NewClient),
			new LuaMethod("InitProtos", InitProtos),
			new LuaMethod("Connect", Connect),
			new LuaMethod("Disconnect", Disconnect),
			new LuaMethod("Request", Request),
			new LuaMethod("Notify", Notify),
			new LuaMethod("RegisterNetEvent", RegisterNetEvent),
			new LuaMethod("UnregisterNetEvent", UnregisterNetEvent),
			new LuaMethod("CopyEventManager", CopyEventManager),
			new LuaMethod("ReSendReqCache", ReSendReqCache),
			new LuaMethod("SetMainClient", SetMainClient),
			new LuaMethod("SetReplicatorClient", SetReplicatorClient),
			new LuaMethod("SetReplicatorClientTcp", SetReplicatorClientTcp),
			new LuaMethod("New", _CreatePomeloClientManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each entry pairs a getter and a setter, so reads and writes of these member names from
		// Lua go through the accessors below.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("pomeloClient", get_pomeloClient, set_pomeloClient),
			new LuaField("replicatorClient", get_replicatorClient, set_replicatorClient),
			new LuaField("replicatorClientTcp", get_replicatorClientTcp, set_replicatorClientTcp),
		};

		// View is passed as the base type for this registration, next to the method and field
		// tables.
		LuaScriptMgr.RegisterLib(L, "PomeloClientManager", typeof(PomeloClientManager), regs, fields, typeof(View));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatePomeloClientManager(IntPtr L)
	{
		// Lua has no way to create a manager. luaL_error raises a Lua error and does not return,
		// so the return below only satisfies the compiler.
		LuaDLL.luaL_error(L, "PomeloClientManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_pomeloClient(IntPtr L)
	{
		// Index 1 is the value being indexed. A null result means it is not a manager: a Lua table
		// gets the "unknown member" message and any other value gets the nil-index message.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		PomeloClientManager obj = (PomeloClientManager)o;

		if (obj == null)
		{
			LuaTypes argType = LuaDLL.lua_type(L, 1);

			if (argType == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name pomeloClient");
			else
				LuaDLL.luaL_error(L, "attempt to index pomeloClient on a nil value");
		}

		// This line is reached only with a non-null obj, because luaL_error above never returns.
		LuaScriptMgr.PushObject(L, obj.pomeloClient);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_replicatorClient(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		PomeloClientManager obj = (PomeloClientManager)o;

		if (obj == null)
		{
			LuaTypes argType = LuaDLL.lua_type(L, 1);

			if (argType == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name replicatorClient");
			else
				LuaDLL.luaL_error(L, "attempt to index replicatorClient on a nil value");
		}

		LuaScriptMgr.PushObject(L, obj.replicatorClient);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_replicatorClientTcp(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		PomeloClientManager obj = (PomeloClientManager)o;

		if (obj == null)
		{
			LuaTypes argType = LuaDLL.lua_type(L, 1);

			if (argType == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name replicatorClientTcp");
			else
				LuaDLL.luaL_error(L, "attempt to index replicatorClientTcp on a nil value");
		}

		LuaScriptMgr.PushObject(L, obj.replicatorClientTcp);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_pomeloClient(IntPtr L)
	{
		// The setters share the getters' null check. The new value is read from stack index 3, not
		// from index 2.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		PomeloClientManager obj = (PomeloClientManager)o;

		if (obj == null)
		{
			LuaTypes argType = LuaDLL.lua_type(L, 1);

			if (argType == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name pomeloClient");
			else
				LuaDLL.luaL_error(L, "attempt to index pomeloClient on a nil value");
		}

		// GetNetObject converts the Lua value at index 3 to a PomeloClient before it is stored on
		// the instance.
		obj.pomeloClient = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 3, typeof(Pomelo.DotNetClient.PomeloClient));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_replicatorClient(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		PomeloClientManager obj = (PomeloClientManager)o;

		if (obj == null)
		{
			LuaTypes argType = LuaDLL.lua_type(L, 1);

			if (argType == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name replicatorClient");
			else
				LuaDLL.luaL_error(L, "attempt to index replicatorClient on a nil value");
		}

		obj.replicatorClient = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 3, typeof(Pomelo.DotNetClient.PomeloClient));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_replicatorClientTcp(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		PomeloClientManager obj = (PomeloClientManager)o;

		if (obj == null)
		{
			LuaTypes argType = LuaDLL.lua_type(L, 1);

			if (argType == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name replicatorClientTcp");
			else
				LuaDLL.luaL_error(L, "attempt to index replicatorClientTcp on a nil value");
		}

		obj.replicatorClientTcp = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 3, typeof(Pomelo.DotNetClient.PomeloClient));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NewClient(IntPtr L)
	{
		// Requires exactly four stack values: self, a string, a boolean and a Lua function. The
		// PomeloClient created by the manager is pushed back as the single result.
		LuaScriptMgr.CheckArgsCount(L, 4);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 2);
		System.Boolean arg1 = LuaScriptMgr.GetBoolean(L, 3);
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 4);
		Pomelo.DotNetClient.PomeloClient o = obj.NewClient(arg0,arg1,arg2);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitProtos(IntPtr L)
	{
		// Requires three values: self, a PomeloClient and a boolean. Nothing is returned to Lua.
		LuaScriptMgr.CheckArgsCount(L, 3);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		System.Boolean arg1 = LuaScriptMgr.GetBoolean(L, 3);
		obj.InitProtos(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Connect(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		// The manager's int result is pushed back to Lua as a number.
		System.Int32 o = obj.Connect(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Disconnect(IntPtr L)
	{
		// The argument count selects the overload. With only self, the parameterless Disconnect is
		// called; with self plus a client, only that client is passed on.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			obj.Disconnect();
			return 0;
		}
		else if (count == 2)
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
			obj.Disconnect(arg0);
			return 0;
		}
		else
		{
			// Any other count is an error, and the return after this branch is never reached.
			LuaDLL.luaL_error(L, "invalid arguments to method: PomeloClientManager.Disconnect");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Request(IntPtr L)
	{
		// Three call shapes are accepted. The first two take four values whose last is a
		// delegate-compatible value or a Lua function. The third takes five values that put an
		// explicit client before the route. The delegate test runs first, so a fourth argument
		// that passes both type checks takes the first branch.
		int count = LuaDLL.lua_gettop(L);

		if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(PomeloClientManager), typeof(System.String), typeof(SimpleJson.JsonObject), typeof(Action<SimpleJson.JsonObject, System.UInt32>)))
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			System.String arg0 = LuaScriptMgr.GetString(L, 2);
			SimpleJson.JsonObject arg1 = (SimpleJson.JsonObject)LuaScriptMgr.GetLuaObject(L, 3);
			Action<SimpleJson.JsonObject, System.UInt32> arg2 = null;
			// A fourth argument that is not a raw Lua function is treated as an existing C#
			// delegate and cast directly. A raw Lua function is wrapped instead.
			LuaTypes funcType4 = LuaDLL.lua_type(L, 4);

            if (funcType4 != LuaTypes.LUA_TFUNCTION)
            {
				arg2 = (Action<SimpleJson.JsonObject, System.UInt32>)LuaScriptMgr.GetLuaObject(L, 4);
			}
			else
			{				
				LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
				// The wrapper records the stack top, pushes the JsonObject and the UInt32, and
				// calls the Lua function with those 2 arguments. EndPCall then restores the stack.
				// The wrapper captures L from this call and uses it whenever the delegate fires.
				arg2 = (param0,param1) => 
				{
					int top = func.BeginPCall();
					LuaScriptMgr.PushObject(L, param0);
					LuaScriptMgr.Push(L, param1);
					func.PCall(top, 2);
					func.EndPCall(top);
				};
			}

			obj.Request(arg0,arg1,arg2);
			return 0;
		}
		else if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(PomeloClientManager), typeof(System.String), typeof(SimpleJson.JsonObject), typeof(LuaFunction)))
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			System.String arg0 = LuaScriptMgr.GetString(L, 2);
			SimpleJson.JsonObject arg1 = (SimpleJson.JsonObject)LuaScriptMgr.GetLuaObject(L, 3);
			LuaFunction arg2 = LuaScriptMgr.ToLuaFunction(L, 4);
			obj.Request(arg0,arg1,arg2);
			return 0;
		}
		else if (count == 5)
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
			System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
			SimpleJson.JsonObject arg2 = (SimpleJson.JsonObject)LuaScriptMgr.GetNetObject(L, 4, typeof(SimpleJson.JsonObject));
			LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 5);
			obj.Request(arg0,arg1,arg2,arg3);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: PomeloClientManager.Request");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Notify(IntPtr L)
	{
		// Requires four values: self, client, string and JsonObject. No callback is taken and
		// nothing is returned to Lua.
		LuaScriptMgr.CheckArgsCount(L, 4);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
		SimpleJson.JsonObject arg2 = (SimpleJson.JsonObject)LuaScriptMgr.GetNetObject(L, 4, typeof(SimpleJson.JsonObject));
		obj.Notify(arg0,arg1,arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterNetEvent(IntPtr L)
	{
		// Uses the same two four-argument shapes as Request, except that index 2 holds a client
		// and the string moves to index 3. The int returned by the manager is pushed back to Lua.
		// Any other count or type combination raises an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(PomeloClientManager), typeof(Pomelo.DotNetClient.PomeloClient), typeof(System.String), typeof(Action<SimpleJson.JsonObject, System.UInt32>)))
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetLuaObject(L, 2);
			System.String arg1 = LuaScriptMgr.GetString(L, 3);
			Action<SimpleJson.JsonObject, System.UInt32> arg2 = null;
			LuaTypes funcType4 = LuaDLL.lua_type(L, 4);

            if (funcType4 != LuaTypes.LUA_TFUNCTION)
            {
				arg2 = (Action<SimpleJson.JsonObject, System.UInt32>)LuaScriptMgr.GetLuaObject(L, 4);
			}
			else
			{				
				LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
				arg2 = (param0,param1) => 
				{
					int top = func.BeginPCall();
					LuaScriptMgr.PushObject(L, param0);
					LuaScriptMgr.Push(L, param1);
					func.PCall(top, 2);
					func.EndPCall(top);
				};
			}

			System.Int32 o = obj.RegisterNetEvent(arg0,arg1,arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(PomeloClientManager), typeof(Pomelo.DotNetClient.PomeloClient), typeof(System.String), typeof(LuaFunction)))
		{
			PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
			Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetLuaObject(L, 2);
			System.String arg1 = LuaScriptMgr.GetString(L, 3);
			LuaFunction arg2 = LuaScriptMgr.ToLuaFunction(L, 4);
			System.Int32 o = obj.RegisterNetEvent(arg0,arg1,arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: PomeloClientManager.RegisterNetEvent");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UnregisterNetEvent(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
		// The Lua number is truncated by the int cast, so 3.7 becomes 3.
		System.Int32 arg2 = (int)LuaScriptMgr.GetNumber(L, 4);
		obj.UnregisterNetEvent(arg0,arg1,arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CopyEventManager(IntPtr L)
	{
		// Both clients are passed to the manager in stack order, index 2 first and then index 3.
		LuaScriptMgr.CheckArgsCount(L, 3);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		Pomelo.DotNetClient.PomeloClient arg1 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 3, typeof(Pomelo.DotNetClient.PomeloClient));
		obj.CopyEventManager(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReSendReqCache(IntPtr L)
	{
		// Same argument layout as CopyEventManager: two clients at indexes 2 and 3, with no result
		// returned to Lua.
		LuaScriptMgr.CheckArgsCount(L, 3);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		Pomelo.DotNetClient.PomeloClient arg1 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 3, typeof(Pomelo.DotNetClient.PomeloClient));
		obj.ReSendReqCache(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetMainClient(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Requires self and a client. The manager's int result is returned to Lua.
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		System.Int32 o = obj.SetMainClient(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetReplicatorClient(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		// The number at index 3 is cast to int, which drops any fractional part, before the
		// manager call. The int result is returned to Lua.
		System.Int32 arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		System.Int32 o = obj.SetReplicatorClient(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetReplicatorClientTcp(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		PomeloClientManager obj = (PomeloClientManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PomeloClientManager");
		Pomelo.DotNetClient.PomeloClient arg0 = (Pomelo.DotNetClient.PomeloClient)LuaScriptMgr.GetNetObject(L, 2, typeof(Pomelo.DotNetClient.PomeloClient));
		// Same truncating cast and layout as SetReplicatorClient, but the call goes to the
		// manager's Tcp variant.
		System.Int32 arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		System.Int32 o = obj.SetReplicatorClientTcp(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Each side is converted with "as". Any value that is not a UnityEngine.Object becomes
		// null, so two such values compare equal. The comparison uses UnityEngine.Object's ==
		// operator, which treats a destroyed object as equal to null.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
