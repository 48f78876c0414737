/*
 * Exposes the static helpers of UtilEx to Lua scripts through LuaInterface. Register builds a
 * table of Lua names paired with C# callbacks, plus one getter/setter pair for INVALID_POS, and
 * hands both to LuaScriptMgr.RegisterLib. Every callback follows the same protocol: validate or
 * read the Lua argument count, convert the 1-based stack slots to C# values, call the UtilEx
 * method of the same name, push any result, and return how many values it pushed. IsValid,
 * UnzipFile and ClearDirectory stand for several C# overloads and pick one by argument count, and
 * IsValid also by the runtime type of its argument. Register must run on a Lua state before
 * scripts there can reach UtilEx.
 */
using System;
using LuaInterface;

public class UtilExWrap
{
	/// <summary>
	/// Cached once per class and returned unchanged by GetClassType.
	/// </summary>
	static Type classType = typeof(UtilEx);

	public static void Register(IntPtr L)
	{
		// Each string is the key Lua code uses, so the spellings here, including IsNumberic, are
		// part of the script-facing contract. "New" maps to a callback that only raises an error,
		// so UtilEx cannot be constructed from Lua.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("IsInteger", IsInteger),
			new LuaMethod("IsFloat", IsFloat),
			new LuaMethod("IsNumberic", IsNumberic),
			new LuaMethod("IsValid", IsValid),
			new LuaMethod("ParseVector3", ParseVector3),
			new LuaMethod("FormatVector3", FormatVector3),
			new LuaMethod("CloneComponent", CloneComponent),
			new LuaMethod("IsValidScale", IsValidScale),
			new LuaMethod("FindCharacter", FindCharacter),
			new LuaMethod("FindOpponentToLock", FindOpponentToLock),
            new LuaMethod("GetFloatingPivot", GetFloatingPivot),
            new LuaMethod("ResetFloatingPivot", ResetFloatingPivot),
            new LuaMethod("GetInteractiveCollider", GetInteractiveCollider),
            new LuaMethod("GetColliderHeight", GetColliderHeight),
            new LuaMethod("IsInFrontOf", IsInFrontOf),
            new LuaMethod("IsInBackOf", IsInBackOf),
            new LuaMethod("FindState", FindState),
			new LuaMethod("PrintJsonObject", PrintJsonObject),
			new LuaMethod("DumpLuaStack", DumpLuaStack),
			new LuaMethod("NewLuaTable", NewLuaTable),
			new LuaMethod("CombineUrl", CombineUrl),
			new LuaMethod("CompressFileLZMA", CompressFileLZMA),
			new LuaMethod("DecompressFileLZMA", DecompressFileLZMA),
			new LuaMethod("ZipFolder", ZipFolder),
			new LuaMethod("SevenZipFolder", SevenZipFolder),
			new LuaMethod("ZipFile", ZipFile),
			new LuaMethod("UnzipFile", UnzipFile),
			new LuaMethod("DecompressBuffer", DecompressBuffer),
			new LuaMethod("Entry2Buffer", Entry2Buffer),
			new LuaMethod("ClearDirectory", ClearDirectory),
			new LuaMethod("MD5File", MD5File),
			new LuaMethod("HumanReadableFilesize", HumanReadableFilesize),
			new LuaMethod("GetNowTimeStamp", GetNowTimeStamp),
			new LuaMethod("GetTimeStampUrlFormat", GetTimeStampUrlFormat),
			new LuaMethod("New", _CreateUtilEx),
			new LuaMethod("GetClassType", GetClassType),
		};

		// INVALID_POS is the only field exposed, and it is both readable and writable from Lua.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("INVALID_POS", get_INVALID_POS, set_INVALID_POS),
		};

		// Publishes everything under the Lua name "UtilEx", using typeof(UtilEx) as the bound C#
		// type.
		LuaScriptMgr.RegisterLib(L, "UtilEx", typeof(UtilEx), regs, fields, null);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUtilEx(IntPtr L)
	{
		// In standard Lua, luaL_error raises the error by unwinding the stack and does not come
		// back, so the return below is there for the C# compiler.
		LuaDLL.luaL_error(L, "UtilEx class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Pushes the System.Type object itself, not an instance, and reports one result.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_INVALID_POS(IntPtr L)
	{
		// Reads the static field on every access, so Lua sees any change made on the C# side.
		LuaScriptMgr.Push(L, UtilEx.INVALID_POS);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_INVALID_POS(IntPtr L)
	{
		// Slot 3 holds the new value because an assignment reaches the setter with the stack as
		// table, key, value. Reading slot 1 or 2 here would take the table or the key name
		// instead.
		UtilEx.INVALID_POS = LuaScriptMgr.GetVector3(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsInteger(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The argument must arrive as a boxed .NET value and is passed to UtilEx still boxed. The
		// cast fails if the slot holds a reference type.
		ValueType arg0 = (ValueType)LuaScriptMgr.GetNetObject(L, 1, typeof(ValueType));
		bool o = UtilEx.IsInteger(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsFloat(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		ValueType arg0 = (ValueType)LuaScriptMgr.GetNetObject(L, 1, typeof(ValueType));
		bool o = UtilEx.IsFloat(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsNumberic(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Unlike IsInteger and IsFloat, this takes any Lua value as a plain object with no
		// ValueType cast, so strings and tables reach UtilEx too.
		object arg0 = LuaScriptMgr.GetVarObject(L, 1);
		bool o = UtilEx.IsNumberic(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsValid(IntPtr L)
	{
		// Checks run in the order written and the first match wins. An object that satisfies more
		// than one type goes to the earliest branch, so reordering changes which UtilEx.IsValid
		// overload runs.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1 && LuaScriptMgr.CheckTypes(L, 1, typeof(UnityEngine.Collider)))
		{
			UnityEngine.Collider arg0 = (UnityEngine.Collider)LuaScriptMgr.GetLuaObject(L, 1);
			bool o = UtilEx.IsValid(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 1 && LuaScriptMgr.CheckTypes(L, 1, typeof(UnityEngine.Behaviour)))
		{
			UnityEngine.Behaviour arg0 = (UnityEngine.Behaviour)LuaScriptMgr.GetLuaObject(L, 1);
			bool o = UtilEx.IsValid(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 1 && LuaScriptMgr.CheckTypes(L, 1, typeof(UnityEngine.GameObject)))
		{
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetLuaObject(L, 1);
			bool o = UtilEx.IsValid(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 1 && LuaScriptMgr.CheckTypes(L, 1, typeof(FightableCharacter)))
		{
			FightableCharacter arg0 = (FightableCharacter)LuaScriptMgr.GetLuaObject(L, 1);
			bool o = UtilEx.IsValid(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 1 && LuaScriptMgr.CheckTypes(L, 1, typeof(UnityEngine.Transform)))
		{
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetLuaObject(L, 1);
			bool o = UtilEx.IsValid(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			// Reached when there is not exactly one argument or its type matches none of the five
			// listed.
			LuaDLL.luaL_error(L, "invalid arguments to method: UtilEx.IsValid");
		}

		// Reached only if luaL_error returns; every successful branch has already returned 1.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ParseVector3(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The string goes to UtilEx unchanged, and the parsed vector is pushed back as a Lua
		// value.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		UnityEngine.Vector3 o = UtilEx.ParseVector3(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FormatVector3(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Vector3 arg0 = LuaScriptMgr.GetVector3(L, 1);
		string o = UtilEx.FormatVector3(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CloneComponent(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 is the component to copy and slot 2 is the GameObject that receives it. The
		// pushed result is whatever component UtilEx returns.
		UnityEngine.Component arg0 = (UnityEngine.Component)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Component));
		UnityEngine.GameObject arg1 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		UnityEngine.Component o = UtilEx.CloneComponent(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsValidScale(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Vector3 arg0 = LuaScriptMgr.GetVector3(L, 1);
		bool o = UtilEx.IsValidScale(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		// The list must be a .NET List object held by Lua, for example one obtained from C#. A
		// plain Lua table does not convert to this type.
		System.Collections.Generic.List<FightableCharacter> arg0 = (System.Collections.Generic.List<FightableCharacter>)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Generic.List<FightableCharacter>));
		UnityEngine.Vector3 arg1 = LuaScriptMgr.GetVector3(L, 2);
		// The Lua number is a double narrowed to float, so very precise values lose digits.
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
		// Read as a .NET object, so Lua must pass the boxed enum value itself rather than a bare
		// number.
		CharacterFindMode arg3 = (CharacterFindMode)LuaScriptMgr.GetNetObject(L, 4, typeof(CharacterFindMode));
		FightableCharacter o = UtilEx.FindCharacter(arg0, arg1, arg2, arg3);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindOpponentToLock(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		System.Collections.Generic.List<FightableCharacter> arg0 = (System.Collections.Generic.List<FightableCharacter>)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Generic.List<FightableCharacter>));
		UnityEngine.Vector3 arg1 = LuaScriptMgr.GetVector3(L, 2);
		UnityEngine.Vector3 arg2 = LuaScriptMgr.GetVector3(L, 3);
		// Same rule as the list: the lock settings must be an existing AutoLockInfo object, not a
		// Lua table.
		AutoLockInfo arg3 = (AutoLockInfo)LuaScriptMgr.GetNetObject(L, 4, typeof(AutoLockInfo));
		FightableCharacter o = UtilEx.FindOpponentToLock(arg0, arg1, arg2, arg3);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetFloatingPivot(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 3);
        UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
        // Slot 2 is a string and slot 3 a float; both are passed with the Transform to UtilEx.
        string arg1 = LuaScriptMgr.GetLuaString(L, 2);
        float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
        UnityEngine.Transform o = UtilEx.GetFloatingPivot(arg0, arg1, arg2);
        LuaScriptMgr.Push(L, o);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ResetFloatingPivot(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
        float arg1 = (float)LuaScriptMgr.GetNumber(L, 2);
        // Pushes nothing and returns 0, so the Lua call yields no values.
        UtilEx.ResetFloatingPivot(arg0, arg1);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetInteractiveCollider(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        // Passes the GameObject on and pushes back the Collider that UtilEx chooses.
        UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
        UnityEngine.Collider o = UtilEx.GetInteractiveCollider(arg0);
        LuaScriptMgr.Push(L, o);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetColliderHeight(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        // The float height UtilEx computes for the collider is pushed back as a Lua number.
        UnityEngine.Collider arg0 = (UnityEngine.Collider)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Collider));
        float o = UtilEx.GetColliderHeight(arg0);
        LuaScriptMgr.Push(L, o);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IsInFrontOf(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 3);
        UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
        // Argument order matters: slot 1 and slot 2 are different roles, and swapping them asks
        // the opposite question. Slot 3 is narrowed from double to float.
        UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
        float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
        bool o = UtilEx.IsInFrontOf(arg0, arg1, arg2);
        LuaScriptMgr.Push(L, o);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IsInBackOf(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 3);
        UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
        // Same argument layout and conversions as IsInFrontOf.
        UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
        float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
        bool o = UtilEx.IsInBackOf(arg0, arg1, arg2);
        LuaScriptMgr.Push(L, o);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int FindState(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        // The state list must be a .NET List of AIBehavior.BaseState, and slot 2 is the string to
        // look up.
        System.Collections.Generic.List<AIBehavior.BaseState> arg0 = (System.Collections.Generic.List<AIBehavior.BaseState>)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Generic.List<AIBehavior.BaseState>));
        string arg1 = LuaScriptMgr.GetLuaString(L, 2);
        AIBehavior.BaseState o = UtilEx.FindState(arg0, arg1);
        LuaScriptMgr.Push(L, o);
        return 1;
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PrintJsonObject(IntPtr L)
	{
        LuaScriptMgr.CheckArgsCount(L, 2);
        string arg0 = LuaScriptMgr.GetLuaString(L, 1);
        // Slot 1 is a string and slot 2 must be a SimpleJson.JsonObject instance. Nothing is
        // returned to Lua.
        SimpleJson.JsonObject arg1 = (SimpleJson.JsonObject)LuaScriptMgr.GetNetObject(L, 2, typeof(SimpleJson.JsonObject));
        UtilEx.PrintJsonObject(arg0, arg1);
        return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DumpLuaStack(IntPtr L)
	{
		// The call must have no arguments; the dump is produced on the C# side and returned as one
		// string.
		LuaScriptMgr.CheckArgsCount(L, 0);
		string o = UtilEx.DumpLuaStack();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NewLuaTable(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The (int) casts truncate toward zero, so passing 3.9 and -2.7 sends 3 and -2 to
		// UtilEx.NewLuaTable.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		LuaInterface.LuaTable o = UtilEx.NewLuaTable(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CombineUrl(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		// Variadic: every slot from 1 to the stack top is read as a string. A call with no
		// arguments gives an empty array, with no count check.
		string[] arg0 = LuaScriptMgr.GetParamsString(L, 1, count);
		string o = UtilEx.CombineUrl(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CompressFileLZMA(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Takes exactly two path strings in the order UtilEx.CompressFileLZMA declares them and
		// returns nothing to Lua.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UtilEx.CompressFileLZMA(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DecompressFileLZMA(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same two-string layout as CompressFileLZMA, passed through in order.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UtilEx.DecompressFileLZMA(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ZipFolder(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Both strings go to UtilEx in the order given. Any failure surfaces from UtilEx, because
		// no result is pushed.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UtilEx.ZipFolder(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SevenZipFolder(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same layout as ZipFolder, but it calls a separate UtilEx method.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UtilEx.SevenZipFolder(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ZipFile(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Two strings in, nothing returned, matching the other archive helpers.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UtilEx.ZipFile(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UnzipFile(IntPtr L)
	{
		// Only 2, 3 or 5 arguments are accepted. A call with 4 arguments, or any other count,
		// falls through to the error branch.
		int count = LuaDLL.lua_gettop(L);

		if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			int o = UtilEx.UnzipFile(arg0, arg1);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 3)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			// The third argument is a Lua array converted element by element into int[].
			int[] arg2 = LuaScriptMgr.GetArrayNumber<int>(L, 3);
			int o = UtilEx.UnzipFile(arg0, arg1, arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 5)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			int[] arg2 = LuaScriptMgr.GetArrayNumber<int>(L, 3);
			// The 5-argument form adds a byte array in slot 4 and a second int array in slot 5.
			// Each UnzipFile form pushes the int result of its overload.
			byte[] arg3 = LuaScriptMgr.GetArrayNumber<byte>(L, 4);
			int[] arg4 = LuaScriptMgr.GetArrayNumber<int>(L, 5);
			int o = UtilEx.UnzipFile(arg0, arg1, arg2, arg3, arg4);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: UtilEx.UnzipFile");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DecompressBuffer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua array is copied into a byte[] before the call. The output goes back through
		// PushArray rather than Push, so it arrives as an array object.
		byte[] arg0 = LuaScriptMgr.GetArrayNumber<byte>(L, 1);
		byte[] o = UtilEx.DecompressBuffer(arg0);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Entry2Buffer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// Two strings go in, and the returned byte[] is pushed as an array, like DecompressBuffer.
		byte[] o = UtilEx.Entry2Buffer(arg0, arg1);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearDirectory(IntPtr L)
	{
		// One argument selects the single-path overload; two add a .NET List<string> that must
		// already exist as a C# object. Any other count raises a Lua error.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			UtilEx.ClearDirectory(arg0);
			return 0;
		}
		else if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			System.Collections.Generic.List<string> arg1 = (System.Collections.Generic.List<string>)LuaScriptMgr.GetNetObject(L, 2, typeof(System.Collections.Generic.List<string>));
			UtilEx.ClearDirectory(arg0, arg1);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: UtilEx.ClearDirectory");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MD5File(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Takes one path string and pushes back the string UtilEx returns.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = UtilEx.MD5File(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HumanReadableFilesize(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// This double is not narrowed, unlike the float arguments elsewhere, so large byte counts
		// keep full precision.
		double arg0 = LuaScriptMgr.GetNumber(L, 1);
		string o = UtilEx.HumanReadableFilesize(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetNowTimeStamp(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// The timestamp comes back as an int and is pushed as a Lua number.
		int o = UtilEx.GetNowTimeStamp();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTimeStampUrlFormat(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Takes one string argument and returns the string UtilEx builds from it.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = UtilEx.GetTimeStampUrlFormat(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
