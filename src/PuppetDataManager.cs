/*
 * Loads puppet definitions from an array of Lua tables into a public map keyed by puppetType and
 * returns them by type, or null when the type is unknown.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using Debuger;

public class PuppetDataManager
{
    public class PuppetKey
    {
        public class Comparer : IEqualityComparer<PuppetKey>
        {
            /// <summary>
            /// Two keys are equal when both type and level match; the hash XORs the two parts, and
            /// a null type throws here.
            /// </summary>
            public bool Equals(PuppetKey x, PuppetKey y)
            {
                return x.type == y.type && x.level == y.level;
            }
            public int GetHashCode(PuppetKey obj)
            {
                return obj.type.GetHashCode() ^ obj.level.GetHashCode();
            }
        }
        public string type;
        public int level;
    }

    public static Dictionary<string, PuppetData> puppetDataMap = new Dictionary<string, PuppetData>();

    public static void Init(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            PuppetData data = new PuppetData();
            data.From(t);
            // On a duplicate puppetType the first row stays and the later one is only logged.
            if (!puppetDataMap.ContainsKey(data.puppetType))
            {
                puppetDataMap[data.puppetType] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated puppet data [{0}]", data.puppetType);
            }
        }
    }

    public static PuppetData GetPuppetData(string type)
    {
        if (puppetDataMap.ContainsKey(type))
        {
            return puppetDataMap[type];
        }

        return null;
    }
}
