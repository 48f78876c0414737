// Stand-in for uLua's LuaScriptMgr (global namespace): the Lua state, class registration and the
// Push/Get helpers the generated *Wrap.cs bindings call, built on KeraLua (Lua 5.4).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using LuaInterface;
using LuaCSFunction = LuaInterface.LuaCSFunction;
using LuaFunction = LuaInterface.LuaFunction;

/// <summary>
/// Each C# binding is kept in functions and reaches Lua as a Dispatch closure over its index and
/// the error marker, wrapped in the bootstrap's wrap, which turns a returned (marker, message) pair
/// into a Lua error. C# objects become 4-byte userdata holding an id: objects and objectIds map
/// both ways, the weak cache table reuses a userdata while it lives, and __gc drops the mapping.
/// RegisterLib fills per-type metatables chained to the base type's, read by the bootstrap's index
/// and newindex; types without a Wrap fall back to reflect.get and reflect.set.
/// </summary>
public class LuaScriptMgr
{
    public static LuaScriptMgr Instance;

    public LuaState lua;

    // Every live manager by its main thread pointer; bindings reach theirs from L.
    static readonly ConcurrentDictionary<IntPtr, LuaScriptMgr> managers = new ConcurrentDictionary<IntPtr, LuaScriptMgr>();
    [ThreadStatic] static IntPtr lastL;
    [ThreadStatic] static Lua lastState;
    [ThreadStatic] static LuaScriptMgr lastMgr;
    [ThreadStatic] static int lastGeneration;
    // Bumped when a state opens or closes, so every thread drops its cached lookups.
    static volatile int generation = 1;

    // Native entry points, kept alive in static fields for the life of the process.
    static readonly KeraLua.LuaFunction dispatchFn = Dispatch;
    static readonly KeraLua.LuaFunction gcFn = ObjectGC;

    // Registered C# functions, by the id stored in each closure's first upvalue (kept alive here).
    readonly List<LuaCSFunction> functions = new List<LuaCSFunction>();
    // Object cache: object <-> id of its userdata; userdata hold the id.
    readonly Dictionary<int, object> objects = new Dictionary<int, object>();
    readonly Dictionary<object, int> objectIds = new Dictionary<object, int>(new ObjectComparer());
    int nextId = 1;
    // Metatable registry references by CLR type.
    readonly Dictionary<Type, int> typeMetas = new Dictionary<Type, int>();
    // The types a Wrap registers (others are reached by reflection), and the reflected methods' functions.
    readonly HashSet<Type> wrapped = new HashSet<Type>();
    readonly Dictionary<KeyValuePair<Type, string>, int> methodRefs = new Dictionary<KeyValuePair<Type, string>, int>();
    int defaultMeta, delegateMeta;
    // Registry references of the bootstrap helpers.
    int refErr, refWrap, refIndex, refNewIndex, refCall, refTraceback, refCache, refEq, refToString;

    LuaFunction updateFunc, lateUpdateFunc, fixedUpdateFunc;

    const string Bootstrap = @"
local rawget, rawset, rawequal, getmetatable, type, error, tostring = rawget, rawset, rawequal, getmetatable, type, error, tostring
local ERR = {}
-- Objects whose type has no Wrap: C# members by reflection (get and set are filled in from C#).
local reflect = {}
local function check(first, ...)
    if rawequal(first, ERR) then error((...), 2) end
    return first, ...
end
local function wrap(cf)
    return function(...) return check(cf(...)) end
end
local function index(self, k)
    local mt = getmetatable(self)
    while mt ~= nil do
        local v = rawget(mt, k)
        if v ~= nil then
            if type(v) == 'table' then
                local g = v[1]
                if g == nil then error('field ' .. tostring(k) .. ' is write-only', 2) end
                return g(self, k)
            end
            return v
        end
        mt = getmetatable(mt)
    end
    if type(self) == 'userdata' then
        return reflect.get(self, k)
    end
    return nil
end
local function newindex(self, k, val)
    local mt = getmetatable(self)
    while mt ~= nil do
        local v = rawget(mt, k)
        if type(v) == 'table' then
            local s = v[2]
            if s == nil then error('field ' .. tostring(k) .. ' is read-only', 2) end
            s(self, k, val)
            return
        end
        mt = getmetatable(mt)
    end
    if type(self) == 'table' then
        rawset(self, k, val)
    elseif not reflect.set(self, k, val) then
        error('field or property ' .. tostring(k) .. ' does not exist', 2)
    end
end
local function call(self, ...)
    local new = index(self, 'New')
    if new == nil then error('attempt to call a class without a New function', 2) end
    return new(...)
end
local cache = setmetatable({}, { __mode = 'v' })
return ERR, wrap, index, newindex, call, debug.traceback, cache, reflect
";

    public LuaScriptMgr()
    {
        Instance = this;
        lua = new LuaState();
        managers[lua.L] = this;
        generation++;
        Lua s = lua.state;

        // Helpers written in Lua: the error check around every C# call, __index/__newindex/__call.
        if (s.LoadString(Bootstrap, "=LuaScriptMgr") != LuaStatus.OK || s.PCall(0, 8, 0) != LuaStatus.OK)
        {
            throw new LuaScriptException(s.ToString(-1, false));
        }
        // The reflect table goes under the seven others, to stay once they are kept as references.
        s.Insert(-8);
        int reflectIndex = s.GetTop() - 7;
        refCache = s.Ref(LuaRegistry.Index);
        refTraceback = s.Ref(LuaRegistry.Index);
        refCall = s.Ref(LuaRegistry.Index);
        refNewIndex = s.Ref(LuaRegistry.Index);
        refIndex = s.Ref(LuaRegistry.Index);
        refWrap = s.Ref(LuaRegistry.Index);
        refErr = s.Ref(LuaRegistry.Index);
        s.PushString("get");
        PushCSFunction(s, ReflectGet);
        s.RawSet(reflectIndex);
        s.PushString("set");
        PushCSFunction(s, ReflectSet);
        s.RawSet(reflectIndex);
        s.Pop(1);

        PushCSFunction(s, ObjectEq);
        refEq = s.Ref(LuaRegistry.Index);
        PushCSFunction(s, ObjectToString);
        refToString = s.Ref(LuaRegistry.Index);

        s.NewTable();
        FillMeta(s, "System.Object (unregistered)");
        defaultMeta = s.Ref(LuaRegistry.Index);

        // A C# delegate handed to Lua is called like a function.
        s.NewTable();
        FillMeta(s, "System.Delegate");
        s.PushString("__call");
        PushCSFunction(s, DelegateCall);
        s.RawSet(-3);
        delegateMeta = s.Ref(LuaRegistry.Index);

        // require asks LuaStatic.Load, then Assets/Lua, before Lua's own searchers.
        s.GetGlobal("table");
        s.GetField(-1, "insert");
        s.GetGlobal("package");
        // Lua 5.4 keeps require's searchers in package.searchers, where 5.1 calls the table
        // package.loaders; inserting at position 2 puts this searcher after the package.preload
        // one.
        s.GetField(-1, "searchers");
        s.Remove(-2);
        s.PushInteger(2);
        PushCSFunction(s, Searcher);
        s.Call(3, 0);
        s.Pop(1);
    }

    /// <summary>Registers the game's bindings (LuaBinder) and looks up the per-frame Lua functions.</summary>
    public void Start()
    {
        LuaBinder.Bind(lua.L);
    }

    public object[] DoFile(string fileName)
    {
        return lua.DoFile(fileName);
    }

    public object[] DoString(string str)
    {
        return lua.DoString(str);
    }

    /// <summary>The function at a global name, dotted names walk tables ("GameManager.OnInitOK"); null if none.</summary>
    public LuaFunction GetLuaFunction(string name)
    {
        if (lua.closed)
        {
            return null;
        }
        Lua s = lua.state;
        s.CheckStack(4);
        int oldTop = s.GetTop();
        string[] parts = name.Split('.');
        s.PushGlobalTable();
        for (int i = 0; i < parts.Length; i++)
        {
            LuaType t = s.Type(-1);
            if (t != LuaType.Table)
            {
                s.SetTop(oldTop);
                return null;
            }
            s.PushString(parts[i]);
            s.RawGet(-2);
            s.Remove(-2);
        }
        LuaFunction f = null;
        if (s.Type(-1) == LuaType.Function)
        {
            f = new LuaFunction(s.Ref(LuaRegistry.Index), lua);
        }
        s.SetTop(oldTop);
        return f;
    }

    public object[] CallLuaFunction(string name, params object[] args)
    {
        LuaFunction f = GetLuaFunction(name);
        if (f == null)
        {
            return null;
        }
        object[] r = f.Call(args);
        f.Release();
        return r;
    }

    /// <summary>Calls the global Lua Update(deltaTime, unscaledDeltaTime), if the scripts define it.</summary>
    public void Update()
    {
        LuaFunction f = FrameFunction(ref updateFunc, "Update");
        if (f != null)
        {
            int top = f.BeginPCall();
            Push(lua.L, UnityEngine.Time.deltaTime);
            Push(lua.L, UnityEngine.Time.unscaledDeltaTime);
            f.PCall(top, 2);
            f.EndPCall(top);
        }
    }

    /// <summary>Calls the global Lua LateUpdate(), if defined (uLua's spelling of the C# name).</summary>
    public void LateUpate()
    {
        LuaFunction f = FrameFunction(ref lateUpdateFunc, "LateUpdate");
        if (f != null)
        {
            int top = f.BeginPCall();
            f.PCall(top, 0);
            f.EndPCall(top);
        }
    }

    /// <summary>Calls the global Lua FixedUpdate(fixedDeltaTime), if defined.</summary>
    public void FixedUpdate()
    {
        LuaFunction f = FrameFunction(ref fixedUpdateFunc, "FixedUpdate");
        if (f != null)
        {
            int top = f.BeginPCall();
            Push(lua.L, UnityEngine.Time.fixedDeltaTime);
            f.PCall(top, 1);
            f.EndPCall(top);
        }
    }

    // The frame functions are looked up until the scripts have defined them.
    LuaFunction FrameFunction(ref LuaFunction func, string name)
    {
        if (lua.closed)
        {
            return null;
        }
        LuaBase.FreeDropped();
        if (func == null)
        {
            func = GetLuaFunction(name);
        }
        return func;
    }

    public void Destroy()
    {
        if (lua.closed)
        {
            return;
        }
        LuaScriptMgr removed;
        managers.TryRemove(lua.L, out removed);
        generation++;
        lua.Close();
        objects.Clear();
        objectIds.Clear();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // ---------------------------------------------------------------- state lookup

    internal static Lua S(IntPtr L)
    {
        if (L != lastL || lastState == null || lastGeneration != generation)
        {
            lastGeneration = generation;
            lastState = Lua.FromIntPtr(L);
            lastState.Encoding = Encoding.UTF8;
            lastL = L;
            lastMgr = null;
        }
        return lastState;
    }

    internal static LuaScriptMgr GetMgr(IntPtr L)
    {
        Lua s = S(L);
        if (lastMgr == null)
        {
            LuaScriptMgr mgr;
            IntPtr main = s.MainThread == null ? L : s.MainThread.Handle;
            if (!managers.TryGetValue(main, out mgr))
            {
                throw new InvalidOperationException("no LuaScriptMgr owns this lua_State");
            }
            lastMgr = mgr;
        }
        return lastMgr;
    }

    // ---------------------------------------------------------------- calls across the boundary

    /// <summary>
    /// The one native function behind every C# binding: its upvalues are the binding's id and the
    /// error marker. A C# exception (luaL_error included) comes back as (marker, message), and the
    /// Lua wrapper around the closure raises it as a Lua error.
    /// </summary>
    static int Dispatch(IntPtr L)
    {
        Lua s = S(L);
        LuaScriptMgr mgr;
        try
        {
            mgr = GetMgr(L);
            int id = (int)s.ToInteger(Lua.UpValueIndex(1));
            return mgr.functions[id](L);
        }
        catch (Exception e)
        {
            string msg = e is LuaException || e is LuaScriptException ? e.Message : e.GetType().FullName + ": " + e.Message;
            s.CheckStack(3);
            s.PushCopy(Lua.UpValueIndex(2));
            s.PushString(msg);
            return 2;
        }
    }

    /// <summary>Pushes a Lua function that calls the C# function f.</summary>
    void PushCSFunction(Lua s, LuaCSFunction f)
    {
        int id = functions.Count;
        functions.Add(f);
        s.CheckStack(4);
        s.RawGetInteger(LuaRegistry.Index, refWrap);
        s.PushInteger(id);
        s.RawGetInteger(LuaRegistry.Index, refErr);
        s.PushCClosure(dispatchFn, 2);
        s.Call(1, 1);
    }

    internal static void PushTraceback(Lua s)
    {
        LuaScriptMgr mgr = GetMgr(s.Handle);
        s.RawGetInteger(LuaRegistry.Index, mgr.refTraceback);
    }

    /// <summary>
    /// Stack: [oldTop+1] traceback handler, [oldTop+2] function, then nargs arguments. Calls it,
    /// returns the results and restores the stack; a Lua error throws LuaScriptException.
    /// </summary>
    internal static object[] PCallResults(Lua s, int oldTop, int nargs)
    {
        if (s.PCall(nargs, -1, oldTop + 1) != LuaStatus.OK)
        {
            string err = s.ToString(-1, false);
            s.SetTop(oldTop);
            throw new LuaScriptException(err);
        }
        int top = s.GetTop();
        object[] r = new object[top - oldTop - 1];
        for (int i = oldTop + 2; i <= top; i++)
        {
            r[i - oldTop - 2] = GetVarObject(s.Handle, i);
        }
        s.SetTop(oldTop);
        return r;
    }

    // ---------------------------------------------------------------- script files

    /// <summary>A script's bytes: LuaStatic.Load first, then Application.dataPath/Lua/ (a.b.c -> a/b/c.lua).</summary>
    internal static byte[] ReadScript(string name)
    {
        byte[] bytes = null;
        if (LuaStatic.Load != null)
        {
            bytes = LuaStatic.Load(name);
        }
        if (bytes == null)
        {
            string rel = name.EndsWith(".lua") ? name.Substring(0, name.Length - 4) : name;
            rel = rel.Replace('.', '/') + ".lua";
            string path = Path.Combine(UnityEngine.Application.dataPath, "Lua", rel);
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
        }
        return bytes;
    }

    static int Searcher(IntPtr L)
    {
        Lua s = S(L);
        string name = s.ToString(1, false);
        byte[] bytes = ReadScript(name);
        if (bytes == null)
        {
            s.PushString("\n\tno script '" + name + "' through LuaStatic.Load or Assets/Lua");
            return 1;
        }
        if (s.LoadBuffer(bytes, "@" + name) != LuaStatus.OK)
        {
            throw new LuaException(s.ToString(-1, false));
        }
        s.PushString(name);
        return 2;
    }

    // ---------------------------------------------------------------- registration

    static void PushLibTable(Lua s, string libName)
    {
        s.CheckStack(4);
        s.PushGlobalTable();
        foreach (string part in libName.Split('.'))
        {
            s.PushString(part);
            s.RawGet(-2);
            if (s.Type(-1) != LuaType.Table)
            {
                s.Pop(1);
                s.NewTable();
                s.PushString(part);
                s.PushCopy(-2);
                s.RawSet(-4);
            }
            s.Remove(-2);
        }
    }

    void FillMeta(Lua s, string name)
    {
        SetMetaRef(s, "__index", refIndex);
        SetMetaRef(s, "__newindex", refNewIndex);
        SetMetaRef(s, "__call", refCall);
        SetMetaRef(s, "__eq", refEq);
        SetMetaRef(s, "__tostring", refToString);
        s.PushString("__gc");
        s.PushCFunction(gcFn);
        s.RawSet(-3);
        s.PushString("__name");
        s.PushString(name);
        s.RawSet(-3);
        s.PushString("__ulua");
        s.PushBoolean(true);
        s.RawSet(-3);
    }

    static void SetMetaRef(Lua s, string key, int reference)
    {
        s.PushString(key);
        s.RawGetInteger(LuaRegistry.Index, reference);
        s.RawSet(-3);
    }

    /// <summary>Pushes the metatable of type t, creating an empty one the first time.</summary>
    void PushTypeMeta(Lua s, Type t)
    {
        s.CheckStack(4);
        int reference;
        if (!typeMetas.TryGetValue(t, out reference))
        {
            s.NewTable();
            FillMeta(s, t.FullName);
            s.PushCopy(-1);
            reference = s.Ref(LuaRegistry.Index);
            typeMetas[t] = reference;
            return;
        }
        s.RawGetInteger(LuaRegistry.Index, reference);
    }

    /// <summary>A plain library: a global table of functions.</summary>
    public static void RegisterLib(IntPtr L, string libName, LuaMethod[] regs)
    {
        Lua s = S(L);
        LuaScriptMgr mgr = GetMgr(L);
        PushLibTable(s, libName);
        foreach (LuaMethod m in regs)
        {
            s.PushString(m.name);
            mgr.PushCSFunction(s, m.func);
            s.RawSet(-3);
        }
        s.Pop(1);
    }

    /// <summary>An enum: every entry but the last is a value getter read as a field; the last (IntToEnum) is a function.</summary>
    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs)
    {
        Lua s = S(L);
        LuaScriptMgr mgr = GetMgr(L);
        PushLibTable(s, libName);
        mgr.PushTypeMeta(s, t);
        for (int i = 0; i < regs.Length - 1; i++)
        {
            s.PushString(regs[i].name);
            s.CreateTable(2, 0);
            mgr.PushCSFunction(s, regs[i].func);
            s.RawSetInteger(-2, 1);
            s.RawSet(-3);
        }
        if (regs.Length > 0)
        {
            LuaMethod last = regs[regs.Length - 1];
            s.PushString(last.name);
            mgr.PushCSFunction(s, last.func);
            s.RawSet(-4);
        }
        s.SetMetaTable(-2);
        s.Pop(1);
    }

    /// <summary>
    /// A class: its methods and fields go into the metatable of t, whose own metatable is the base
    /// type's, so instances (userdata) and the global class table answer them and the base's.
    /// </summary>
    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        Lua s = S(L);
        LuaScriptMgr mgr = GetMgr(L);
        PushLibTable(s, libName);
        mgr.wrapped.Add(t);
        mgr.PushTypeMeta(s, t);
        if (baseType != null)
        {
            mgr.PushTypeMeta(s, baseType);
            s.SetMetaTable(-2);
        }
        if (regs != null)
        {
            foreach (LuaMethod m in regs)
            {
                s.PushString(m.name);
                mgr.PushCSFunction(s, m.func);
                s.RawSet(-3);
            }
        }
        if (fields != null)
        {
            foreach (LuaField f in fields)
            {
                s.PushString(f.name);
                s.CreateTable(2, 0);
                if (f.getter != null)
                {
                    mgr.PushCSFunction(s, f.getter);
                    s.RawSetInteger(-2, 1);
                }
                if (f.setter != null)
                {
                    mgr.PushCSFunction(s, f.setter);
                    s.RawSetInteger(-2, 2);
                }
                s.RawSet(-3);
            }
        }
        s.SetMetaTable(-2);
        s.Pop(1);
    }

    // ---------------------------------------------------------------- metamethods of C# objects

    static int ObjectGC(IntPtr L)
    {
        try
        {
            Lua s = S(L);
            if (s.Type(1) != LuaType.UserData)
            {
                return 0;
            }
            LuaScriptMgr mgr;
            if (!managers.TryGetValue(s.MainThread == null ? L : s.MainThread.Handle, out mgr))
            {
                return 0;
            }
            int id = Marshal.ReadInt32(s.ToUserData(1));
            object o;
            if (mgr.objects.TryGetValue(id, out o))
            {
                mgr.objects.Remove(id);
                int cur;
                if (mgr.objectIds.TryGetValue(o, out cur) && cur == id)
                {
                    mgr.objectIds.Remove(o);
                }
            }
        }
        catch (Exception)
        {
        }
        return 0;
    }

    static int ObjectEq(IntPtr L)
    {
        object a = GetLuaObject(L, 1);
        object b = GetLuaObject(L, 2);
        bool eq;
        if (a is UnityEngine.Object || b is UnityEngine.Object)
        {
            eq = (a as UnityEngine.Object) == (b as UnityEngine.Object);
        }
        else
        {
            eq = Equals(a, b);
        }
        S(L).PushBoolean(eq);
        return 1;
    }

    static int ObjectToString(IntPtr L)
    {
        Lua s = S(L);
        if (s.Type(1) == LuaType.UserData)
        {
            object o = GetLuaObject(L, 1);
            s.PushString(o == null ? "null" : o.ToString());
        }
        else
        {
            s.GetMetaTable(1);
            s.PushString("__name");
            s.RawGet(-2);
            s.PushString("class " + s.ToString(-1, false));
        }
        return 1;
    }

    sealed class ObjectComparer : IEqualityComparer<object>
    {
        bool IEqualityComparer<object>.Equals(object a, object b)
        {
            if (a is ValueType)
            {
                return a.Equals(b);
            }
            return ReferenceEquals(a, b);
        }

        public int GetHashCode(object o)
        {
            return o is ValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
        }
    }

    // ---------------------------------------------------------------- Push

    /// <summary>Pushes o as a userdata: the same object pushes as the same userdata while it lives.</summary>
    static void PushUserData(IntPtr L, object o)
    {
        Lua s = S(L);
        LuaScriptMgr mgr = GetMgr(L);
        s.CheckStack(4);
        int id;
        if (mgr.objectIds.TryGetValue(o, out id))
        {
            s.RawGetInteger(LuaRegistry.Index, mgr.refCache);
            if (s.RawGetInteger(-1, id) == LuaType.UserData)
            {
                s.Remove(-2);
                return;
            }
            s.Pop(2);
        }
        id = mgr.nextId++;
        mgr.objects[id] = o;
        mgr.objectIds[o] = id;
        IntPtr p = s.NewUserData(4);
        Marshal.WriteInt32(p, id);
        mgr.PushMetaFor(s, o.GetType());
        s.SetMetaTable(-2);
        s.RawGetInteger(LuaRegistry.Index, mgr.refCache);
        s.PushCopy(-2);
        s.RawSetInteger(-2, id);
        s.Pop(1);
    }

    /// <summary>A delegate's metatable, else that of the nearest registered type in t's base chain, or the default one.</summary>
    void PushMetaFor(Lua s, Type t)
    {
        if (typeof(Delegate).IsAssignableFrom(t))
        {
            s.RawGetInteger(LuaRegistry.Index, delegateMeta);
            return;
        }
        for (Type c = t; c != null; c = c.BaseType)
        {
            int reference;
            if (typeMetas.TryGetValue(c, out reference))
            {
                s.RawGetInteger(LuaRegistry.Index, reference);
                return;
            }
        }
        s.RawGetInteger(LuaRegistry.Index, defaultMeta);
    }

    // ---------------------------------------------------------------- objects without a Wrap

    const System.Reflection.BindingFlags Members = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

    /// <summary>The object at 1 when its type has no Wrap and the key at 2 is a string, else null.</summary>
    static object Reflected(IntPtr L, out string key)
    {
        Lua s = S(L);
        object o = GetLuaObject(L, 1);
        key = s.Type(2) == LuaType.String ? s.ToString(2, false) : null;
        return o == null || key == null || GetMgr(L).wrapped.Contains(o.GetType()) ? null : o;
    }

    static System.Reflection.PropertyInfo Property(Type t, string name)
    {
        foreach (System.Reflection.PropertyInfo p in t.GetProperties(Members))
        {
            if (p.Name == name && p.GetIndexParameters().Length == 0)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>reflect.get(obj, key): a string-keyed dictionary's entry, a public field or property, or a method.</summary>
    static int ReflectGet(IntPtr L)
    {
        string key;
        object o = Reflected(L, out key);
        if (o == null)
        {
            S(L).PushNil();
            return 1;
        }
        // A dictionary's entry first: members are looked up only for keys it doesn't hold.
        object v;
        IDictionary<string, object> dict = o as IDictionary<string, object>;
        System.Collections.IDictionary map = o as System.Collections.IDictionary;
        if (dict != null && dict.TryGetValue(key, out v))
        {
            PushVarObject(L, v);
            return 1;
        }
        if (map != null && map.Contains(key))
        {
            PushVarObject(L, map[key]);
            return 1;
        }
        Type t = o.GetType();
        System.Reflection.FieldInfo f = t.GetField(key, Members);
        System.Reflection.PropertyInfo p = Property(t, key);
        if (f != null)
        {
            PushVarObject(L, f.GetValue(o));
        }
        else if (p != null && p.CanRead)
        {
            PushVarObject(L, p.GetValue(o));
        }
        else if (t.GetMember(key, System.Reflection.MemberTypes.Method, Members).Length > 0)
        {
            GetMgr(L).PushMethod(S(L), t, key);
        }
        else
        {
            S(L).PushNil();
        }
        return 1;
    }

    /// <summary>reflect.set(obj, key, value): sets a dictionary's entry, a field or a property; false if there is none.</summary>
    static int ReflectSet(IntPtr L)
    {
        string key;
        object o = Reflected(L, out key);
        bool set = true;
        if (o is IDictionary<string, object>)
        {
            ((IDictionary<string, object>)o)[key] = GetVarObject(L, 3);
        }
        else if (o is System.Collections.IDictionary)
        {
            ((System.Collections.IDictionary)o)[key] = GetVarObject(L, 3);
        }
        else
        {
            System.Reflection.FieldInfo f = o == null ? null : o.GetType().GetField(key, Members);
            System.Reflection.PropertyInfo p = o == null ? null : Property(o.GetType(), key);
            if (f != null && !f.IsInitOnly)
            {
                f.SetValue(o, GetAs(L, 3, f.FieldType));
            }
            else if (p != null && p.CanWrite)
            {
                p.SetValue(o, GetAs(L, 3, p.PropertyType));
            }
            else
            {
                set = false;
            }
        }
        S(L).PushBoolean(set);
        return 1;
    }

    /// <summary>Pushes the function that calls t's public instance method name (obj:Name(...)), made once.</summary>
    void PushMethod(Lua s, Type t, string name)
    {
        KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name);
        int reference;
        if (!methodRefs.TryGetValue(key, out reference))
        {
            PushCSFunction(s, L => CallMethod(L, t, name));
            reference = s.Ref(LuaRegistry.Index);
            methodRefs[key] = reference;
        }
        s.RawGetInteger(LuaRegistry.Index, reference);
    }

    /// <summary>Calls the overload of t.name whose parameters take the arguments after self.</summary>
    static int CallMethod(IntPtr L, Type t, string name)
    {
        int count = S(L).GetTop() - 1;
        object self = GetLuaObject(L, 1);
        if (!t.IsInstanceOfType(self))
        {
            throw new LuaException(string.Format("call {0}.{1} on an object, with ':'", t.Name, name));
        }
        foreach (System.Reflection.MethodInfo m in t.GetMethods(Members))
        {
            System.Reflection.ParameterInfo[] parameters = m.GetParameters();
            if (m.Name != name || m.ContainsGenericParameters || parameters.Length != count
                || !CheckTypes(L, 2, Array.ConvertAll(parameters, p => p.ParameterType)))
            {
                continue;
            }
            object[] args = new object[count];
            for (int i = 0; i < count; i++)
            {
                args[i] = GetAs(L, i + 2, parameters[i].ParameterType);
            }
            object result;
            try
            {
                result = m.Invoke(self, args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
            if (m.ReturnType == typeof(void))
            {
                return 0;
            }
            PushVarObject(L, result);
            return 1;
        }
        throw new LuaException(string.Format("no overload of {0}.{1} takes these {2} arguments", t.Name, name, count));
    }

    /// <summary>The value at i as a t: Lua functions and tables, the value types Lua holds as tables, else converted.</summary>
    static object GetAs(IntPtr L, int i, Type t)
    {
        if (t == typeof(LuaFunction))
        {
            return GetLuaFunction(L, i);
        }
        if (t == typeof(LuaTable))
        {
            return GetLuaTable(L, i);
        }
        if (t == typeof(UnityEngine.Vector3))
        {
            return GetVector3(L, i);
        }
        if (t == typeof(UnityEngine.Vector2))
        {
            return GetVector2(L, i);
        }
        if (t == typeof(UnityEngine.Quaternion))
        {
            return GetQuaternion(L, i);
        }
        if (t == typeof(UnityEngine.Color))
        {
            return GetColor(L, i);
        }
        return ChangeType(GetVarObject(L, i), t);
    }

    /// <summary>__call of a delegate: its arguments converted to the delegate's parameter types.</summary>
    static int DelegateCall(IntPtr L)
    {
        Delegate d = (Delegate)GetLuaObject(L, 1);
        System.Reflection.MethodInfo invoke = d.GetType().GetMethod("Invoke");
        System.Reflection.ParameterInfo[] parameters = invoke.GetParameters();
        object[] args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = ChangeType(GetVarObject(L, i + 2), parameters[i].ParameterType);
        }
        object result;
        try
        {
            result = d.DynamicInvoke(args);
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            throw e.InnerException;
        }
        if (invoke.ReturnType == typeof(void))
        {
            return 0;
        }
        PushVarObject(L, result);
        return 1;
    }

    static void PushNumber(Lua s, double d)
    {
        // Integral values go as Lua integers, so they print as 5.1 printed them ("3", not "3.0").
        if (d == Math.Floor(d) && Math.Abs(d) < 9007199254740992.0)
        {
            s.PushInteger((long)d);
        }
        else
        {
            s.PushNumber(d);
        }
    }

    public static void Push(IntPtr L, bool b)
    {
        S(L).PushBoolean(b);
    }

    public static void Push(IntPtr L, string str)
    {
        if (str == null)
        {
            S(L).PushNil();
        }
        else
        {
            S(L).PushString(str);
        }
    }

    public static void Push(IntPtr L, int n)
    {
        S(L).PushInteger(n);
    }

    public static void Push(IntPtr L, uint n)
    {
        S(L).PushInteger(n);
    }

    public static void Push(IntPtr L, long n)
    {
        S(L).PushInteger(n);
    }

    public static void Push(IntPtr L, ulong n)
    {
        PushNumber(S(L), n);
    }

    public static void Push(IntPtr L, float n)
    {
        PushNumber(S(L), n);
    }

    public static void Push(IntPtr L, double n)
    {
        PushNumber(S(L), n);
    }

    public static void Push(IntPtr L, Type t)
    {
        PushObject(L, t);
    }

    public static void Push(IntPtr L, Enum e)
    {
        PushObject(L, e);
    }

    public static void Push(IntPtr L, Delegate d)
    {
        PushObject(L, d);
    }

    public static void Push(IntPtr L, LuaTable t)
    {
        if (t == null)
        {
            S(L).PushNil();
        }
        else
        {
            t.push(L);
        }
    }

    public static void Push(IntPtr L, LuaFunction f)
    {
        if (f == null)
        {
            S(L).PushNil();
        }
        else
        {
            f.push(L);
        }
    }

    /// <summary>A destroyed UnityEngine.Object pushes as nil.</summary>
    public static void Push(IntPtr L, UnityEngine.Object o)
    {
        if (o == null)
        {
            S(L).PushNil();
        }
        else
        {
            PushUserData(L, o);
        }
    }

    public static void Push(IntPtr L, UnityEngine.Vector3 v)
    {
        PushFields(S(L), "x", v.x, "y", v.y, "z", v.z);
    }

    public static void Push(IntPtr L, UnityEngine.Vector2 v)
    {
        PushFields(S(L), "x", v.x, "y", v.y);
    }

    public static void Push(IntPtr L, UnityEngine.Quaternion q)
    {
        PushFields(S(L), "x", q.x, "y", q.y, "z", q.z, "w", q.w);
    }

    public static void Push(IntPtr L, UnityEngine.Color c)
    {
        PushFields(S(L), "r", c.r, "g", c.g, "b", c.b, "a", c.a);
    }

    static void PushFields(Lua s, params object[] kv)
    {
        s.CheckStack(3);
        s.CreateTable(0, kv.Length / 2);
        for (int i = 0; i < kv.Length; i += 2)
        {
            s.PushString((string)kv[i]);
            s.PushNumber((float)kv[i + 1]);
            s.RawSet(-3);
        }
    }

    public static void Push(IntPtr L, object o)
    {
        PushVarObject(L, o);
    }

    /// <summary>Pushes o as a userdata, whatever its type; null pushes nil.</summary>
    public static void PushObject(IntPtr L, object o)
    {
        if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null))
        {
            S(L).PushNil();
        }
        else
        {
            PushUserData(L, o);
        }
    }

    public static void PushValue(IntPtr L, object o)
    {
        PushVarObject(L, o);
    }

    /// <summary>An array pushes as a Lua table t[1..n].</summary>
    public static void PushArray(IntPtr L, Array array)
    {
        Lua s = S(L);
        if (array == null)
        {
            s.PushNil();
            return;
        }
        s.CheckStack(3);
        s.CreateTable(array.Length, 0);
        for (int i = 0; i < array.Length; i++)
        {
            PushVarObject(L, array.GetValue(i));
            s.RawSetInteger(-2, i + 1);
        }
    }

    /// <summary>Pushes o by its runtime type: Lua values as Lua values, other objects as userdata.</summary>
    public static void PushVarObject(IntPtr L, object o)
    {
        Lua s = S(L);
        if (o == null)
        {
            s.PushNil();
            return;
        }
        switch (Type.GetTypeCode(o.GetType()))
        {
            case TypeCode.Boolean: s.PushBoolean((bool)o); return;
            case TypeCode.String: s.PushString((string)o); return;
            case TypeCode.Char: s.PushInteger((char)o); return;
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
                if (!(o is Enum))
                {
                    s.PushInteger(Convert.ToInt64(o));
                    return;
                }
                break;
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                if (!(o is Enum))
                {
                    PushNumber(s, Convert.ToDouble(o));
                    return;
                }
                break;
        }
        if (o is LuaBase)
        {
            ((LuaBase)o).push(L);
        }
        else if (o is UnityEngine.Vector3)
        {
            Push(L, (UnityEngine.Vector3)o);
        }
        else if (o is UnityEngine.Vector2)
        {
            Push(L, (UnityEngine.Vector2)o);
        }
        else if (o is UnityEngine.Quaternion)
        {
            Push(L, (UnityEngine.Quaternion)o);
        }
        else if (o is UnityEngine.Color)
        {
            Push(L, (UnityEngine.Color)o);
        }
        else if (o is Array)
        {
            PushArray(L, (Array)o);
        }
        else if (o is LuaCSFunction)
        {
            GetMgr(L).PushCSFunction(s, (LuaCSFunction)o);
        }
        else
        {
            PushObject(L, o);
        }
    }

    // ---------------------------------------------------------------- Get

    static string TypeName(Lua s, int i)
    {
        return s.TypeName(s.Type(i));
    }

    static Exception ArgError(Lua s, int i, string expected)
    {
        return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", i, expected, TypeName(s, i)));
    }

    /// <summary>The C# object of one of the bridge's userdata at index i, else null.</summary>
    public static object GetLuaObject(IntPtr L, int i)
    {
        Lua s = S(L);
        if (s.Type(i) != LuaType.UserData || !s.GetMetaTable(i))
        {
            return null;
        }
        s.PushString("__ulua");
        bool ours = s.RawGet(-2) == LuaType.Boolean;
        s.Pop(2);
        if (!ours)
        {
            return null;
        }
        object o;
        GetMgr(L).objects.TryGetValue(Marshal.ReadInt32(s.ToUserData(i)), out o);
        return o;
    }

    /// <summary>A UnityEngine.Object of type t (or null for nil or a destroyed object); another value is an error.</summary>
    public static UnityEngine.Object GetUnityObject(IntPtr L, int i, Type t)
    {
        Lua s = S(L);
        if (s.IsNoneOrNil(i))
        {
            return null;
        }
        object o = GetLuaObject(L, i);
        if (o == null || !t.IsInstanceOfType(o))
        {
            throw ArgError(s, i, t.Name);
        }
        UnityEngine.Object u = o as UnityEngine.Object;
        if (u == null)
        {
            return null;
        }
        return u;
    }

    /// <summary>A C# object of type t (or null for nil); a number converts to an enum t; another value is an error.</summary>
    public static object GetNetObject(IntPtr L, int i, Type t)
    {
        Lua s = S(L);
        if (s.IsNoneOrNil(i))
        {
            return null;
        }
        if (t.IsEnum && s.Type(i) == LuaType.Number)
        {
            return Enum.ToObject(t, (long)s.ToNumber(i));
        }
        object o = GetLuaObject(L, i);
        if (o == null && t == typeof(LuaTable) && s.Type(i) == LuaType.Table)
        {
            return GetLuaTable(L, i);
        }
        if (o == null || !t.IsInstanceOfType(o))
        {
            throw ArgError(s, i, t.Name);
        }
        return o;
    }

    public static object GetUnityObjectSelf(IntPtr L, int i, string name)
    {
        object o = GetLuaObject(L, i);
        if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null))
        {
            throw new LuaException(string.Format("trying to index an invalid Unity object reference with method {0}", name));
        }
        return o;
    }

    public static object GetNetObjectSelf(IntPtr L, int i, string name)
    {
        object o = GetLuaObject(L, i);
        if (o == null)
        {
            throw new LuaException(string.Format("trying to index an invalid object reference with method {0}", name));
        }
        return o;
    }

    /// <summary>Any value as a string: strings as they are, numbers and booleans printed, objects by ToString; nil is null.</summary>
    public static string GetLuaString(IntPtr L, int i)
    {
        Lua s = S(L);
        switch (s.Type(i))
        {
            case LuaType.String:
                return s.ToString(i, false);
            case LuaType.Number:
                return s.ToNumber(i).ToString(System.Globalization.CultureInfo.InvariantCulture);
            case LuaType.Boolean:
                return s.ToBoolean(i).ToString();
            case LuaType.Nil:
            case LuaType.None:
                return null;
            case LuaType.UserData:
                object o = GetLuaObject(L, i);
                if (o == null)
                {
                    throw ArgError(s, i, "string");
                }
                return o.ToString();
            default:
                return s.TypeName(s.Type(i));
        }
    }

    /// <summary>A string argument (numbers convert); nil is null.</summary>
    public static string GetString(IntPtr L, int i)
    {
        Lua s = S(L);
        LuaType t = s.Type(i);
        if (t == LuaType.String)
        {
            return s.ToString(i, false);
        }
        if (t == LuaType.Number)
        {
            return s.ToNumber(i).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        if (t == LuaType.Nil || t == LuaType.None)
        {
            return null;
        }
        throw ArgError(s, i, "string");
    }

    public static double GetNumber(IntPtr L, int i)
    {
        Lua s = S(L);
        if (!s.IsNumber(i))
        {
            throw ArgError(s, i, "number");
        }
        return s.ToNumber(i);
    }

    public static bool GetBoolean(IntPtr L, int i)
    {
        Lua s = S(L);
        if (s.Type(i) != LuaType.Boolean)
        {
            throw ArgError(s, i, "boolean");
        }
        return s.ToBoolean(i);
    }

    public static LuaTable GetLuaTable(IntPtr L, int i)
    {
        Lua s = S(L);
        LuaType t = s.Type(i);
        if (t == LuaType.Nil || t == LuaType.None)
        {
            return null;
        }
        if (t != LuaType.Table)
        {
            throw ArgError(s, i, "table");
        }
        s.PushCopy(i);
        return new LuaTable(s.Ref(LuaRegistry.Index), GetMgr(L).lua);
    }

    public static LuaFunction GetLuaFunction(IntPtr L, int i)
    {
        Lua s = S(L);
        LuaType t = s.Type(i);
        if (t == LuaType.Nil || t == LuaType.None)
        {
            return null;
        }
        if (t != LuaType.Function)
        {
            throw ArgError(s, i, "function");
        }
        s.PushCopy(i);
        return new LuaFunction(s.Ref(LuaRegistry.Index), GetMgr(L).lua);
    }

    public static LuaFunction ToLuaFunction(IntPtr L, int i)
    {
        return GetLuaFunction(L, i);
    }

    /// <summary>Any value as C#: nil null, boolean bool, number double, string, LuaTable, LuaFunction, the object of a userdata.</summary>
    public static object GetVarObject(IntPtr L, int i)
    {
        Lua s = S(L);
        switch (s.Type(i))
        {
            case LuaType.Boolean:
                return s.ToBoolean(i);
            case LuaType.Number:
                return s.ToNumber(i);
            case LuaType.String:
                return s.ToString(i, false);
            case LuaType.Table:
                return GetLuaTable(L, i);
            case LuaType.Function:
                return GetLuaFunction(L, i);
            case LuaType.UserData:
                return GetLuaObject(L, i);
            case LuaType.LightUserData:
                return s.ToUserData(i);
            default:
                return null;
        }
    }

    static float GetFloatField(Lua s, int i, string key)
    {
        s.PushString(key);
        s.RawGet(i);
        float f = (float)s.ToNumber(-1);
        s.Pop(1);
        return f;
    }

    static object GetStruct(IntPtr L, int i, Type t)
    {
        Lua s = S(L);
        if (s.Type(i) == LuaType.Table)
        {
            return null;
        }
        object o = GetLuaObject(L, i);
        if (o == null || o.GetType() != t)
        {
            throw ArgError(s, i, t.Name);
        }
        return o;
    }

    public static UnityEngine.Vector3 GetVector3(IntPtr L, int i)
    {
        Lua s = S(L);
        object o = GetStruct(L, i, typeof(UnityEngine.Vector3));
        if (o != null)
        {
            return (UnityEngine.Vector3)o;
        }
        i = s.AbsIndex(i);
        return new UnityEngine.Vector3(GetFloatField(s, i, "x"), GetFloatField(s, i, "y"), GetFloatField(s, i, "z"));
    }

    public static UnityEngine.Vector2 GetVector2(IntPtr L, int i)
    {
        Lua s = S(L);
        object o = GetStruct(L, i, typeof(UnityEngine.Vector2));
        if (o != null)
        {
            return (UnityEngine.Vector2)o;
        }
        i = s.AbsIndex(i);
        return new UnityEngine.Vector2(GetFloatField(s, i, "x"), GetFloatField(s, i, "y"));
    }

    public static UnityEngine.Quaternion GetQuaternion(IntPtr L, int i)
    {
        Lua s = S(L);
        object o = GetStruct(L, i, typeof(UnityEngine.Quaternion));
        if (o != null)
        {
            return (UnityEngine.Quaternion)o;
        }
        i = s.AbsIndex(i);
        return new UnityEngine.Quaternion(GetFloatField(s, i, "x"), GetFloatField(s, i, "y"), GetFloatField(s, i, "z"), GetFloatField(s, i, "w"));
    }

    public static UnityEngine.Color GetColor(IntPtr L, int i)
    {
        Lua s = S(L);
        object o = GetStruct(L, i, typeof(UnityEngine.Color));
        if (o != null)
        {
            return (UnityEngine.Color)o;
        }
        i = s.AbsIndex(i);
        return new UnityEngine.Color(GetFloatField(s, i, "r"), GetFloatField(s, i, "g"), GetFloatField(s, i, "b"), GetFloatField(s, i, "a"));
    }

    /// <summary>Converts a value read from Lua to t (numbers are doubles in Lua).</summary>
    internal static object ChangeType(object o, Type t)
    {
        if (o == null || t.IsInstanceOfType(o))
        {
            return o;
        }
        if (t.IsEnum)
        {
            return Enum.ToObject(t, Convert.ToInt64(o));
        }
        return Convert.ChangeType(o, t);
    }

    static T[] GetArray<T>(IntPtr L, int i, string expected)
    {
        Lua s = S(L);
        LuaType lt = s.Type(i);
        if (lt == LuaType.Nil || lt == LuaType.None)
        {
            return null;
        }
        if (lt == LuaType.UserData)
        {
            T[] a = GetLuaObject(L, i) as T[];
            if (a == null)
            {
                throw ArgError(s, i, expected);
            }
            return a;
        }
        if (lt != LuaType.Table)
        {
            throw ArgError(s, i, expected);
        }
        i = s.AbsIndex(i);
        int n = s.RawLen(i);
        T[] arr = new T[n];
        s.CheckStack(2);
        for (int k = 1; k <= n; k++)
        {
            s.RawGetInteger(i, k);
            arr[k - 1] = (T)ChangeType(GetVarObject(L, -1), typeof(T));
            s.Pop(1);
        }
        return arr;
    }

    public static string[] GetArrayString(IntPtr L, int i)
    {
        return GetArray<string>(L, i, "string[]");
    }

    public static T[] GetArrayNumber<T>(IntPtr L, int i)
    {
        return GetArray<T>(L, i, typeof(T).Name + "[]");
    }

    public static T[] GetArrayObject<T>(IntPtr L, int i)
    {
        return GetArray<T>(L, i, typeof(T).Name + "[]");
    }

    /// <summary>count string arguments from index i on.</summary>
    public static string[] GetParamsString(IntPtr L, int i, int count)
    {
        string[] r = new string[Math.Max(count, 0)];
        for (int k = 0; k < r.Length; k++)
        {
            r[k] = GetLuaString(L, i + k);
        }
        return r;
    }

    // ---------------------------------------------------------------- checks

    public static void CheckArgsCount(IntPtr L, int count)
    {
        int n = S(L).GetTop();
        if (n != count)
        {
            throw new LuaException(string.Format("no overload for method takes '{0}' arguments (expected {1})", n, count));
        }
    }

    /// <summary>Whether the arguments from index begin on match the types (used to choose an overload).</summary>
    public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
    {
        for (int k = 0; k < types.Length; k++)
        {
            if (!CheckType(L, types[k], begin + k))
            {
                return false;
            }
        }
        return true;
    }

    static bool CheckType(IntPtr L, Type t, int pos)
    {
        if (t == typeof(object))
        {
            return true;
        }
        Lua s = S(L);
        switch (s.Type(pos))
        {
            case LuaType.Number:
                return t.IsPrimitive || t.IsEnum;
            case LuaType.String:
                return t == typeof(string);
            case LuaType.Boolean:
                return t == typeof(bool);
            case LuaType.Function:
                return t == typeof(LuaFunction) || typeof(Delegate).IsAssignableFrom(t);
            case LuaType.Table:
                return t == typeof(LuaTable) || t.IsArray || t == typeof(UnityEngine.Vector3) || t == typeof(UnityEngine.Vector2)
                    || t == typeof(UnityEngine.Quaternion) || t == typeof(UnityEngine.Color);
            case LuaType.UserData:
                object o = GetLuaObject(L, pos);
                return o != null && t.IsInstanceOfType(o);
            case LuaType.LightUserData:
                return t == typeof(IntPtr);
            case LuaType.Nil:
                return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
            default:
                return false;
        }
    }
}
