// Stand-in for uLua's binding types: LuaCSFunction, LuaMethod, LuaField, MonoPInvokeCallbackAttribute.
using System;

namespace LuaInterface
{
    /// <summary>A C# function callable from Lua: reads its arguments from L, pushes results, returns their count.</summary>
    public delegate int LuaCSFunction(IntPtr L);

    /// <summary>Loader that returns a script's bytes for a name, or null.</summary>
    public delegate byte[] ReadLuaFile(string name);

    /// <summary>Marks a static method handed to native code (AOT hint on Mono; informative here).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public Type type;

        public MonoPInvokeCallbackAttribute(Type t)
        {
            type = t;
        }
    }

    /// <summary>Holds a Lua string as raw bytes.</summary>
    public class LuaStringBuffer
    {
        public byte[] buffer;

        public LuaStringBuffer(byte[] buf)
        {
            buffer = buf;
        }
    }

    /// <summary>The loader that LuaScriptMgr asks first for DoFile and require names.</summary>
    public static class LuaStatic
    {
        public static ReadLuaFile Load = null;
    }

    /// <summary>A Lua error that reached C#: the message carries the Lua traceback.</summary>
    public class LuaScriptException : Exception
    {
        public LuaScriptException(string message) : base(message)
        {
        }
    }

    /// <summary>Raised by luaL_error and the argument checks inside a binding; the bridge turns it into a Lua error.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }
}

// uLua declares these two in the global namespace; the Wraps use them with or without its using.
public class LuaMethod
{
    public string name;
    public LuaInterface.LuaCSFunction func;

    public LuaMethod(string name, LuaInterface.LuaCSFunction func)
    {
        this.name = name;
        this.func = func;
    }
}

public class LuaField
{
    public string name;
    public LuaInterface.LuaCSFunction getter;
    public LuaInterface.LuaCSFunction setter;

    public LuaField(string name, LuaInterface.LuaCSFunction getter, LuaInterface.LuaCSFunction setter)
    {
        this.name = name;
        this.getter = getter;
        this.setter = setter;
    }
}
