using System.Collections.Generic;

/// <summary>
/// The debug console's watch list: the variables shown by name.
/// </summary>
public static class DebugConsole
{
    private static readonly Dictionary<string, WatchVarBase> watchVars = new Dictionary<string, WatchVarBase>();

    public static void RegisterWatchVar(WatchVarBase watchVar)
    {
        watchVars[watchVar.Name] = watchVar;
    }

    public static void UnRegisterWatchVar(string name)
    {
        watchVars.Remove(name);
    }
}
