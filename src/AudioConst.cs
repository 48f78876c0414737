/*
 * Plain data holders filled from Lua tables. DragonData and DamBuffNodeData read their fields by
 * key name through CommonExtern, so the Lua keys must match these strings exactly. DamBuffData
 * turns a Lua array of tables into one DamBuffNodeData per element, in array order.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleJson;
using Welrovo.GameData;
using Welrovo.Game;

/// <summary>
/// 龙技能配置表的数据结构
/// </summary>
public struct DragonData
{
    public float tpDamage;
    public float efficiency;
    public float initFury;

    public void From(LuaTable lt)
    {
        this.initFury = CommonExtern.GetFloat(lt, "initFury");
        this.tpDamage = CommonExtern.GetFloat(lt, "tpDamage");
        this.efficiency = CommonExtern.GetFloat(lt, "efficiency");
    }
}

public struct DamBuffNodeData
{
    public string statusName;
    public float efficiency;

    public void From(LuaTable lt)
    {
        statusName = CommonExtern.GetString(lt, "statusName");
        efficiency = CommonExtern.GetFloat(lt, "efficiency");
    }
}

public class DamBuffData
{
    public List<DamBuffNodeData> damDataMap = new List<DamBuffNodeData>();

    public void From(LuaTable lt)
    {
        // Clearing first makes a repeated From call replace the list instead of appending to it.
        damDataMap.Clear();
        foreach (var item in lt.GetArrayEnumerator<LuaTable>())
        {
            DamBuffNodeData buffItem;
            buffItem = new DamBuffNodeData();
            buffItem.From(item);
            damDataMap.Add(buffItem);
        }
    }
}
