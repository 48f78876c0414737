// Stand-in for uLua's LuaInterface.LuaState: one live Lua 5.4 state (KeraLua) and its entry points.
using System;
using KeraLua;

namespace LuaInterface
{
    public class LuaState
    {
        /// <summary>The main thread's lua_State pointer, as the generated bindings receive it.</summary>
        public IntPtr L;

        internal Lua state;
        internal bool closed;

        internal LuaState()
        {
            // uLua hands strings across as UTF-8; KeraLua's default is ASCII.
            state = new Lua(true) { Encoding = System.Text.Encoding.UTF8 };
            L = state.Handle;
        }

        /// <summary>A new empty Lua table with room for the given array and hash parts.</summary>
        public LuaTable NewTable(int arrayCap, int dictCap)
        {
            state.CheckStack(2);
            state.CreateTable(arrayCap, dictCap);
            return new LuaTable(state.Ref(LuaRegistry.Index), this);
        }

        public object[] DoString(string chunk)
        {
            return DoBuffer(System.Text.Encoding.UTF8.GetBytes(chunk), "chunk");
        }

        public object[] DoFile(string fileName)
        {
            byte[] bytes = LuaScriptMgr.ReadScript(fileName);
            if (bytes == null)
            {
                throw new LuaScriptException("cannot open " + fileName);
            }
            return DoBuffer(bytes, "@" + fileName);
        }

        internal object[] DoBuffer(byte[] bytes, string chunkName)
        {
            int oldTop = state.GetTop();
            state.CheckStack(4);
            LuaScriptMgr.PushTraceback(state);
            if (state.LoadBuffer(bytes, chunkName) != LuaStatus.OK)
            {
                string err = state.ToString(-1, false);
                state.SetTop(oldTop);
                throw new LuaScriptException(err);
            }
            return LuaScriptMgr.PCallResults(state, oldTop, 0);
        }

        internal void Close()
        {
            if (!closed)
            {
                closed = true;
                state.Close();
            }
        }
    }
}
