/*
 * Holds static delegate slots through which C# calls functions supplied elsewhere: player, skill,
 * pet, weapon and inventory queries, UI opening and closing, and screen fades. Each field stays
 * null until something assigns it, and invoking an unassigned field throws a
 * NullReferenceException, so assignment must come before first use. Many queries return object or
 * LuaTable, so the caller must convert the result.
 */
using System;


public static class LuaFunctionHelper
{
    /// <summary>
    /// A plain Action, unlike the other slots, so any parameterless void method fits.
    /// </summary>
    public static Action Logout;
	public static GetSelfPlayerIDDelegate GetSelfPlayerID;
	public static GetSelfPlayerNameDelegate GetSelfPlayerName;
	public static GetSkillLevelDelegate GetSkillLevel;
	public static GetEquippedSkillInfoDelegate GetEquippedSkillInfo;
	public static GetPassiveSkillsInfoDelegate GetPassiveSkillsInfo;
	public static GetMaxSPRequirementOfEquippedSkillsDelegate GetMaxSPRequirementOfEquippedSkills;
	public static GetCurrentPetInfoDelegate GetCurrentPetInfo;
	public static GetCurrentGuardianPetInfoDelegate GetCurrentGuardianPetInfo;
	public static GetMainWeaponTypeDelegate GetMainWeaponType;
	public static GetWeaponClassTypeDelegate GetWeaponClassType;
	public static ContainsInventoryItemDelegate ContainInventoryItem;
	public static SetupCustomizationByCharacterDelegate SetupCustomizationByCharacter;
	public static OpenRuleUIDelegate OpenRuleUI;
	public static CloseUIDelegate CloseUI;
    public static OpenGameTipUIDelegate OpenGameTipUI;
    public static OpenTaskAimUIDelegate OpenTaskAimUI;
	public static GetLoadedUIObjectsDelegate GetLoadedUIObjects;
	public static GetFormattedLevelDelegate GetFormattedLevel;
	public static GetAllEquipedSkillStateNamesDelegate GetAllEquipedSkillStateNames;
	/// <summary>
	/// Both fades share BlackScreenDelegate, so one handler type serves either, and each takes an
	/// Action argument.
	/// </summary>
	public static BlackScreenDelegate FadeInBlackScreen;
	public static BlackScreenDelegate FadeOutBlackScreen;
	public static GetWeaponStarLevelDelegate GetWeaponStarLevel;
	public static IsWeaponAwakedDelegate IsWeaponAwaked;
	public static GetWeaponNextSkillEnhancmentDelegate GetWeaponNextSkillEnhancment;
	public static IsSkillIgnoredByAIDelegate IsSkillIgnoredByAI;

	/// <summary>
	/// Delegates that return object hand back an untyped value; callers must cast or convert it,
	/// and a cast to the wrong type throws.
	/// </summary>
	public delegate object GetSelfPlayerIDDelegate();
	public delegate object GetSelfPlayerNameDelegate();
	/// <summary>
	/// Takes a skill id, a slot and a playerInfo LuaTable; most delegates below likewise take
	/// playerInfo as their last argument.
	/// </summary>
	public delegate object GetSkillLevelDelegate(int skillID, int slot, LuaInterface.LuaTable playerInfo);
	public delegate LuaInterface.LuaTable GetEquippedSkillInfoDelegate(int slotIndex, LuaInterface.LuaTable playerInfo);
	public delegate LuaInterface.LuaTable GetPassiveSkillsInfoDelegate(LuaInterface.LuaTable playerInfo);
	public delegate object GetMaxSPRequirementOfEquippedSkillsDelegate(LuaInterface.LuaTable playerInfo);
	public delegate LuaInterface.LuaTable GetCurrentPetInfoDelegate(LuaInterface.LuaTable playerInfo);
	public delegate LuaInterface.LuaTable GetCurrentGuardianPetInfoDelegate(LuaInterface.LuaTable playerInfo);
	public delegate object GetMainWeaponTypeDelegate(LuaInterface.LuaTable playerInfo);
	public delegate object GetWeaponClassTypeDelegate(int slot, LuaInterface.LuaTable playerInfo);
	public delegate object ContainsInventoryItemDelegate(int itemID);
	public delegate void SetupCustomizationByCharacterDelegate(UnityEngine.GameObject character, LuaInterface.LuaTable characterInfo);
	public delegate void OpenRuleUIDelegate(string ruleID);
	public delegate void CloseUIDelegate(string uiName);
    /// <summary>
    /// The tip and task-aim delegates have the same signature but are distinct types, so each field
    /// needs its own handler.
    /// </summary>
    public delegate void OpenGameTipUIDelegate(string locID, float duration);
    public delegate void OpenTaskAimUIDelegate(string locID, float duration);
	public delegate LuaInterface.LuaTable GetLoadedUIObjectsDelegate();
	public delegate string GetFormattedLevelDelegate(int level);
	public delegate LuaInterface.LuaTable GetAllEquipedSkillStateNamesDelegate(LuaInterface.LuaTable playerInfo);
	public delegate void BlackScreenDelegate(Action onFinished);
	public delegate object GetWeaponStarLevelDelegate(int slot, LuaInterface.LuaTable playerInfo);
	public delegate object IsWeaponAwakedDelegate(int slot, LuaInterface.LuaTable playerInfo);
	public delegate LuaInterface.LuaTable GetWeaponNextSkillEnhancmentDelegate(int slot, LuaInterface.LuaTable playerInfo);
	public delegate object IsSkillIgnoredByAIDelegate(int skillID, LuaInterface.LuaTable playerInfo);
}
