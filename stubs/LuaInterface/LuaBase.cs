// Stand-in for uLua's LuaInterface.LuaBase, LuaFunction and LuaTable: C# handles on values held in the Lua registry.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// Each handle owns one integer reference in its LuaState's registry, and push and the readers
    /// fetch the value from there with RawGetInteger. Release frees the reference once, then zeroes
    /// it and suppresses the finalizer. A handle the collector finalizes is only queued;
    /// FreeDropped, which BeginPCall runs, unrefs the queued references on the calling thread and
    /// skips those whose state has closed. LuaFunction's BeginPCall, PCall, PopValues and EndPCall
    /// share oldTop: the traceback handler sits at oldTop+1, the function at oldTop+2, and
    /// arguments and results above. LuaTable reads, writes, counts and copies with raw access, so
    /// the table's own metamethods are not consulted.
    /// </summary>
    public abstract class LuaBase : IDisposable
    {
        internal int reference;
        internal LuaState lua;

        // References dropped by the finalizer thread; freed on the Lua thread at the next safe point.
        internal static readonly ConcurrentQueue<KeyValuePair<LuaState, int>> dropped = new ConcurrentQueue<KeyValuePair<LuaState, int>>();

        internal LuaBase(int reference, LuaState lua)
        {
            this.reference = reference;
            this.lua = lua;
        }

        ~LuaBase()
        {
            if (reference > 0 && !lua.closed)
            {
                dropped.Enqueue(new KeyValuePair<LuaState, int>(lua, reference));
            }
        }

        internal static void FreeDropped()
        {
            KeyValuePair<LuaState, int> item;
            while (dropped.TryDequeue(out item))
            {
                if (!item.Key.closed)
                {
                    item.Key.state.Unref(LuaRegistry.Index, item.Value);
                }
            }
        }

        /// <summary>Pushes the referenced value onto L's stack.</summary>
        public void push(IntPtr L)
        {
            Lua s = LuaScriptMgr.S(L);
            s.CheckStack(2);
            s.RawGetInteger(LuaRegistry.Index, reference);
        }

        public void Release()
        {
            if (reference > 0 && !lua.closed)
            {
                lua.state.Unref(LuaRegistry.Index, reference);
            }
            reference = 0;
            GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>Two handles are equal when they reference the same Lua value.</summary>
        public override bool Equals(object o)
        {
            LuaBase other = o as LuaBase;
            if (other == null || other.lua != lua || lua.closed || reference <= 0 || other.reference <= 0)
            {
                return ReferenceEquals(this, o);
            }
            Lua s = lua.state;
            s.CheckStack(2);
            s.RawGetInteger(LuaRegistry.Index, reference);
            s.RawGetInteger(LuaRegistry.Index, other.reference);
            bool eq = s.RawEqual(-1, -2);
            s.Pop(2);
            return eq;
        }

        public override int GetHashCode()
        {
            if (lua.closed || reference <= 0)
            {
                return reference;
            }
            Lua s = lua.state;
            s.CheckStack(1);
            s.RawGetInteger(LuaRegistry.Index, reference);
            IntPtr p = s.ToPointer(-1);
            s.Pop(1);
            return p.GetHashCode();
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference, LuaState lua) : base(reference, lua)
        {
        }

        /// <summary>Calls the function with the arguments; returns its results. A Lua error throws LuaScriptException.</summary>
        public object[] Call(params object[] args)
        {
            Lua s = lua.state;
            int oldTop = BeginPCall();
            int n = args == null ? 0 : args.Length;
            s.CheckStack(n + 2);
            for (int i = 0; i < n; i++)
            {
                LuaScriptMgr.PushVarObject(lua.L, args[i]);
            }
            return LuaScriptMgr.PCallResults(s, oldTop, n);
        }

        public object[] Call()
        {
            return Call(new object[0]);
        }

        public object[] Call<T>(T arg1)
        {
            return Call(new object[] { arg1 });
        }

        /// <summary>Pushes the traceback handler and the function; returns the old top for PCall/PopValues/EndPCall.</summary>
        public int BeginPCall()
        {
            LuaBase.FreeDropped();
            Lua s = lua.state;
            int oldTop = s.GetTop();
            s.CheckStack(8);
            LuaScriptMgr.PushTraceback(s);
            s.RawGetInteger(LuaRegistry.Index, reference);
            return oldTop;
        }

        /// <summary>Calls with the args pushed since BeginPCall. A Lua error is logged, the stack reset and false returned.</summary>
        public bool PCall(int oldTop, int args)
        {
            Lua s = lua.state;
            if (s.PCall(args, -1, oldTop + 1) != LuaStatus.OK)
            {
                string err = s.ToString(-1, false);
                s.SetTop(oldTop);
                UnityEngine.Debug.LogError(err);
                return false;
            }
            return true;
        }

        /// <summary>The results left by PCall, as C# values.</summary>
        public object[] PopValues(int oldTop)
        {
            Lua s = lua.state;
            int top = s.GetTop();
            if (top <= oldTop + 1)
            {
                return new object[0];
            }
            object[] r = new object[top - oldTop - 1];
            for (int i = oldTop + 2; i <= top; i++)
            {
                r[i - oldTop - 2] = LuaScriptMgr.GetVarObject(lua.L, i);
            }
            return r;
        }

        public void EndPCall(int oldTop)
        {
            lua.state.SetTop(oldTop);
        }
    }

    public class LuaTable : LuaBase, System.Collections.IEnumerable
    {
        internal LuaTable(int reference, LuaState lua) : base(reference, lua)
        {
        }

        public object this[string field]
        {
            get { return Get(field); }
            set { Set(field, value); }
        }

        public object this[object field]
        {
            get { return Get(field); }
            set { Set(field, value); }
        }

        object Get(object key)
        {
            Lua s = lua.state;
            s.CheckStack(4);
            s.RawGetInteger(LuaRegistry.Index, reference);
            LuaScriptMgr.PushVarObject(lua.L, key);
            s.RawGet(-2);
            object o = LuaScriptMgr.GetVarObject(lua.L, -1);
            s.Pop(2);
            return o;
        }

        void Set(object key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            Lua s = lua.state;
            s.CheckStack(4);
            s.RawGetInteger(LuaRegistry.Index, reference);
            LuaScriptMgr.PushVarObject(lua.L, key);
            LuaScriptMgr.PushVarObject(lua.L, value);
            s.RawSet(-3);
            s.Pop(1);
        }

        /// <summary>Number of entries, array part and keys alike.</summary>
        public int Count
        {
            get
            {
                Lua s = lua.state;
                s.CheckStack(4);
                s.RawGetInteger(LuaRegistry.Index, reference);
                int n = 0;
                s.PushNil();
                while (s.Next(-2))
                {
                    n++;
                    s.Pop(1);
                }
                s.Pop(1);
                return n;
            }
        }

        /// <summary>The array part t[1..#t] as T[].</summary>
        public T[] ToArray<T>()
        {
            Lua s = lua.state;
            s.CheckStack(4);
            s.RawGetInteger(LuaRegistry.Index, reference);
            int n = s.RawLen(-1);
            T[] arr = new T[n];
            for (int i = 1; i <= n; i++)
            {
                s.RawGetInteger(-1, i);
                arr[i - 1] = (T)LuaScriptMgr.ChangeType(LuaScriptMgr.GetVarObject(lua.L, -1), typeof(T));
                s.Pop(1);
            }
            s.Pop(1);
            return arr;
        }

        /// <summary>Every key and value (lua_next order), each as a DictionaryEntry.</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            List<System.Collections.DictionaryEntry> entries = new List<System.Collections.DictionaryEntry>();
            Lua s = lua.state;
            s.CheckStack(4);
            s.RawGetInteger(LuaRegistry.Index, reference);
            s.PushNil();
            while (s.Next(-2))
            {
                object value = LuaScriptMgr.GetVarObject(lua.L, -1);
                object key = LuaScriptMgr.GetVarObject(lua.L, -2);
                entries.Add(new System.Collections.DictionaryEntry(key, value));
                s.Pop(1);
            }
            s.Pop(1);
            return entries.GetEnumerator();
        }

        public override string ToString()
        {
            return "table";
        }
    }
}
