/*
 * Exposes the UISkillSlotItem component to Lua, following the same registration pattern under the
 * name UISkillSlotItem with MonoBehaviour as its base. Lua can call SetSkillItem and
 * SetSkillItemObject, read skillID, and read or assign the onSetItem callback. The onSetItem
 * setter accepts either a ready .NET delegate or a Lua function. A Lua function is wrapped so that
 * C# code invoking the delegate calls back into that function.
 */
using LuaInterface;

public class UISkillSlotItemWrap
{
	static System.Type classType = typeof(UISkillSlotItem);

	public static void Register(System.IntPtr L)
	{
		LuaMethod[] regs =
		{
			new LuaMethod("SetSkillItem", SetSkillItem),
			new LuaMethod("SetSkillItemObject", SetSkillItemObject),
			new LuaMethod("New", _CreateUISkillSlotItem),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// skillID is given a null setter, so Lua can read it but has no registered way to assign
		// it.
		LuaField[] fields =
		{
			new LuaField("onSetItem", get_onSetItem, set_onSetItem),
			new LuaField("skillID", get_skillID, null),
		};

		LuaScriptMgr.RegisterLib(L, "UISkillSlotItem", typeof(UISkillSlotItem), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUISkillSlotItem(System.IntPtr L)
	{
		LuaDLL.luaL_error(L, "UISkillSlotItem class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_onSetItem(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillSlotItem obj = (UISkillSlotItem)o;

        // Same error selection as the other getters: a table in slot 1 reports an unknown member,
        // and anything else is reported as indexing nil.
        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name onSetItem");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index onSetItem on a nil value");
            }
        }
        LuaScriptMgr.Push(L, obj.onSetItem);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_skillID(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillSlotItem obj = (UISkillSlotItem)o;

        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name skillID");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index skillID on a nil value");
            }
        }
        LuaScriptMgr.Push(L, obj.skillID);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_onSetItem(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillSlotItem obj = (UISkillSlotItem)o;

        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name onSetItem");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index onSetItem on a nil value");
            }
        }
        // Slot 3 holds the assigned value. Its Lua type decides whether it is treated as an
        // existing delegate object or as a Lua function that needs wrapping.
        LuaTypes funcType2 = LuaDLL.lua_type(L, 3);

        if (funcType2 != LuaTypes.LUA_TFUNCTION)
        {
            obj.onSetItem = (UISkillSlotItem.OnSetItemDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(UISkillSlotItem.OnSetItemDelegate));
        }
        else
        {
            LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The lambda keeps both the LuaFunction and the state L captured at assignment time.
            // Each invocation pushes the UISkillItem argument, makes a protected call with one
            // argument, and then resets the stack to top.
            obj.onSetItem = (UISkillItem param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                func.EndPCall(top);
            };
        }
        return 0;
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSkillItem(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UISkillSlotItem obj = (UISkillSlotItem)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UISkillSlotItem");
		// Slot 2 is read as a UISkillItem through the Unity object helper and handed directly to
		// the component's own SetSkillItem.
		UISkillItem arg0 = (UISkillItem)LuaScriptMgr.GetUnityObject(L, 2, typeof(UISkillItem));
		obj.SetSkillItem(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSkillItemObject(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UISkillSlotItem obj = (UISkillSlotItem)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UISkillSlotItem");
		// Same shape as SetSkillItem, except that slot 2 is read as a Transform.
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		obj.SetSkillItemObject(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// As in the other wrapper, equality follows UnityEngine.Object's == operator on the two
		// unwrapped values, and two non-Unity arguments compare as equal.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
