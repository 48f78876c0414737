using System.Collections.Generic;
using LuaInterface;
using Debuger;

/// <summary>
/// Static table of status effect tuning rows, keyed by effect name and level and filled from a
/// script table. The first row for a name and level wins; later duplicates are logged and dropped.
/// </summary>
public class StatusEffectDataManager
{
    private class Key
    {
        public class Comparer : IEqualityComparer<Key>
        {
            public bool Equals(Key x, Key y)
            {
                return x.name == y.name && x.level == y.level;
            }

            public int GetHashCode(Key obj)
            {
                return (obj.name != null ? obj.name.GetHashCode() : 0) ^ obj.level.GetHashCode();
            }
        }

        public string name;
        public int level;
    }

    private static Dictionary<Key, StatusEffectData> dataMap = new Dictionary<Key, StatusEffectData>(new Key.Comparer());

    /// <summary>
    /// Scratch key reused by GetStatusEffectData; the map only reads it and never stores it.
    /// </summary>
    private static Key key = new Key();

    public static void Init(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            StatusEffectData data = new StatusEffectData();
            data.From(t);
            Key k = new Key();
            k.name = data.name;
            k.level = data.level;
            if (!dataMap.ContainsKey(k))
            {
                dataMap[k] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated status effect data [{0}] of level [{1}]", data.name, data.level);
            }
        }
    }

    /// <summary>
    /// Null for an empty name or an unknown name and level.
    /// </summary>
    public static StatusEffectData GetStatusEffectData(string name, int level)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        key.name = name;
        key.level = level;
        StatusEffectData data;
        return dataMap.TryGetValue(key, out data) ? data : null;
    }
}
