/*
 * Exposes the static tracking calls of DataTrackHelper to Lua as a library named
 * "DataTrackHelper", so scripts can report accounts, levels, payments, item flows, sign-in, timed
 * events and pages. Register pairs each Lua name with a callback. Each tracking callback takes the
 * same path: check how many arguments are on the Lua stack, read them by position, convert numbers
 * to the C# parameter types, call the matching DataTrackHelper method and return 0 because nothing
 * is pushed back. Where DataTrackHelper has overloads, one Lua name serves them all, and the
 * callback picks the overload from the argument count and, for Event, also from the argument
 * types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class DataTrackHelperWrap
{
	/// <summary>
	/// GetClassType pushes this so scripts can obtain the System.Type of DataTrackHelper.
	/// </summary>
	private static Type classType = typeof(DataTrackHelper);

	public static void Register(IntPtr L)
	{
		// The string is the name scripts call, spelled as it stands, such as "CreateAcount";
		// changing it breaks every script that uses the old name.
		LuaMethod[] regs = new LuaMethod[]
		{
		    new LuaMethod("CreateAcount", CreateAcount),
		    new LuaMethod("StartLevel", StartLevel),
		    new LuaMethod("FinishLevel", FinishLevel),
		    new LuaMethod("FailLevel", FailLevel),
		    new LuaMethod("SetUserLevel", SetUserLevel),
		    new LuaMethod("Pay", Pay),
		    new LuaMethod("Buy", Buy),
		    new LuaMethod("Use", Use),
		    new LuaMethod("Bonus", Bonus),
		    new LuaMethod("OnPlayerInit", OnPlayerInit),
		    new LuaMethod("ProfileSignIn", ProfileSignIn),
		    new LuaMethod("ProfileSignOff", ProfileSignOff),
		    new LuaMethod("Event", Event),
		    new LuaMethod("EventBegin", EventBegin),
		    new LuaMethod("EventEnd", EventEnd),
		    new LuaMethod("EventBeginWithPrimarykeyAndAttributes", EventBeginWithPrimarykeyAndAttributes),
		    new LuaMethod("EventEndWithPrimarykey", EventEndWithPrimarykey),
		    new LuaMethod("PageBegin", PageBegin),
		    new LuaMethod("PageEnd", PageEnd),
		    new LuaMethod("EventWithArgs", EventWithArgs),
		    new LuaMethod("EventBeginWithKeyAndArgs", EventBeginWithKeyAndArgs),
		    new LuaMethod("EventEndWithKey", EventEndWithKey),
		    new LuaMethod("New", _CreateDataTrackHelper),
		    new LuaMethod("GetClassType", GetClassType),
		};

		// Left empty, so no fields or properties of DataTrackHelper are registered for Lua.
		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "DataTrackHelper", typeof(DataTrackHelper), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateDataTrackHelper(IntPtr L)
	{
		// Only a call with no arguments builds an instance; DataTrackHelper.New(1) or any other
		// argument count falls to the error branch.
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			DataTrackHelper obj = new DataTrackHelper();
			// The new object is pushed onto the Lua stack, and returning 1 makes it the result of
			// New.
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else 
		{
			// luaL_error raises a Lua error in the calling script; the return 0 only satisfies the
			// callback's int signature.
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.New");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	// Lua methods to bind to
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreateAcount(IntPtr L)
	{
		// Fixed-arity bindings check the argument count before reading any stack slot, and slot 1
		// is the first Lua argument.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string strGameServer = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.CreateAcount(strGameServer);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StartLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string level = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.StartLevel(level);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FinishLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string level = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.FinishLevel(level);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FailLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string level = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.FailLevel(level);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetUserLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Lua numbers arrive as double and the int cast truncates toward zero, so
		// SetUserLevel(7.9) reports level 7.
		int level = (int)LuaScriptMgr.GetNumber(L, 1);

		DataTrackHelper.SetUserLevel(level);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Pay(IntPtr L)
	{
		// Pay has two forms told apart only by count: 3 arguments (cash, coins, bonus) or 5 (cash,
		// coins, pay source, goods quantity, virtual currency amount); 4 or any other count raises
		// an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 3)
		{
			double cash = LuaScriptMgr.GetNumber(L, 1);
			// As with every int parameter here, the fractional part is dropped: 99.5 coins becomes
			// 99.
			int coins = (int)LuaScriptMgr.GetNumber(L, 2);
			double bonus = LuaScriptMgr.GetNumber(L, 3);
			DataTrackHelper.Pay(cash, coins, bonus);
			return 0;
		}
		else if (count == 5)
		{
			double cash = LuaScriptMgr.GetNumber(L, 1);
			int coins = (int)LuaScriptMgr.GetNumber(L, 2);
			// In the 5-argument form slot 3 is a string, so the meaning of slot 3 depends on the
			// count, whereas in the 3-argument form it holds bonus.
			string paySource = LuaScriptMgr.GetLuaString(L, 3);
			int goodsQuantity = (int)LuaScriptMgr.GetNumber(L, 4);
			double virtualCurrencyAmount = LuaScriptMgr.GetNumber(L, 5);
			DataTrackHelper.Pay(cash, coins, paySource, goodsQuantity, virtualCurrencyAmount);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.Pay");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Buy(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string goodsName = LuaScriptMgr.GetLuaString(L, 1);
		int num = (int)LuaScriptMgr.GetNumber(L, 2);
		double coins = LuaScriptMgr.GetNumber(L, 3);

		DataTrackHelper.Buy(goodsName, num, coins);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Use(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string goodsName = LuaScriptMgr.GetLuaString(L, 1);
		int num = (int)LuaScriptMgr.GetNumber(L, 2);
		double coins = LuaScriptMgr.GetNumber(L, 3);

		DataTrackHelper.Use(goodsName, num, coins);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Bonus(IntPtr L)
	{
		// Bonus also dispatches on count: 2 arguments give an amount and coins, 4 give goods name,
		// count, coins and an integer named driver; 3 arguments raise an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 2)
		{
			double virtualAmount = LuaScriptMgr.GetNumber(L, 1);
			int coins = (int)LuaScriptMgr.GetNumber(L, 2);
			DataTrackHelper.Bonus(virtualAmount, coins);
			return 0;
		}
		else if (count == 4)
		{
			string goodsName = LuaScriptMgr.GetLuaString(L, 1);
			int num = (int)LuaScriptMgr.GetNumber(L, 2);
			double coins = LuaScriptMgr.GetNumber(L, 3);
			int driver = (int)LuaScriptMgr.GetNumber(L, 4);
			DataTrackHelper.Bonus(goodsName, num, coins, driver);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.Bonus");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnPlayerInit(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string playerId = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.OnPlayerInit(playerId);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ProfileSignIn(IntPtr L)
	{
		// With one argument, slot 1 is the unique id; with two, the provider comes first and the
		// id second, so the id's slot depends on the count.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			string uniqueId = LuaScriptMgr.GetLuaString(L, 1);
			DataTrackHelper.ProfileSignIn(uniqueId);
			return 0;
		}
		else if (count == 2)
		{
			string provider = LuaScriptMgr.GetLuaString(L, 1);
			string uniqueId = LuaScriptMgr.GetLuaString(L, 2);
			DataTrackHelper.ProfileSignIn(provider, uniqueId);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.ProfileSignIn");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ProfileSignOff(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);

		DataTrackHelper.ProfileSignOff();

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Event(IntPtr L)
	{
		// Event accepts 1 argument, or 2 where the second is either a Dictionary<string, string>
		// object or a string; any other shape raises an error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			string eventId = LuaScriptMgr.GetLuaString(L, 1);
			DataTrackHelper.Event(eventId);
			return 0;
		}
		else if (count == 2 && LuaScriptMgr.CheckTypes(L, 1, typeof(string), typeof(Dictionary<string, string>)))
		{
			// The dictionary form is tested before the string form, and a second argument that
			// passes neither CheckTypes test falls through to the error branch.
			string eventId = LuaScriptMgr.GetString(L, 1);
			// The cast relies on the CheckTypes test above having confirmed that slot 2 holds a
			// Dictionary<string, string>.
			Dictionary<string, string> attributes = (Dictionary<string, string>)LuaScriptMgr.GetLuaObject(L, 2);
			DataTrackHelper.Event(eventId, attributes);
			return 0;
		}
		else if (count == 2 && LuaScriptMgr.CheckTypes(L, 1, typeof(string), typeof(string)))
		{
			string eventId = LuaScriptMgr.GetString(L, 1);
			string param = LuaScriptMgr.GetString(L, 2);
			DataTrackHelper.Event(eventId, param);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.Event");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventBegin(IntPtr L)
	{
		// One argument begins an event by id alone, and two add a unique id; EventEnd below
		// accepts the same two shapes.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			string eventId = LuaScriptMgr.GetLuaString(L, 1);
			DataTrackHelper.EventBegin(eventId);
			return 0;
		}
		else if (count == 2)
		{
			string eventId = LuaScriptMgr.GetLuaString(L, 1);
			string uniqueId = LuaScriptMgr.GetLuaString(L, 2);
			DataTrackHelper.EventBegin(eventId, uniqueId);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.EventBegin");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventEnd(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			string eventId = LuaScriptMgr.GetLuaString(L, 1);
			DataTrackHelper.EventEnd(eventId);
			return 0;
		}
		else if (count == 2)
		{
			string eventId = LuaScriptMgr.GetLuaString(L, 1);
			string uniqueId = LuaScriptMgr.GetLuaString(L, 2);
			DataTrackHelper.EventEnd(eventId, uniqueId);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DataTrackHelper.EventEnd");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventBeginWithPrimarykeyAndAttributes(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string eventId = LuaScriptMgr.GetLuaString(L, 1);
		string primarykeyId = LuaScriptMgr.GetLuaString(L, 2);
		// Unlike Event, no CheckTypes test runs first: slot 3 is fetched through GetNetObject with
		// the expected Dictionary type and then cast.
		Dictionary<string, string> attributes = (Dictionary<string, string>)LuaScriptMgr.GetNetObject(L, 3, typeof(Dictionary<string, string>));

		DataTrackHelper.EventBeginWithPrimarykeyAndAttributes(eventId, primarykeyId, attributes);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventEndWithPrimarykey(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string eventId = LuaScriptMgr.GetLuaString(L, 1);
		string primarykeyId = LuaScriptMgr.GetLuaString(L, 2);

		DataTrackHelper.EventEndWithPrimarykey(eventId, primarykeyId);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PageBegin(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string pageId = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.PageBegin(pageId);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PageEnd(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string pageId = LuaScriptMgr.GetLuaString(L, 1);

		DataTrackHelper.PageEnd(pageId);

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventWithArgs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string eventId = LuaScriptMgr.GetLuaString(L, 1);
		// Here the attributes arrive as a Lua table rather than a C# Dictionary, so scripts can
		// pass their own tables directly.
		LuaTable attributes = LuaScriptMgr.GetLuaTable(L, 2);
		DataTrackHelper.EventWithArgs(eventId, attributes);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventBeginWithKeyAndArgs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string eventId = LuaScriptMgr.GetLuaString(L, 1);
		string primarykeyId = LuaScriptMgr.GetLuaString(L, 2);
		LuaTable attributes = LuaScriptMgr.GetLuaTable(L, 3);

		// EventEndWithKey below takes the same first two arguments, the event id and primary key,
		// but no table.
		DataTrackHelper.EventBeginWithKeyAndArgs(eventId, primarykeyId, attributes);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EventEndWithKey(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string eventId = LuaScriptMgr.GetLuaString(L, 1);
		string primarykeyId = LuaScriptMgr.GetLuaString(L, 2);

		// Like every tracking binding, this returns 0 because it pushes nothing back to Lua.
		DataTrackHelper.EventEndWithKey(eventId, primarykeyId);

		return 0;
	}
}
