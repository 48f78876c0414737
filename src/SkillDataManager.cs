using System;
using System.Collections.Generic;
using LuaInterface;
using Debuger;

/// <summary>
/// Static skill tables filled from script tables: basic data and AI data by skill id, initiative
/// and passive data by skill id and level. The first row for a key wins; later duplicates are
/// logged and dropped.
///
/// What a player owns (equipped, attack, dodge, fury and passive skills, skill levels, skill
/// modes, buff bonuses) lives in the player's Lua data, so those lookups go through hooks that Lua
/// installs, here and in LuaFunctionHelper. A hook returns a skill-info table with "skillID" and
/// "level". Every lookup returns its fallback (null, 0, false or an empty value) while its hook is
/// unset or the player has no Lua data.
/// </summary>
public class SkillDataManager
{
    public delegate LuaTable GetSkillModeDelegate(int skillID, LuaTable playerInfo);
    public delegate string GetMeleeBuffDelegate(LuaTable playerInfo);
    public delegate bool TestBuffImmnueDelegate(string buffID, LuaTable playerInfo);
    public delegate object GetBuffTimeBonusDelegate(string buffID, LuaTable playerInfo);
    public delegate LuaTable GetDamBuffDelegate(LuaTable playerInfo);
    public delegate object GetDamBonusByBuffDelegate(string[] buffs, LuaTable playerInfo);
    public delegate LuaTable GetAttackSkillInfoDelegate(int attackStrategy, LuaTable playerInfo);
    public delegate LuaTable GetDodgeSkillInfoDelegate(LuaTable playerInfo);
    public delegate LuaTable GetFurySkillInfoDelegate(LuaTable playerInfo);
    public delegate LuaTable GetInitFuryDelegate(LuaTable playerInfo);

    public static GetSkillModeDelegate getSkillMode;
    public static GetMeleeBuffDelegate getMeleeBuff;
    public static TestBuffImmnueDelegate testBuffImmune;
    public static GetBuffTimeBonusDelegate getBuffTimeBonus;
    public static GetDamBuffDelegate getDamBuff;
    public static GetDamBonusByBuffDelegate getDamOnByTargetBuffs;
    public static GetDamBonusByBuffDelegate getDamByByTargetBuffs;
    public static GetDamBonusByBuffDelegate getDamOnBySelfBuffs;
    public static GetDamBonusByBuffDelegate getDamByBySelfBuffs;
    public static GetAttackSkillInfoDelegate getAttackSkillInfo;
    public static GetDodgeSkillInfoDelegate getDodgeSkillInfo;
    public static GetFurySkillInfoDelegate getFurySkillInfo;
    public static GetInitFuryDelegate getDragonBaseInfo;

    /// <summary>
    /// A skill id with a level; keys the initiative and passive tables.
    /// </summary>
    public class SkillKey
    {
        public class Comparer : IEqualityComparer<SkillKey>
        {
            public bool Equals(SkillKey x, SkillKey y)
            {
                return x.skillID == y.skillID && x.level == y.level;
            }

            public int GetHashCode(SkillKey obj)
            {
                return obj.skillID.GetHashCode() ^ (obj.level.GetHashCode() << 16);
            }
        }

        public int skillID;
        public int level;

        public SkillKey()
        {
        }

        public SkillKey(int skillID, int level)
        {
            this.skillID = skillID;
            this.level = level;
        }
    }

    /// <summary>
    /// A state name within one weapon type; a skill's state name is only unique per weapon.
    /// </summary>
    private struct StateKey : IEquatable<StateKey>
    {
        public string stateName;
        public int weaponType;

        public bool Equals(StateKey other)
        {
            return stateName == other.stateName && weaponType == other.weaponType;
        }

        public override bool Equals(object obj)
        {
            return obj is StateKey && Equals((StateKey)obj);
        }

        public override int GetHashCode()
        {
            return (stateName != null ? stateName.GetHashCode() : 0) ^ weaponType;
        }
    }

    private static Dictionary<int, SkillBasicData> basicDataMap = new Dictionary<int, SkillBasicData>();
    private static Dictionary<StateKey, int> stateSkillMap = new Dictionary<StateKey, int>();
    private static Dictionary<string, int> anyWeaponStateSkillMap = new Dictionary<string, int>();
    private static Dictionary<SkillKey, SkillInitiativeData> initiativeDataMap = new Dictionary<SkillKey, SkillInitiativeData>(new SkillKey.Comparer());
    private static Dictionary<SkillKey, SkillPassiveData> passiveDataMap = new Dictionary<SkillKey, SkillPassiveData>(new SkillKey.Comparer());
    private static Dictionary<int, SkillAIData> aiDataMap = new Dictionary<int, SkillAIData>();

    /// <summary>
    /// Scratch key reused by the lookups; the maps only read it and never store it.
    /// </summary>
    private static SkillKey key = new SkillKey();

    #region Loading

    public static void InitBasicData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            SkillBasicData data = new SkillBasicData();
            data.From(t);
            if (basicDataMap.ContainsKey(data.skillID))
            {
                DebugEx.LogErrorFormatted("Duplicated skill basic data [{0}]", data.skillID);
                continue;
            }

            basicDataMap[data.skillID] = data;
            if (!string.IsNullOrEmpty(data.stateName))
            {
                StateKey sk = new StateKey { stateName = data.stateName, weaponType = data.weaponType };
                if (!stateSkillMap.ContainsKey(sk))
                {
                    stateSkillMap[sk] = data.skillID;
                }
                if (!anyWeaponStateSkillMap.ContainsKey(data.stateName))
                {
                    anyWeaponStateSkillMap[data.stateName] = data.skillID;
                }
            }
        }

        // Initiative rows loaded before their basic rows get their state now.
        foreach (var p in initiativeDataMap)
        {
            FillFromBasicData(p.Value);
        }
    }

    public static void InitInitiativeData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            SkillInitiativeData data = new SkillInitiativeData();
            data.From(t);
            SkillKey k = new SkillKey(data.skillID, data.level);
            if (!initiativeDataMap.ContainsKey(k))
            {
                FillFromBasicData(data);
                initiativeDataMap[k] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated skill initiative data [{0}] of level [{1}]", data.skillID, data.level);
            }
        }
    }

    public static void InitPassiveData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            SkillPassiveData data = new SkillPassiveData();
            data.From(t);
            SkillKey k = new SkillKey(data.skillID, data.level);
            if (!passiveDataMap.ContainsKey(k))
            {
                passiveDataMap[k] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated skill passive data [{0}] of level [{1}]", data.skillID, data.level);
            }
        }
    }

    public static void InitAIData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            SkillAIData data = new SkillAIData();
            data.From(t);
            if (!aiDataMap.ContainsKey(data.skillID))
            {
                aiDataMap[data.skillID] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated skill AI data [{0}]", data.skillID);
            }
        }
    }

    /// <summary>
    /// The initiative table carries no state name or mask; they come from the skill's basic row.
    /// </summary>
    private static void FillFromBasicData(SkillInitiativeData data)
    {
        SkillBasicData basic;
        if (basicDataMap.TryGetValue(data.skillID, out basic))
        {
            data.stateName = basic.stateName;
            data.skillMask = basic.skillMask;
        }
    }

    #endregion

    #region Skill tables

    public static SkillBasicData GetSkillBasicData(int skillID)
    {
        SkillBasicData data;
        return basicDataMap.TryGetValue(skillID, out data) ? data : null;
    }

    public static SkillBasicData GetSkillBasicData(string stateName, Player player)
    {
        return GetSkillBasicData(GetSkillID(stateName, player));
    }

    /// <summary>
    /// The id of the skill whose state is stateName, for the player's current weapon type first,
    /// then for any weapon. 0 when no skill has that state.
    /// </summary>
    public static int GetSkillID(string stateName, Player player)
    {
        if (string.IsNullOrEmpty(stateName))
        {
            return 0;
        }

        int skillID;
        if (player != null)
        {
            StateKey sk = new StateKey { stateName = stateName, weaponType = (int)player.weaponType };
            if (stateSkillMap.TryGetValue(sk, out skillID))
            {
                return skillID;
            }
        }

        return anyWeaponStateSkillMap.TryGetValue(stateName, out skillID) ? skillID : 0;
    }

    public static SkillInitiativeData GetSkillInitiativeData(int skillID, int level)
    {
        key.skillID = skillID;
        key.level = level;
        SkillInitiativeData data;
        return initiativeDataMap.TryGetValue(key, out data) ? data : null;
    }

    /// <summary>
    /// The table row with the player's skill mode applied. A mode makes a copy, so the shared row
    /// is never changed and callers may keep what they get.
    /// </summary>
    public static SkillInitiativeData GetSkillInitiativeData(int skillID, int level, Player player)
    {
        SkillInitiativeData data = GetSkillInitiativeData(skillID, level);
        if (data == null)
        {
            return null;
        }

        LuaTable info = GetPlayerInfo(player);
        if (info == null || getSkillMode == null)
        {
            return data;
        }

        LuaTable modeTable = getSkillMode(skillID, info);
        if (modeTable == null)
        {
            return data;
        }

        SkillModeData mode = new SkillModeData();
        mode.From(modeTable);
        return ApplySkillMode(data, mode);
    }

    /// <summary>
    /// The skill behind a state, at the level the player has it in weaponSlot (the skill slot the
    /// state was entered from).
    /// </summary>
    public static SkillInitiativeData GetSkillInitiativeData(string stateName, int weaponSlot, Player player)
    {
        int skillID = GetSkillID(stateName, player);
        LuaTable info = GetPlayerInfo(player);
        if (skillID == 0 || info == null || LuaFunctionHelper.GetSkillLevel == null)
        {
            return null;
        }

        object level = LuaFunctionHelper.GetSkillLevel(skillID, weaponSlot, info);
        if (level == null)
        {
            return null;
        }

        return GetSkillInitiativeData(skillID, Convert.ToInt32(level), player);
    }

    public static SkillPassiveData GetSkillPassiveData(SkillKey ski)
    {
        if (ski == null)
        {
            return null;
        }

        return GetSkillPassiveData(ski.skillID, ski.level);
    }

    public static SkillPassiveData GetSkillPassiveData(int skillID, int level)
    {
        key.skillID = skillID;
        key.level = level;
        SkillPassiveData data;
        return passiveDataMap.TryGetValue(key, out data) ? data : null;
    }

    public static SkillAIData GetSkillAIData(int skillID)
    {
        SkillAIData data;
        return aiDataMap.TryGetValue(skillID, out data) ? data : null;
    }

    public static SkillAIData GetSkillAIData(string stateName, Player player)
    {
        return GetSkillAIData(GetSkillID(stateName, player));
    }

    #endregion

    #region Player's skills

    public static SkillInitiativeData GetAttackSkillData(int attackStrategy, Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || getAttackSkillInfo == null)
        {
            return null;
        }

        return FromSkillInfo(getAttackSkillInfo(attackStrategy, info), player);
    }

    public static SkillInitiativeData GetDodgeSkillData(Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || getDodgeSkillInfo == null)
        {
            return null;
        }

        return FromSkillInfo(getDodgeSkillInfo(info), player);
    }

    public static SkillInitiativeData GetFurySkillData(Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || getFurySkillInfo == null)
        {
            return null;
        }

        return FromSkillInfo(getFurySkillInfo(info), player);
    }

    /// <summary>
    /// The skill in one of the player's skill slots; null for an empty slot.
    /// </summary>
    public static SkillInitiativeData GetEquippedSkillData(int equipSlot, Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || LuaFunctionHelper.GetEquippedSkillInfo == null)
        {
            return null;
        }

        return FromSkillInfo(LuaFunctionHelper.GetEquippedSkillInfo(equipSlot, info), player);
    }

    /// <summary>
    /// A fresh list of the player's passive skills.
    /// </summary>
    public static List<SkillKey> GetPassiveSkills(Player player)
    {
        List<SkillKey> keys = new List<SkillKey>();
        LuaTable info = GetPlayerInfo(player);
        if (info == null || LuaFunctionHelper.GetPassiveSkillsInfo == null)
        {
            return keys;
        }

        LuaTable skills = LuaFunctionHelper.GetPassiveSkillsInfo(info);
        if (skills == null)
        {
            return keys;
        }

        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(skills))
        {
            if (t != null)
            {
                keys.Add(new SkillKey(CommonExtern.GetIntLoosely(t, "skillID"), CommonExtern.GetIntLoosely(t, "level")));
            }
        }

        return keys;
    }

    public static int GetMaxSPRequirementBySkillConfig(Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkills == null)
        {
            return 0;
        }

        object ret = LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkills(info);
        return ret != null ? Convert.ToInt32(ret) : 0;
    }

    /// <summary>
    /// The default (all zero) when the player has no dragon info.
    /// </summary>
    public static DragonData GetDragonBaseInfo(Player player)
    {
        DragonData data = new DragonData();
        LuaTable info = GetPlayerInfo(player);
        if (info != null && getDragonBaseInfo != null)
        {
            LuaTable lt = getDragonBaseInfo(info);
            if (lt != null)
            {
                data.From(lt);
            }
        }

        return data;
    }

    #endregion

    #region Buff bonuses

    /// <summary>
    /// The status effect the player's melee hits add to their target; null for none.
    /// </summary>
    public static string GetMeleeBuff(Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || getMeleeBuff == null)
        {
            return null;
        }

        return getMeleeBuff(info);
    }

    public static DamBuffData GetDamBuff(Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || getDamBuff == null)
        {
            return null;
        }

        LuaTable lt = getDamBuff(info);
        if (lt == null)
        {
            return null;
        }

        DamBuffData data = new DamBuffData();
        data.From(lt);
        return data;
    }

    public static bool TestBuffImmune(string buffID, Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || testBuffImmune == null)
        {
            return false;
        }

        return testBuffImmune(buffID, info);
    }

    public static float GetBuffTimeBonus(string buffID, Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || getBuffTimeBonus == null)
        {
            return 0f;
        }

        return ToFloat(getBuffTimeBonus(buffID, info));
    }

    public static float GetDamOnByTargetBuffs(string[] buffs, Player player)
    {
        return GetDamBonusByBuffs(getDamOnByTargetBuffs, buffs, player);
    }

    public static float GetDamByByTargetBuffs(string[] buffs, Player player)
    {
        return GetDamBonusByBuffs(getDamByByTargetBuffs, buffs, player);
    }

    public static float GetDamOnBySelfBuffs(string[] buffs, Player player)
    {
        return GetDamBonusByBuffs(getDamOnBySelfBuffs, buffs, player);
    }

    public static float GetDamByBySelfBuffs(string[] buffs, Player player)
    {
        return GetDamBonusByBuffs(getDamByBySelfBuffs, buffs, player);
    }

    private static float GetDamBonusByBuffs(GetDamBonusByBuffDelegate hook, string[] buffs, Player player)
    {
        LuaTable info = GetPlayerInfo(player);
        if (info == null || hook == null || buffs == null || buffs.Length == 0)
        {
            return 0f;
        }

        return ToFloat(hook(buffs, info));
    }

    #endregion

    #region Helpers

    private static LuaTable GetPlayerInfo(Player player)
    {
        if (player == null || player.playerData == null)
        {
            return null;
        }

        return player.playerData.luaData;
    }

    /// <summary>
    /// A hook's skill-info table ("skillID", "level") to the player's data for that skill.
    /// </summary>
    private static SkillInitiativeData FromSkillInfo(LuaTable skillInfo, Player player)
    {
        if (skillInfo == null)
        {
            return null;
        }

        int skillID = CommonExtern.GetIntLoosely(skillInfo, "skillID");
        if (skillID == 0)
        {
            return null;
        }

        return GetSkillInitiativeData(skillID, CommonExtern.GetIntLoosely(skillInfo, "level"), player);
    }

    /// <summary>
    /// A copy of data with the mode's bonuses: efficiencies scaled by (1 + bonus), the SP ratio
    /// raised by the mode's, and effect ids replaced when the mode lists its own.
    /// </summary>
    private static SkillInitiativeData ApplySkillMode(SkillInitiativeData data, SkillModeData mode)
    {
        SkillInitiativeData copy = new SkillInitiativeData();
        copy.CopyFrom(data);

        float efficiencyScale = 1f + mode.efficiencyBonus;
        for (int i = 0; i < copy.efficiencies.Count; ++i)
        {
            copy.efficiencies[i] = copy.efficiencies[i] * efficiencyScale;
        }

        float projectileScale = 1f + mode.projectileEfficiencyBonus;
        for (int i = 0; i < copy.projectileEfficiencies.Count; ++i)
        {
            copy.projectileEfficiencies[i] = copy.projectileEfficiencies[i] * projectileScale;
        }

        copy.spRequirementBonus = copy.spRequirementBonus + mode.spRequirementBonus;

        if (mode.effectIDs.Count > 0)
        {
            CommonExtern.Refill(copy.effectIDs, mode.effectIDs);
        }
        if (mode.projectileEffectIDs.Count > 0)
        {
            CommonExtern.Refill(copy.projectileEffectIDs, mode.projectileEffectIDs);
        }

        return copy;
    }

    private static float ToFloat(object value)
    {
        return value != null ? Convert.ToSingle(value) : 0f;
    }

    #endregion
}
