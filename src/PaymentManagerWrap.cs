/*
 * Exposes PaymentManager to Lua scripts. Register passes a table of static callbacks to
 * LuaScriptMgr.RegisterLib under the name "PaymentManager", with MonoBehaviour as the base type.
 * Each callback reads its arguments from the Lua stack at L, calls the matching instance method,
 * and returns how many values it pushed back.
 */
using System;
using LuaInterface;

public class PaymentManagerWrap
{
	static Type classType = typeof(PaymentManager);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("RequestProductData", RequestProductData),
			new LuaMethod("BuyProduct", BuyProduct),
			new LuaMethod("New", _CreatePaymentManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "PaymentManager", typeof(PaymentManager), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatePaymentManager(IntPtr L)
	{
	    // New is registered, but any call raises a Lua error instead of creating an object.
	    LuaDLL.luaL_error(L, "PaymentManager class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RequestProductData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Stack index 1 is the receiver, so the two counted arguments include self, as in a colon
		// call.
		PaymentManager obj = (PaymentManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PaymentManager");
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 2);
		obj.RequestProductData(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int BuyProduct(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		PaymentManager obj = (PaymentManager)LuaScriptMgr.GetUnityObjectSelf(L, 1, "PaymentManager");
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 2);
		// The third argument must be a Lua function, which is handed to BuyProduct along with the
		// table.
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.BuyProduct(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The "as" cast yields null for any argument that is not a UnityEngine.Object, so two such
		// values compare equal.
		UnityEngine.Object arg0 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object arg1 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = arg0 == arg1;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
