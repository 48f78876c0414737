/// <summary>
/// Holds a named value for the debug console. Each instance registers itself with DebugConsole when
/// constructed and can be removed by name through UnRegister. WatchVar&lt;T&gt; adds typed access
/// to the stored object.
/// </summary>
public abstract class WatchVarBase
{
    protected object _value;

    /// <summary>
    /// The chained constructor registers the instance first, so _value is assigned only after the
    /// console already holds it.
    /// </summary>
    public WatchVarBase(string name, object val) : this(name)
    {
        _value = val;
    }

    public WatchVarBase(string name)
    {
        Name = name;
        Register();
    }

    public string Name { get; private set; }

    public void Register()
    {
        DebugConsole.RegisterWatchVar(this);
    }

    public void UnRegister()
    {
        DebugConsole.UnRegisterWatchVar(Name);
    }

    public object ObjValue
    {
        get { return _value; }
    }

    public override string ToString()
    {
        if (_value == null)
        {
            return "<null>";
        }
        else
        {
            return _value.ToString();
        }
    }
}

public class WatchVar<T> : WatchVarBase
{
    public WatchVar(string name) : base(name)
    {
    }

    public WatchVar(string name, T val) : base(name, val)
    {
    }

    public T Value
    {
        get { return (T)_value; }
        set { _value = value; }
    }
}
