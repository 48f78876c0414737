/*
 * Game event, page, kill bonus and LuaEnumType enums with explicit or sequential integer values.
 */
using UnityEngine;

public enum GameEvent
{
    CLICK_SETTING = 0,  // 打开设置页
    CLICK_ROLE_ACCOUNT = 1,     // 打开角色账号页
    CLICK_ANNOUCEMENT = 2,      // 公告
    CLICK_SKIP = 3,           // 快速完成 
    CLICK_SKILL = 4,           // 技能
    CLICK_RANK = 5,           // 排行榜
    CLICK_MALL = 6,          // 商城
}

public enum GamePage
{
    /// <summary>
    /// Page ids run from 0 to 14 without gaps, so a new page needs a fresh number.
    /// </summary>
    PAGE_LOGIN = 0,
    PAGE_MAIN = 1,
    PAGE_COMMODITY_MALL = 2,
    PAGE_CHARGE = 3,
    PAGE_EQUIPMENT = 4,
    PAGE_MISSION = 5,
    PAGE_GAME_LEVEL = 6,
    PAGE_ROLE_ACCOUNT = 7,
    PAGE_SETTING = 8,
    PAGE_GAME = 9,
    PAGE_ANNOUCEMENT = 10,
    PAGE_RANK = 11,
    PAGE_GIFT = 12,
    PAGE_GUIDE = 13,
    PAGE_REWARD = 14,
};

public enum MonsterKillBonusType
{
    None,
    Slaughter,
    InstantKill,
    Suppress,
    GodPunish
};

public enum LuaEnumType{
    /// <summary>
    /// Starts at 1, so zero is not a named member.
    /// </summary>
    AAA = 1,
    BBB,
    CCC,
    DDD    

};
