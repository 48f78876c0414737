/*
 * Exposes the static JSON helpers of SimpleJsonHelper to Lua scripts as a library table named
 * "SimpleJsonHelper". Register builds the name-to-function table and must run on a Lua state
 * before scripts call any of these names. Every wrapper follows the same path: it checks the
 * argument count, reads arguments from Lua stack positions 1 to 3 in call order, converts them to
 * JsonObject, JsonArray, string, LuaFunction or plain object, calls the matching helper, pushes at
 * most one result and returns how many values it pushed.
 */
using System;
using LuaInterface;

public class SimpleJsonHelperWrap {
	/// <summary>
	/// Cached type object that GetClassType hands back to Lua.
	/// </summary>
	private static Type classType = typeof(SimpleJsonHelper);

	public static void Register(IntPtr L) {
		// Each entry pairs a Lua-visible name with its wrapper; every name matches its helper
		// except "New", which maps to the constructor stub that raises an error.
		LuaMethod[] regs = new LuaMethod[] {
			new LuaMethod("NewJsonObject", NewJsonObject),
			new LuaMethod("ContainsKey", ContainsKey),
			new LuaMethod("GetEnumerator", GetEnumerator),
			new LuaMethod("MoveNext", MoveNext),
			new LuaMethod("ObjectPairs", ObjectPairs),
			new LuaMethod("ObjectValues", ObjectValues),
			new LuaMethod("ObjectEach", ObjectEach),
			new LuaMethod("ObjectMap", ObjectMap),
			new LuaMethod("ObjectReduce", ObjectReduce),
			new LuaMethod("NewJsonArray", NewJsonArray),
			new LuaMethod("ArrayFindIf", ArrayFindIf),
			new LuaMethod("ArrayRemove", ArrayRemove),
			new LuaMethod("ArrayInsert", ArrayInsert),
			new LuaMethod("ArrayRemoveIf", ArrayRemoveIf),
			new LuaMethod("ArrayEach", ArrayEach),
			new LuaMethod("ArrayAllOf", ArrayAllOf),
			new LuaMethod("ArrayAnyOf", ArrayAnyOf),
			new LuaMethod("ArrayIndexOf", ArrayIndexOf),
			new LuaMethod("ArrayMap", ArrayMap),
			new LuaMethod("ArrayReduce", ArrayReduce),
			new LuaMethod("ArraySortBy", ArraySortBy),
			new LuaMethod("New", _CreateSimpleJsonHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Unlike the singleton wrappers, no type, field list or base type is passed here, so only
		// this function table is registered.
		LuaScriptMgr.RegisterLib(L, "SimpleJsonHelper", regs);
	}

	/// <summary>
	/// The attribute marks the static method so it can be handed to native Lua as a callback under
	/// ahead-of-time compilation; every wrapper in this class carries it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateSimpleJsonHelper(IntPtr L) {
		// Calling SimpleJsonHelper.New from Lua always raises a Lua error with this message and
		// creates no instance.
		LuaDLL.luaL_error(L, "SimpleJsonHelper class does not have a constructor function");
		// Zero results; this return gives the method a value on every path after the error call.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L) {
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NewJsonObject(IntPtr L) {
		// No arguments are expected, so a call such as NewJsonObject(x) fails the count check
		// before any object is built.
		LuaScriptMgr.CheckArgsCount(L, 0);
		SimpleJson.JsonObject o = SimpleJsonHelper.NewJsonObject();
		// The object goes to Lua as a .NET reference, so a later ContainsKey(obj, "k") gets the
		// same instance back through GetNetObject at position 1.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ContainsKey(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Position 1 must hold a JsonObject; GetNetObject is given the expected type and the cast
		// reads the result as that type.
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		bool o = SimpleJsonHelper.ContainsKey(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetEnumerator(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		// The enumerator is typed as object, so it is pushed with PushVarObject and Lua holds it
		// only as an opaque value.
		object o = SimpleJsonHelper.GetEnumerator(arg0);
		LuaScriptMgr.PushVarObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoveNext(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// This expects the value returned by GetEnumerator, read back with GetVarObject because
		// its static type is object; the result is pushed as a Lua boolean.
		object arg0 = LuaScriptMgr.GetVarObject(L, 1);
		bool o = SimpleJsonHelper.MoveNext(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ObjectPairs(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		// The JsonArray built from the object's entries is pushed as one .NET reference, the same
		// way ObjectValues pushes its array.
		SimpleJson.JsonArray o = SimpleJsonHelper.ObjectPairs(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ObjectValues(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		SimpleJson.JsonArray o = SimpleJsonHelper.ObjectValues(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ObjectEach(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		// Position 2 is read as a Lua function and passed to the helper as is; nothing is pushed,
		// so the Lua call returns no values.
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		SimpleJsonHelper.ObjectEach(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ObjectMap(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		SimpleJson.JsonArray o = SimpleJsonHelper.ObjectMap(arg0,arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ObjectReduce(IntPtr L) {
		// Reduce takes exactly three arguments in this order: the object, the initial value, then
		// the function.
		LuaScriptMgr.CheckArgsCount(L, 3);
		SimpleJson.JsonObject arg0 = (SimpleJson.JsonObject)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonObject)));
		// The initial accumulator may be any Lua value, such as the number 0 or a table, so it is
		// read as a plain object rather than a typed .NET object.
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		LuaInterface.LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 3);
		object o = SimpleJsonHelper.ObjectReduce(arg0,arg1,arg2);
		// The reduced value is pushed with PushVarObject because its static type is object.
		LuaScriptMgr.PushVarObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NewJsonArray(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 0);
		SimpleJson.JsonArray o = SimpleJsonHelper.NewJsonArray();
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayFindIf(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The array wrappers mirror the object ones but require a JsonArray at position 1.
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		// The match is typed as JsonObject and pushed as a .NET reference.
		SimpleJson.JsonObject o = SimpleJsonHelper.ArrayFindIf(arg0,arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayRemove(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		// The element is read as a plain object so a number, string or .NET object can all be
		// passed; no result is pushed.
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		SimpleJsonHelper.ArrayRemove(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayInsert(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		// As with ArrayRemove, the value is read untyped and the Lua call returns nothing.
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		SimpleJsonHelper.ArrayInsert(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayRemoveIf(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		SimpleJsonHelper.ArrayRemoveIf(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayEach(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		SimpleJsonHelper.ArrayEach(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayAllOf(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		// The helper's boolean is pushed as a Lua boolean; ArrayAnyOf does the same.
		bool o = SimpleJsonHelper.ArrayAllOf(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayAnyOf(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		bool o = SimpleJsonHelper.ArrayAnyOf(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayIndexOf(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		// The int index is pushed as a Lua number.
		int o = SimpleJsonHelper.ArrayIndexOf(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayMap(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		SimpleJson.JsonArray o = SimpleJsonHelper.ArrayMap(arg0,arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArrayReduce(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 3);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		LuaInterface.LuaFunction arg2 = LuaScriptMgr.GetLuaFunction(L, 3);
		// As in ObjectReduce, the accumulator goes in untyped at position 2 and the result comes
		// back through PushVarObject.
		object o = SimpleJsonHelper.ArrayReduce(arg0,arg1,arg2);
		LuaScriptMgr.PushVarObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ArraySortBy(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		SimpleJson.JsonArray arg0 = (SimpleJson.JsonArray)(LuaScriptMgr.GetNetObject(L, 1, typeof(SimpleJson.JsonArray)));
		LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		// No value is pushed; the caller keeps its own reference to the same array object it
		// passed in.
		SimpleJsonHelper.ArraySortBy(arg0,arg1);
		return 0;
	}
}
