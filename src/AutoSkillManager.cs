using UnityEngine;

/// <summary>
/// 技能配置表
/// </summary>

public class SkillItem
{
    public int id;                  //ID
    public int playerType;          //职业
    public string prevStateGroup;   //上一个状态组
    public string skillState;       //技能枚举名称
    public double coolDownTime;     //CD
    public double mp;               //法力值消耗
}

/// <summary>
/// Holds the whole skill table as a single array.
/// </summary>
public class SkillItems
{
    public SkillItem[] skillItems;
}
