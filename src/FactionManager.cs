/*
 * Lazily created singleton that decides whether two FightableCharacters are hostile or friendly
 * and builds opponent and friend lists from CharacterManager.fightableCharacters. When both
 * characters have a team other than −1, the team comparison decides. Otherwise faction flag tables
 * are checked. The Find methods fill one shared scratch list, optionally filter it with a
 * predicate, pick a target through UtilEx and then clear the list. A predicate therefore must not
 * call back into these methods while that list is in use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 受击者在计算伤害 - 只要胜利列表 - 不关系认领它们的阵营
/// 
/// 目前规则:
/// 第一条:需要根据不同类型的阵营进行敌对关系构建
/// 第二条:应该提供构建某个实体的阵营列表
/// </summary>
public class FactionManager
{
    private FactionManager()
    {

    }

    private static FactionManager _instance;

    public static FactionManager Instance
    {
        get
        {
            // Created on first access; the constructor is private.
            if (_instance == null)
            {
                _instance = new FactionManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 阵营预执行缓存数据 
    /// </summary>
    private List<FightableCharacter> localListForOptimization = new List<FightableCharacter>();

    // 不细分某个玩家
    private static Faction[][] AGAINST_FACTIONS = new Faction[][]{
		new Faction[]{ Faction.Player, Faction.Monster | Faction.PlayerPK },
		new Faction[]{ Faction.Monster, Faction.Player | Faction.PlayerPK },
		new Faction[]{ Faction.PlayerPK, Faction.Player | Faction.Monster }
	};

    /// <summary>
    /// Each row pairs a flag mask for a with one for b. Player and Monster are each friendly to
    /// their own kind, while PlayerPK matches no friendly row and is hostile to both other
    /// factions, but not to itself.
    /// </summary>
    private static Faction[][] FRIENDLY_FACTIONS = new Faction[][] { 
        new Faction[] { Faction.Player, Faction.Player },
        new Faction[] { Faction.Monster, Faction.Monster }
    };
	
    // 判断是否敌友阵营
    public bool IsAgainstFaction( FightableCharacter a, FightableCharacter b )
    {
        // −1 means no team. Two set teams decide on their own, ignoring factions, so characters
        // with different teams are hostile even if they share a faction.
        if (a.characterTeam != -1 && b.characterTeam != -1)
            return a.characterTeam != b.characterTeam;

        for (int i = 0; i < AGAINST_FACTIONS.Length; ++i)
        {
            // Factions are tested as flags, so a character carrying several bits matches every row
            // any of them fits.
            if ((AGAINST_FACTIONS[i][0] & a.faction) != 0 && (AGAINST_FACTIONS[i][1] & b.faction) != 0)
                return true;
        }
        return false;
    }

    public bool IsFriendlyFaction(FightableCharacter a, FightableCharacter b)
    {
        if (a.characterTeam != -1 && b.characterTeam != -1)
            return a.characterTeam == b.characterTeam;
        
        for (int i = 0; i < FRIENDLY_FACTIONS.Length; ++i)
        {
            if ((FRIENDLY_FACTIONS[i][0] & a.faction) != 0 && (FRIENDLY_FACTIONS[i][1] & b.faction) != 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 根据对战关系构建敌对列表
    /// </summary>
    public void GetOpponents( FightableCharacter character, ref List<FightableCharacter> opponents )
    {
        // 强制锁住的时候这里断掉
        if (UtilEx.IsValid(character.lockedOpponent))
        {
            // A valid locked opponent is the only entry added, with no faction check. The list is
            // appended to, never cleared here.
            opponents.Add(character.lockedOpponent);
        }
        else
        {
            var candidates = CharacterManager.fightableCharacters;

            for (int i = 0; i < candidates.Count; ++i)
            {
                FightableCharacter compareCharacter = candidates[i];
                if (compareCharacter.IsValid())
                {
                    // 判断敌友阵营
                    if (compareCharacter != character && IsAgainstFaction(character, compareCharacter))
                    {
                        opponents.Add(compareCharacter);
                    }
                }
            }
        }
    }

    public void GetFriends(FightableCharacter character, ref List<FightableCharacter> firends, bool includeSelf = false)
    {
        var candidates = CharacterManager.fightableCharacters;

        for (int i = 0; i < candidates.Count; ++i)
        {
            FightableCharacter compareCharacter = candidates[i];
            if (compareCharacter.IsValid())
            {
                // 判断友方阵营
                if (IsFriendlyFaction(character, compareCharacter))
                {
                    // Self passes the friendly test on its own, so includeSelf alone decides
                    // whether it is added.
                    if (includeSelf || compareCharacter != character)
                    {
                        firends.Add(compareCharacter);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 不传radius的时候确保能找到自己
    /// </summary>
    /// <param name="character"></param>
    /// <param name="radius"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public FightableCharacter FindOpponent( FightableCharacter character, float radius = Mathf.Infinity, CharacterFindMode mode = CharacterFindMode.Closest)
    {
        // With an infinite radius, every valid opponent is a candidate.
        return FindOpponent(character, null, radius, mode);
    }

    public FightableCharacter FindOpponent(FightableCharacter character, System.Predicate<FightableCharacter> predicate, float radius = Mathf.Infinity, CharacterFindMode mode = CharacterFindMode.Closest)
    {
        // The scratch list is empty on entry because each Find method clears it after use.
        GetOpponents(character, ref  localListForOptimization);

        // 对敌方阵营进行二次筛选
        if (predicate != null)
        {
            // Keeps only the candidates the predicate accepts.
            localListForOptimization.RemoveAll((c) => { return !predicate(c); });
        }

        FightableCharacter rc = FindTarget(localListForOptimization, character.transform.position, radius, mode);

        // Cleared so the next Find call starts empty.
        localListForOptimization.Clear();

        return rc;
    }

    public FightableCharacter FindFriend( FightableCharacter character, float radius = Mathf.Infinity, CharacterFindMode mode = CharacterFindMode.Closest)
    {
        return FindFriend(character, null, radius, mode);
    }

    public FightableCharacter FindFriend( FightableCharacter character, System.Predicate<FightableCharacter> predicate, float radius = Mathf.Infinity, CharacterFindMode mode = CharacterFindMode.Closest)
    {
        // Self is left out because includeSelf keeps its default.
        GetFriends(character, ref localListForOptimization);

        if (predicate != null)
        {
            localListForOptimization.RemoveAll((c) => { return !predicate(c); });
        }

        FightableCharacter rc = FindTarget(localListForOptimization, character.transform.position, radius, mode);

        localListForOptimization.Clear();

        return rc;
    }

    // 根据条件查找目标
    private FightableCharacter FindTarget(List<FightableCharacter> targets, Vector3 center, float radius, CharacterFindMode mode)
    {
        return UtilEx.FindCharacter(targets, center, radius, mode);
    }

    // 自动锁人
    public FightableCharacter FindOpponentToLock(FightableCharacter character, Vector3 dir, AutoLockInfo lockInfo)
    {
        // Candidates come from the same opponent rules, including the locked-opponent shortcut.
        GetOpponents(character, ref localListForOptimization);

        FightableCharacter rc = UtilEx.FindOpponentToLock(localListForOptimization, character.transform.position, dir, lockInfo);

        localListForOptimization.Clear();

        return rc;
    }
}
