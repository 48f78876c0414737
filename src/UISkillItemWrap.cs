/*
 * Exposes the UISkillItem component to Lua scripts. Register builds a method table and a field
 * table and passes both to LuaScriptMgr.RegisterLib under the name UISkillItem, with MonoBehaviour
 * as its base. Each callback reads its arguments from fixed Lua stack slots and returns how many
 * values it pushed back. Field getters read the object from slot 1. Setters read the object from
 * slot 1 and the new value from slot 3, following the object-key-value order of an index
 * assignment. Lua cannot create instances, so objects must already exist when they reach script.
 */
using LuaInterface;

public class UISkillItemWrap
{
	/// <summary>
	/// Cached type that GetClassType pushes, so Lua can get the System.Type of the wrapped
	/// component.
	/// </summary>
	static System.Type classType = typeof(UISkillItem);

	public static void Register(System.IntPtr L)
	{
		// These names become the Lua-callable methods; the __eq entry makes Lua's == between two
		// UISkillItem values run Lua_Eq.
		LuaMethod[] regs =
		{
			new LuaMethod("SetSprite", SetSprite),
			new LuaMethod("New", _CreateUISkillItem),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each entry pairs a getter and a setter, so all three fields here are both readable and
		// writable from Lua.
		LuaField[] fields =
		{
			new LuaField("skillID", get_skillID, set_skillID),
			new LuaField("lockObject", get_lockObject, set_lockObject),
			new LuaField("locked", get_locked, set_locked),
		};

		LuaScriptMgr.RegisterLib(L, "UISkillItem", typeof(UISkillItem), regs, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUISkillItem(System.IntPtr L)
	{
		// Raises a Lua error instead of building an object, so New can never produce an instance
		// from script.
		LuaDLL.luaL_error(L, "UISkillItem class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		// One result, the Type object, is left on the stack.
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_skillID(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillItem obj = (UISkillItem)o;

        // A null object means slot 1 held no wrapped instance. The message depends on what slot 1
        // did hold: a plain table reports an unknown member, and anything else is reported as
        // indexing nil.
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
    static int get_lockObject(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillItem obj = (UISkillItem)o;

        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name lockObject");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index lockObject on a nil value");
            }
        }
        LuaScriptMgr.Push(L, obj.lockObject);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_locked(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillItem obj = (UISkillItem)o;

        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name locked");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index locked on a nil value");
            }
        }
        LuaScriptMgr.Push(L, obj.locked);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_skillID(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillItem obj = (UISkillItem)o;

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
        // The Lua number is cast to int, which truncates toward zero, so assigning 3.7 stores 3
        // and -2.5 stores -2.
        obj.skillID = (int)LuaScriptMgr.GetNumber(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_lockObject(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillItem obj = (UISkillItem)o;

        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name lockObject");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index lockObject on a nil value");
            }
        }
        // Slot 3 is read through the Unity object helper as a Transform.
        obj.lockObject = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_locked(System.IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        UISkillItem obj = (UISkillItem)o;

        if (obj == null)
        {
            LuaTypes t = LuaDLL.lua_type(L, 1);

            if (t == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name locked");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index locked on a nil value");
            }
        }
        // Slot 3 is read as a Lua boolean.
        obj.locked = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSprite(System.IntPtr L)
	{
		// Two arguments are required: the receiver in slot 1 and the sprite name string in slot 2.
		LuaScriptMgr.CheckArgsCount(L, 2);
		UISkillItem obj = (UISkillItem)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UISkillItem");
		string str = LuaScriptMgr.GetLuaString(L, 2);
		obj.SetSprite(str);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// The comparison uses UnityEngine.Object's == operator, so Unity's equality rules apply.
		// If neither argument is a Unity object, both casts give null and the result is true.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
