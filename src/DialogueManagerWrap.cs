/*
 * Exposes the static DialogueManager API to Lua scripts through uLua. Register installs a
 * "DialogueManager" library whose functions and fields map onto static members of DialogueManager.
 * Each exported function is a Lua C callback: it reads its arguments from the Lua stack, calls the
 * matching static method, pushes any result and returns how many values it pushed. Each of the
 * eight delegate fields has a getter that pushes the current static delegate and a setter that
 * accepts either a .NET delegate object or a Lua function, wrapping the latter in a closure that
 * calls back into Lua. Register must run on a state before any script uses these names.
 */
using System;
using LuaInterface;

public class DialogueManagerWrap
{
	/// <summary>
	/// Cached Type object returned by GetClassType, so the typeof lookup happens once when the
	/// class is initialized rather than on every call.
	/// </summary>
	static Type classType = typeof(DialogueManager);

	public static void Register(IntPtr L)
	{
		// Each entry binds a Lua-visible name to a callback; "New" is the name Lua scripts use to
		// construct an instance, backed by _CreateDialogueManager.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("ShowDialogue", ShowDialogue),
			new LuaMethod("CloseDialogue", CloseDialogue),
			new LuaMethod("IsDialogueTriggered", IsDialogueTriggered),
			new LuaMethod("OnDialogueFinished", OnDialogueFinished),
			new LuaMethod("ShowTip", ShowTip),
			new LuaMethod("OnTipFinished", OnTipFinished),
			new LuaMethod("CloseTip", CloseTip),
			new LuaMethod("IsTipTriggered", IsTipTriggered),
			new LuaMethod("InitDialogue3D", InitDialogue3D),
			new LuaMethod("GetDialogue3DData", GetDialogue3DData),
			new LuaMethod("New", _CreateDialogueManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Each field pairs a getter and a setter, so Lua reads and assignments of these names go
		// through the static delegate fields of DialogueManager.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("showDialogueAction", get_showDialogueAction, set_showDialogueAction),
			new LuaField("closeDialogueAction", get_closeDialogueAction, set_closeDialogueAction),
			new LuaField("isDialogueTriggeredAction", get_isDialogueTriggeredAction, set_isDialogueTriggeredAction),
			new LuaField("recordTriggeredDialogueAction", get_recordTriggeredDialogueAction, set_recordTriggeredDialogueAction),
			new LuaField("showTipAction", get_showTipAction, set_showTipAction),
			new LuaField("closeTipAction", get_closeTipAction, set_closeTipAction),
			new LuaField("isTipTriggeredAction", get_isTipTriggeredAction, set_isTipTriggeredAction),
			new LuaField("recordTriggeredTipAction", get_recordTriggeredTipAction, set_recordTriggeredTipAction),
		};
		// Registers both tables under the name "DialogueManager", with System.Object given as the
		// base type.
		LuaScriptMgr.RegisterLib(L, "DialogueManager", typeof(DialogueManager), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateDialogueManager(IntPtr L)
	{
		// lua_gettop gives the number of values on the stack, so zero means New was called with no
		// arguments.
		int count = LuaDLL.lua_gettop(L);

		// Only the parameterless constructor is exposed; any other argument count raises a Lua
		// error instead of creating an object.
		if (count == 0)
		{
			DialogueManager obj = new DialogueManager();
			LuaScriptMgr.PushObject(L, obj);
			// The new object is the single value left on the stack for the caller.
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: DialogueManager.New");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Takes no arguments and returns exactly one value, the cached Type.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_showDialogueAction(IntPtr L)
	{
		// Getters push whatever delegate is currently stored, including a closure installed
		// earlier from Lua through the matching setter.
		LuaScriptMgr.Push(L, DialogueManager.showDialogueAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_closeDialogueAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.closeDialogueAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isDialogueTriggeredAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.isDialogueTriggeredAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_recordTriggeredDialogueAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.recordTriggeredDialogueAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_showTipAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.showTipAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_closeTipAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.closeTipAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isTipTriggeredAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.isTipTriggeredAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_recordTriggeredTipAction(IntPtr L)
	{
		LuaScriptMgr.Push(L, DialogueManager.recordTriggeredTipAction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_showDialogueAction(IntPtr L)
	{
		// Slot 3 holds the assigned value, because a Lua field assignment passes the target and
		// the key first.
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 // Anything that is not a Lua function is converted as a .NET object and cast to
			 // DialogueDelegate, so a C# delegate already pushed to Lua can be stored back as it
			 // is.
			 DialogueManager.showDialogueAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			// A Lua function is wrapped in a C# closure so C# code can invoke it through the
			// ordinary delegate type.
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			// The closure captures both func and the state L from this setter call and reuses them
			// every time the delegate runs.
			DialogueManager.showDialogueAction = (param0) =>
			{
				// BeginPCall records the stack top, PCall(top, 1) runs the function with the one
				// argument pushed above that mark, and PopValues(top) collects its results before
				// EndPCall restores the stack.
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				// Only the first return value is used, cast to bool, so the Lua function is
				// expected to return a boolean; any further return values are ignored.
				return (System.Boolean)ret[0];
			};
		}

		// Setters push nothing, so they report zero results.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_closeDialogueAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 // Same conversion as the showDialogueAction setter: a .NET delegate is stored
			 // directly, and a Lua function is wrapped below.
			 DialogueManager.closeDialogueAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			DialogueManager.closeDialogueAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isDialogueTriggeredAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 DialogueManager.isDialogueTriggeredAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			// As with the other setters, assigning a new Lua function replaces the previous
			// closure entirely rather than adding to it.
			DialogueManager.isDialogueTriggeredAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_recordTriggeredDialogueAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 DialogueManager.recordTriggeredDialogueAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			DialogueManager.recordTriggeredDialogueAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_showTipAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 // Tip delegates share the DialogueDelegate type with the dialogue ones, so the same
			 // string-in, bool-out shape applies.
			 DialogueManager.showTipAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			DialogueManager.showTipAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_closeTipAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 DialogueManager.closeTipAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			DialogueManager.closeTipAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isTipTriggeredAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 DialogueManager.isTipTriggeredAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			DialogueManager.isTipTriggeredAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_recordTriggeredTipAction(IntPtr L)
	{
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 DialogueManager.recordTriggeredTipAction = (DialogueManager.DialogueDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(DialogueManager.DialogueDelegate));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			DialogueManager.recordTriggeredTipAction = (param0) =>
			{
				int top = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				func.PCall(top, 1);
				var ret = func.PopValues(top);
				func.EndPCall(top);
				return (System.Boolean)ret[0];
			};
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowDialogue(IntPtr L)
	{
		// CheckArgsCount requires exactly two arguments starting at slot 1, with no self slot, so
		// Lua must use dot syntax, as in DialogueManager.ShowDialogue(name, flag); a colon call
		// would add an argument and fail the count.
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Slot 2 is read as a boolean and passed straight through as the second argument.
		System.Boolean arg1 = LuaScriptMgr.GetBoolean(L, 2);
		DialogueManager.ShowDialogue(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CloseDialogue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		DialogueManager.CloseDialogue(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsDialogueTriggered(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The bool result is pushed back and counted as the single return value.
		System.Boolean o = DialogueManager.IsDialogueTriggered(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnDialogueFinished(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Nothing is returned to Lua; the call is made only for its effect on DialogueManager.
		DialogueManager.OnDialogueFinished(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowTip(IntPtr L)
	{
		// Same two-argument shape as ShowDialogue: a string at slot 1 and a boolean at slot 2.
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		System.Boolean arg1 = LuaScriptMgr.GetBoolean(L, 2);
		DialogueManager.ShowTip(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnTipFinished(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		DialogueManager.OnTipFinished(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CloseTip(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Takes exactly one string argument and returns no values to Lua.
		DialogueManager.CloseTip(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsTipTriggered(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Like IsDialogueTriggered, this leaves exactly one boolean on the stack.
		System.Boolean o = DialogueManager.IsTipTriggered(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitDialogue3D(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The single argument must be a Lua table, which is passed to InitDialogue3D as a LuaTable
		// rather than converted to a .NET type.
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		DialogueManager.InitDialogue3D(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDialogue3DData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The returned Dialogue3DData is pushed with PushObject, the same call New uses for the
		// manager, and counted as one result.
		DialogueManager.Dialogue3DData o = DialogueManager.GetDialogue3DData(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
