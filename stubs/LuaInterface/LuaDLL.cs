// Stand-in for uLua's LuaDLL: the Lua 5.1 C API names the game calls, mapped onto KeraLua (Lua 5.4).
using System;

namespace LuaInterface
{
    public static class LuaDLL
    {
        /// <summary>
        /// Raises a Lua error with the message. It throws a LuaException that the bridge's dispatcher
        /// catches and raises in Lua, so no longjmp ever crosses managed frames; it never returns.
        /// </summary>
        public static int luaL_error(IntPtr luaState, string message)
        {
            throw new LuaException(message);
        }

        public static LuaTypes lua_type(IntPtr luaState, int index)
        {
            return (LuaTypes)(int)LuaScriptMgr.S(luaState).Type(index);
        }

        public static int lua_gettop(IntPtr luaState)
        {
            return LuaScriptMgr.S(luaState).GetTop();
        }

        public static double lua_tonumber(IntPtr luaState, int index)
        {
            return LuaScriptMgr.S(luaState).ToNumber(index);
        }

        /// <summary>5.1's lua_objlen is 5.4's lua_rawlen.</summary>
        public static int lua_objlen(IntPtr luaState, int index)
        {
            return LuaScriptMgr.S(luaState).RawLen(index);
        }

        public static void lua_pop(IntPtr luaState, int amount)
        {
            LuaScriptMgr.S(luaState).Pop(amount);
        }
    }
}
