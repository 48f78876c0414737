/*
 * Picks which AI assets a weapon needs. Depending on whether BattleManager reports a battle stage,
 * it uses the battle or the lobby AI set from the global settings. It optionally adds the main AI
 * entry that matches the weapon type, then adds every common AI for that type or for all types.
 * Results go into a dictionary keyed by AI name, with animation overrides attached only to the
 * main AI.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponTypeConverter
{
    public static WeaponFlag ToFlag(WeaponType type)
    {
        // WeaponType values start at 1, so type 1 maps to bit 0, type 2 to bit 1; None (0) does
        // not map to a valid bit.
        int flag = 1 << ((int)type - 1);
        return (WeaponFlag)flag;
    }
}

public class AILoadInfo
{
    public string aiName;
    public bool isMainAI;
    public int priority;

    public AnimOverrideInfo[] animOverrideInfos;
}

public class Weapon : MonoBehaviour
{
    public WeaponType weaponType;
    public GameObject secondaryPrefab;

    public AnimOverrideInfo[] animOverrideInfos;

    /// <summary>
    /// Common AIs are added after the main one, and entries are stored by name with overwrite. A
    /// common AI with the same name as the main AI therefore replaces it and drops isMainAI and the
    /// overrides; entries already in the dictionary are overwritten the same way.
    /// </summary>
    public void GetAILoadInfos(Dictionary<string, AILoadInfo> loadInfos, bool loadAsMainAI)
    {
        if (loadAsMainAI)
        {
            GameGlobalSettings.WeaponAIOptions.AIInfo mainAI = GetMainAI();
            if (mainAI != null)
            {
                AddAIToLoad(loadInfos, mainAI.aiName, true, mainAI.priority);
            }
        }

        foreach (GameGlobalSettings.WeaponAIOptions.AIInfo ai in GetCommonAIs())
        {
            AddAIToLoad(loadInfos, ai.aiName, false, ai.priority);
        }
    }

    private void AddAIToLoad(Dictionary<string, AILoadInfo> loadInfos, string aiName, bool isMainAI, int priority)
    {
        if (string.IsNullOrEmpty(aiName))
        {
            return;
        }
        AILoadInfo loadInfo = new AILoadInfo();
        loadInfo.aiName = aiName;
        loadInfo.isMainAI = isMainAI;
        loadInfo.priority = priority;
        loadInfo.animOverrideInfos = isMainAI ? animOverrideInfos : null;

        loadInfos[aiName] = loadInfo;
    }

    /// <summary>
    /// The first main AI entry with a matching weapon type wins; later matches are ignored.
    /// </summary>
    private GameGlobalSettings.WeaponAIOptions.AIInfo GetMainAI()
    {
        GameGlobalSettings.WeaponAIOptions.AISet aiSet = GetAISet();
        foreach (GameGlobalSettings.WeaponAIOptions.AIInfo ai in aiSet.mainAIs)
        {
            if (ai.weaponType == weaponType)
            {
                return ai;
            }
        }
        return null;
    }

    /// <summary>
    /// This is a lazy iterator, so the AI set is chosen when enumeration starts, not when the
    /// method is called.
    /// </summary>
    private IEnumerable<GameGlobalSettings.WeaponAIOptions.AIInfo> GetCommonAIs()
    {
        GameGlobalSettings.WeaponAIOptions.AISet aiSet = GetAISet();
        foreach (GameGlobalSettings.WeaponAIOptions.AIInfo ai in aiSet.commonAIs)
        {
            // None entries apply to every weapon type.
            if (ai.weaponType == weaponType || ai.weaponType == WeaponType.None)
            {
                yield return ai;
            }
        }
    }

    private GameGlobalSettings.WeaponAIOptions.AISet GetAISet()
    {
        GameGlobalSettings.WeaponAIOptions options = GameGlobalSettings.Instance.weaponAIOptions;
        if (Singleton<BattleManager>.Instance.IsInBattleStage())
        {
            return options.battleAI;
        }
        else
        {
            return options.lobbyAI;
        }
    }
}
