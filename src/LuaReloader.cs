using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Development hot reload: each call to TryReloading re-requires the Lua modules under the root
/// whose files changed since the last call.
/// </summary>
public class LuaReloader
{
    private readonly string luaRootPath;
    private readonly Dictionary<string, DateTime> writeTimes = new Dictionary<string, DateTime>();

    public LuaReloader(string luaRootPath)
    {
        this.luaRootPath = luaRootPath;
        Scan();
    }

    // The files whose write time changed since the last scan.
    private List<string> Scan()
    {
        List<string> changed = new List<string>();
        if (!Directory.Exists(luaRootPath)) return changed;
        foreach (string file in Directory.GetFiles(luaRootPath, "*.lua", SearchOption.AllDirectories))
        {
            DateTime time = File.GetLastWriteTimeUtc(file);
            DateTime known;
            if (writeTimes.TryGetValue(file, out known) && known != time)
            {
                changed.Add(file);
            }
            writeTimes[file] = time;
        }
        return changed;
    }

    public void TryReloading()
    {
        foreach (string file in Scan())
        {
            string module = file.Substring(luaRootPath.Length).TrimStart('/', '\\');
            module = module.Substring(0, module.Length - ".lua".Length).Replace('/', '.').Replace('\\', '.');
            Debug.Log("LuaReloader: reloading " + module);
            LuaScriptMgr.Instance.DoString(string.Format("package.loaded['{0}'] = nil require('{0}')", module));
        }
    }
}
