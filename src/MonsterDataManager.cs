/*
 * Static lookup tables for monster definitions, per-level attributes, per-state skills and base
 * effect configs. Each table is filled from arrays of Lua tables by its Init method and read by
 * the Get methods. The two attribute loaders write into one shared map keyed by tag and level, so
 * HP and attack rows for the same key merge into a single entry in whatever order they load.
 * GetMonsterData joins the tables: it finds the monster by type, then its attribute entry by the
 * monster's tag and the requested level. Two Lua callbacks, set from outside, are forwarded to
 * when present.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;
using Debuger;

public class MonsterDataManager
{
    /// <summary>
    /// Set from Lua; while these are null, PreloadMonsterPlayer and SetupMonsterPlayer do nothing.
    /// </summary>
    public static LuaFunction preloadMonsterPlayer;
    public static LuaFunction setupMonsterPlayer;

    private static Dictionary<string, BaseFXConfig> baseFXConfigMap = new Dictionary<string, BaseFXConfig>();
    private static Dictionary<string, MonsterData> monsterDataMap = new Dictionary<string, MonsterData>();
    private static Dictionary<MonsterAttrData.Key, MonsterAttrData> monsterAttrMap = new Dictionary<MonsterAttrData.Key, MonsterAttrData>(new MonsterAttrData.Key.Comparer());
    private static Dictionary<MonsterSkillData.Key, MonsterSkillData> monsterSkillMap = new Dictionary<MonsterSkillData.Key, MonsterSkillData>(new MonsterSkillData.Key.Comparer());

    /// <summary>
    /// Reused lookup keys: GetMonsterData and GetMonsterSkillData overwrite their fields before
    /// every lookup instead of allocating a key per call.
    /// </summary>
    private static MonsterAttrData.Key attrKey = new MonsterAttrData.Key();
    private static MonsterSkillData.Key sklKey = new MonsterSkillData.Key();


    public static void InitMonsterData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            MonsterData monsterData = new MonsterData();
            monsterData.From(t);
            // On a duplicate monsterType the first row is kept and the later one is only logged.
            if (!monsterDataMap.ContainsKey(monsterData.monsterType))
            {
                monsterDataMap[monsterData.monsterType] = monsterData;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated monster data for monster: [{0}]", monsterData.monsterType);
            }
        }
    }

    public static void InitMonsterDataHP(LuaTable lt)
    {
        InitMonsterAttrData(lt, (MonsterAttrData attr, float val) => { attr.basicHP = val; });
    }

    public static void InitMonsterDataAttack(LuaTable lt)
    {
        InitMonsterAttrData(lt, (MonsterAttrData attr, float val) => { attr.basicAttack = val; });
    }

    /// <summary>
    /// Each row carries a tag and a level-to-value map. Every pair becomes a (tag, level) entry,
    /// created the first time it is seen, and cb writes the one field its caller picked. Example:
    /// an HP row for tag A with levels 1 and 2, then an attack row for A with level 1, gives (A,1)
    /// with both HP and attack set and (A,2) with only HP set. A repeated tag and level overwrites
    /// the field without logging.
    /// </summary>
    private static void InitMonsterAttrData(LuaTable lt, Action<MonsterAttrData, float> cb)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            AttrData tmp = new AttrData();
            tmp.From(t);
            foreach (var p in tmp.values)
            {
                MonsterAttrData.Key k = new MonsterAttrData.Key();
                k.tag = tmp.tag;
                k.level = p.Key;
                if (!monsterAttrMap.ContainsKey(k))
                {
                    monsterAttrMap[k] = new MonsterAttrData();
                }

                cb(monsterAttrMap[k], p.Value);
            }
        }
    }

    public static void InitMonsterSkillData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            MonsterSkillData tmp = new MonsterSkillData();
            tmp.From(t);
            MonsterSkillData.Key k = new MonsterSkillData.Key();
            k.monsterType = tmp.monsterType;
            k.stateName = tmp.stateName;
            // Unlike the attribute tables, a repeated monsterType and stateName pair keeps the
            // first row and only logs the rest.
            if (!monsterSkillMap.ContainsKey(k))
            {
                monsterSkillMap[k] = tmp;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated monster skill data. monsterType = [{0}], stateName = [{1}]", k.monsterType, k.stateName);
            }
        }
    }

    public static void InitMonsterBaseFXConfigs(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            BaseFXConfig tmp = new BaseFXConfig();
            tmp.From(t);
            if (!baseFXConfigMap.ContainsKey(tmp.configID))
            {
                baseFXConfigMap[tmp.configID] = tmp;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated monster base FX config data: [{0}]", tmp.configID);
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown type; a null type throws from the dictionary lookup itself.
    /// </summary>
    public static string GetMonsterPrefab(string type)
    {
        if (monsterDataMap.ContainsKey(type))
        {
            return monsterDataMap[type].prefab;
        }

        return null;
    }

    public static BaseFXConfig GetMonsterBaseFXConfig(string configID)
    {
        if (baseFXConfigMap.ContainsKey(configID))
        {
            return baseFXConfigMap[configID];
        }

        return null;
    }

    public static List<BaseFXConfig> GetMonsterBaseFXs(string type)
    {
        if (monsterDataMap.ContainsKey(type))
        {
            return monsterDataMap[type].baseFXs;
        }

        return null;
    }

    /// <summary>
    /// The returned object is the one stored in the map, with basicHP and basicAttack overwritten
    /// for this level, so a later call for another level changes what earlier callers hold. Returns
    /// null and logs when either the type or its (tag, level) attribute entry is missing.
    /// </summary>
    public static MonsterData GetMonsterData(string type, int level)
    {
        if (monsterDataMap.ContainsKey(type))
        {
            MonsterData d = monsterDataMap[type];
            attrKey.tag = monsterDataMap[type].tag;
            attrKey.level = level;
            if (monsterAttrMap.ContainsKey(attrKey))
            {
                MonsterAttrData attr = monsterAttrMap[attrKey];
                d.basicHP = attr.basicHP;
                d.basicAttack = attr.basicAttack;
                return d;
            }
            else
            {
                DebugEx.LogErrorFormatted("No attr config for monster: [tab = {0}, level = {1}]", attrKey.tag, attrKey.level);
            }
        }
        else
        {
            DebugEx.LogErrorFormatted("No data config for monster: [{0}]", type);
        }

        return null;
    }

    public static MonsterSkillData GetMonsterSkillData(string monsterType, string stateName)
    {
        // Checked first so empty names never reach the shared key or the map; a missing pair also
        // returns null, but without logging.
        if (string.IsNullOrEmpty(monsterType) || string.IsNullOrEmpty(stateName))
        {
            return null;
        }

        sklKey.monsterType = monsterType;
        sklKey.stateName = stateName;
        if (monsterSkillMap.ContainsKey(sklKey))
        {
            return monsterSkillMap[sklKey];
        }

        return null;
    }

    public static void PreloadMonsterPlayer(GameObject monObj, string monType, Action cb = null)
    {
        if (preloadMonsterPlayer != null)
        {
            preloadMonsterPlayer.Call(monObj, monType, cb);
        }
    }

    public static void SetupMonsterPlayer(GameObject monObj, LuaTable args)
    {
        if (setupMonsterPlayer != null)
        {
            setupMonsterPlayer.Call(monObj, args);
        }
    }
}
