/*
 * Holds the settings of the current battle and turns creation messages coming from Lua into spawns
 * in the scene. Init stores the Battle, subscribes the message handlers and empties the spawner
 * and flag tables, and Clear releases the Battle and unsubscribes them. Each Execute…Action method
 * registers an array of spawner objects under an event name. When the matching OnCreate… message
 * arrives, every live spawner in that array looks up its own entry by name in the message's info
 * table, and the registration is then removed. The class also moves the camera when players die or
 * revive, pauses the scene during dialogues and reports ore counts.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class BattleManager : Singleton<BattleManager>
{
	public Battle battle { get; private set; }
	public int stageID { get; set; }
    public float stageTime { get; set; }
    public int stageLevel { get; set; }
    public int stageLevelAddition { get; set; }
    public float monsterHPBonus { get; set; }
    public float monsterAttackBonus { get; set; }
    public bool isInBossStage { get; set; }
    public bool isFullMapBattle { get; set; }
    public bool isFullMapActive { get; set; }
    public bool isMinimapEnabled { get; set; }
    public bool listenMonsterDamaged { get; set; }

    public bool isBattleStarted { get; set; }
    public bool isBattleEnded { get; set; }
    public bool autoSwitchCameraToPlayer { get; set; }
    public bool autoSwitchCameraToMonster { get; set; }
    public bool enablePlayerIntro { get; set; }
    public bool disableSpawnerFinding { get; set; }
    public bool canIgnoreSlaveDamText { get; set; }
    /// <summary>
    /// Starts true. While it is false, OnCreateMonster returns at once, so arrays registered with
    /// ExecuteCreateMonsterAction stay in the map and spawn nothing.
    /// </summary>
    private bool _monsterNeedServerVerify = true;
    public bool monsterNeedServerVerify { 
        get { return _monsterNeedServerVerify; } 
        set { _monsterNeedServerVerify = value; } 
    }

    /// <summary>
    /// Starts true. While it is false, OnCreateTreasureBox ignores every message. Flags have no
    /// such switch.
    /// </summary>
    private bool _treasureBoxNeedServerVerify = true;
    public bool treasureBoxNeedServerVerify
    {
        get { return _treasureBoxNeedServerVerify; }
        set { _treasureBoxNeedServerVerify = value; }
    }

    /// <summary>
    /// These three maps are keyed by event name and each entry is consumed once. It is set by an
    /// Execute…Action call, and a second call for the same name replaces the array. The matching
    /// OnCreate… handler removes it after spawning. Init empties these maps; Clear leaves them as
    /// they are.
    /// </summary>
    private Dictionary<string, GameObject[]> monsterSpawnersMap = new Dictionary<string, GameObject[]>();
    private Dictionary<string, GameObject[]> treasureBoxSpawnersMap = new Dictionary<string, GameObject[]>();
    private Dictionary<string, GameObject[]> flagSpawnersMap = new Dictionary<string, GameObject[]>();
    /// <summary>
    /// Flags by guid, filled by AddFlag and read by OnSetFlagState. Both Init and Clear empty it.
    /// </summary>
    private Dictionary<int, Flag> flagMaps = new Dictionary<int, Flag>();


    public delegate bool IsStageCompletedDelegate(int stageID);
    /// <summary>
    /// IsStageCompleted reports false while this is unset.
    /// </summary>
    public IsStageCompletedDelegate isStageCompleted;

	public void Init(Battle battle) {
		this.battle = battle;

        // Clear removes each listener added here.
        Messenger.AddListener<string>("OnStartDialogue", OnStartDialogue);
        Messenger.AddListener<string>("OnFinishDialogue", OnFinishDialogue);
        Messenger.AddListener<LuaTable>("OnCreateMonster", OnCreateMonster);
        Messenger.AddListener<LuaTable>("OnCreateTreasureBox", OnCreateTreasureBox);
        Messenger.AddListener<Player>("OnPlayerDead", OnPlayerDead);
        Messenger.AddListener<int>("OnPlayerRelive", OnPlayerRelive);
        Messenger.AddListener<LuaTable>("OnCreateFlag", OnCreateFlag);
        Messenger.AddListener<LuaTable>("OnSetFlagState", OnSetFlagState);

        // Spawner registrations left over from an earlier battle are dropped, so an old event name
        // cannot trigger old objects.
        PlayerResourceCache.ClearInvalidCaches();
        monsterSpawnersMap.Clear();
        treasureBoxSpawnersMap.Clear();
        flagSpawnersMap.Clear();
        flagMaps.Clear();

        ZENVOVIO.GameManager.Instance.EnableGUI(true);
	}

    public void Clear()
    {
        // The Battle is cleared and released only when its bool test passes. The listeners are
        // removed in every case.
        if(battle)
        {
            battle.Clear();
            battle = null;
        }

        Messenger.RemoveListener<string>("OnStartDialogue", OnStartDialogue);
        Messenger.RemoveListener<string>("OnFinishDialogue", OnFinishDialogue);
        Messenger.RemoveListener<LuaTable>("OnCreateMonster", OnCreateMonster);
        Messenger.RemoveListener<LuaTable>("OnCreateTreasureBox", OnCreateTreasureBox);
        Messenger.RemoveListener<LuaTable>("OnCreateFlag", OnCreateFlag);
        Messenger.RemoveListener<LuaTable>("OnSetFlagState", OnSetFlagState);
        Messenger.RemoveListener<Player>("OnPlayerDead", OnPlayerDead);
        Messenger.RemoveListener<int>("OnPlayerRelive", OnPlayerRelive);
        flagMaps.Clear();
    }

    /// <summary>
    /// Runs only when an auto-switch mode is on. If the revived player is the local one, the camera
    /// returns to them. Otherwise it follows the revived player only while the local player is
    /// still dead.
    /// </summary>
    private void OnPlayerRelive(int playerID)
    {
        if (autoSwitchCameraToPlayer || autoSwitchCameraToMonster)
        {
            if(CharacterManager.IsSelfPlayer(playerID))
            {
                GameMainCamera.Instance.SetFollowTarget(CharacterManager.selfPlayer.transform);
            }
            else if(CharacterManager.selfPlayer.isDead)
            {
                GameMainCamera.Instance.SetFollowTarget(CharacterManager.GetPlayer(playerID).transform);
            }
        }
    }

    /// <summary>
    /// Only the local player's death moves the camera. With autoSwitchCameraToPlayer set, the
    /// monster branch is never tried, even if no living player is found. If nothing living is
    /// found, the camera stays where it is.
    /// </summary>
    private void OnPlayerDead(Player player)
    {
        if(!player.isSelf)
        { 
            return;
        }

        if(autoSwitchCameraToPlayer)
        {
            // Takes the first living player in list order.
            foreach(Player p in CharacterManager.players)
            {
                if(!p.isDead)
                {
                    GameMainCamera.Instance.SetFollowTarget(p.transform);
                    break;
                }
            }
        }
        else if(autoSwitchCameraToMonster)
        {
            foreach(Monster m in CharacterManager.monsters)
            {
                if(!m.isDead)
                {
                    GameMainCamera.Instance.SetFollowTarget(m.transform);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A stage ID of 0 means no battle stage is loaded.
    /// </summary>
    public bool IsInBattleStage()
    {
        return stageID != 0;
    }

    private void OnStartDialogue(string dialogueID)
    {
        // While a dialogue runs, the cutscene manager is told not to resume the game when a
        // cutscene ends. OnFinishDialogue turns this back on and resumes.
        CutsceneManager.Instance.needResumeGameOnFinished = false;
        SceneManager.Pause();
    }

    private void OnFinishDialogue(string dialogueID)
    {
        CutsceneManager.Instance.needResumeGameOnFinished = true;
        SceneManager.Resume();
    }

    public void ExecuteCreateFlagAction(string eventName, GameObject[] flagSpawners)
    {
        this.flagSpawnersMap[eventName] = flagSpawners;
    }

    /// <summary>
    /// Expects "createFlagInfos" and "eventName" in the message. If either lookup fails, an error
    /// is logged and the registration is kept. After a successful pass the registration is removed,
    /// so a repeat message for the same event only logs an error.
    /// </summary>
    public void OnCreateFlag(LuaTable data)
    {
        LuaTable createFlagInfos;
        if (!data.TryGetValue("createFlagInfos", out createFlagInfos))
        {
            DebugEx.LogErrorFormatted("Cannot find createFlagInfos from [{0}]", data.ToJson());
            return;
        }

        string eventName = data.GetString("eventName");
        if (!this.flagSpawnersMap.ContainsKey(eventName))
        {
            DebugEx.LogErrorFormatted("Cannot find flag spanwers for [{0}], spawnersMap size:{1}, stageID:{2}",
                eventName, this.flagSpawnersMap.Count, this.stageID);
            return;
        }
        var flagSpawners = this.flagSpawnersMap[eventName];
        foreach (var spawnerObj in flagSpawners)
        {
            // Null or destroyed entries in the array are skipped.
            if (spawnerObj)
            {
                ExecuteFlagSpawner(spawnerObj, createFlagInfos);
            }
        }
        this.flagSpawnersMap.Remove(eventName);
    }

    /// <summary>
    /// Objects without a FlagSpawner are ignored. The first info entry whose "flagSpawner" equals
    /// the spawner's object name supplies the guid. If no entry matches, nothing spawns.
    /// </summary>
    public void ExecuteFlagSpawner(GameObject spawnerObj, LuaTable createflagInfos)
    {
        FlagSpawner spawner = spawnerObj.GetComponent<FlagSpawner>();
        if (!(bool)spawner)
        {
            return;
        }
        foreach (LuaTable ct in createflagInfos.GetArrayEnumerator<LuaTable>())
        {
            string flagSpawnerName = ct.GetString("flagSpawner");
            if (flagSpawnerName == spawner.name)
            {
                int guid = ct.GetInt("flagGuid");
                spawner.Spawn(guid);
                break;
            }
        }
    }

    public void OnSetFlagState(LuaTable data)
    {
        int guid = data.GetInt("flagGuid");
        // The integer state is cast directly to the enum.
        Flag.CaptureState state = (Flag.CaptureState)data.GetInt("state");
        int teamID = data.GetInt("teamID");
        string statusName = data.GetString("statusName");
        DebugEx.LogFormatted("OnSetFlagState state {0}, guid {1}", state, guid);
        Flag flag;
        // An unknown guid or a destroyed flag is ignored after the log line.
        if (!flagMaps.TryGetValue(guid, out flag) || !(bool)flag)
        {
            return;
        }
        flag.OnSetFlagState(state, teamID, statusName);
    }

    public void AddFlag(int guid, Flag flag)
    {
        flagMaps[guid] = flag;
    }

    public void ExecuteCreateTreasureBoxAction(string eventName, GameObject[] treasureBoxSpawners)
    {
        this.treasureBoxSpawnersMap[eventName] = treasureBoxSpawners;
    }

    /// <summary>
    /// Follows the same lookup, consume and remove flow as OnCreateFlag, but is gated by
    /// treasureBoxNeedServerVerify.
    /// </summary>
    private void OnCreateTreasureBox(LuaTable data)
    {
        if (!treasureBoxNeedServerVerify)
        {
            return;
        }

        LuaTable createTreasureBoxInfos;
        if (!data.TryGetValue("createTreasureBoxInfos", out createTreasureBoxInfos))
        {
            DebugEx.LogErrorFormatted("Cannot find createTreasureBoxInfos from [{0}]", data.ToJson());
            return;
        }

        string eventName = data.GetString("eventName");
        if (!this.treasureBoxSpawnersMap.ContainsKey(eventName))
        {
            DebugEx.LogErrorFormatted("Cannot find treasure spanwers for [{0}], spawnersMap size:{1}, stageID:{2}",
                eventName, this.treasureBoxSpawnersMap.Count, this.stageID);
            return;
        }
        var treasureBoxSpawners = this.treasureBoxSpawnersMap[eventName];
        foreach (var spawnerObj in treasureBoxSpawners)
        {
            if (spawnerObj)
            {
                ExecuteTreasureBoxSpawner(spawnerObj, createTreasureBoxInfos);
            }
        }
        this.treasureBoxSpawnersMap.Remove(eventName);
    }

    /// <summary>
    /// Matches on "treasureBoxSpawner" against the spawner's object name, stores that entry's guid
    /// on the spawner, then spawns. Only the first match is used.
    /// </summary>
    private void ExecuteTreasureBoxSpawner(GameObject spawnerObj, LuaTable createTreasureBoxInfos)
    {
        TreasureBoxSpawner spawner = spawnerObj.GetComponent<TreasureBoxSpawner>();
        if (!(bool)spawner)
        {
            return;
        }
        foreach (LuaTable ct in createTreasureBoxInfos.GetArrayEnumerator<LuaTable>())
        {
            string treasureBoxSpawnerName = ct.GetString("treasureBoxSpawner");
            if (treasureBoxSpawnerName == spawner.name)
            {
                int treasureBoxGuid = ct.GetInt("treasureBoxGuid");
                spawner.treasureBoxGuid = System.Convert.ToInt32(treasureBoxGuid);
                spawner.Spawn();
                break;
            }
        }
    }

	public void ExecuteCreateMonsterAction(string eventName, GameObject[] monsterSpawners)
    {
        this.monsterSpawnersMap[eventName] = monsterSpawners;
    }

    /// <summary>
    /// Follows the same flow as the flag and treasure box handlers, but is gated by
    /// monsterNeedServerVerify.
    /// </summary>
    private void OnCreateMonster(LuaTable data)
    {
        if (!monsterNeedServerVerify)
        {
            return;
        }
        LuaTable createMonsterInfos;
        if (!data.TryGetValue("createMonsterInfos", out createMonsterInfos))
        {
            DebugEx.LogErrorFormatted("Cannot find createMonsterInfos from [{0}]", data.ToJson());
            return;
        }

        string eventName = data.GetString("eventName");
        if (!this.monsterSpawnersMap.ContainsKey(eventName))
        {
            DebugEx.LogErrorFormatted("Cannot find monster spanwers for [{0}], spawnersMap size:{1}, stageID:{2}",
                eventName, this.monsterSpawnersMap.Count, this.stageID);
            return;
        }
        var monsterSpawners = this.monsterSpawnersMap[eventName];
        foreach(var spawnerObj in monsterSpawners)
        {
            if(spawnerObj)
            {
                ExecuteSpawner(spawnerObj, createMonsterInfos);
            }
        }
        this.monsterSpawnersMap.Remove(eventName);
    }

    /// <summary>
    /// A single buffer reused across calls. It is cleared before each fill, and the same list
    /// instance is handed to every spawner's SetMonsterIDs.
    /// </summary>
    private List<int> monsterIDList = new List<int>();
    private void ExecuteSpawner(GameObject spawnerObj, LuaTable creationInfos)
    {
        // The object is activated before the component check. It therefore ends up active even
        // when it has no MonsterSpawner or no matching entry.
        spawnerObj.SetActive(true);
        MonsterSpawner spawner = spawnerObj.GetComponent<MonsterSpawner>();
        if (!(bool)spawner)
        {
            return;
        }
        foreach(LuaTable ct in creationInfos.GetArrayEnumerator<LuaTable>())
        {
            string monsterSpawnerName = ct.GetString("monsterSpawner");
            if(monsterSpawnerName == spawner.name)
            {
                LuaTable infos;
                // A matching entry without "monsterIDs" still ends the search, and nothing spawns.
                if (ct.TryGetValue("monsterIDs", out infos))
                {
                    monsterIDList.Clear();
                    foreach (object monsterID in infos.GetArrayEnumerator<object>())
                    {
                        monsterIDList.Add(System.Convert.ToInt32(monsterID));
                    }
                    spawner.SetMonsterIDs(monsterIDList);
                    // "characterTeam" is optional. When it is absent, the spawner keeps whatever
                    // team it already had.
                    object monsterTeam = ct["characterTeam"];
                    if (monsterTeam != null)
                    {
                        spawner.monsterTeam = System.Convert.ToInt32(monsterTeam);
                    }
                    spawner.Spawn();
                }

                break;
            }
        }
    }

    public void ShowKillBonus(MonsterKillBonusType bonusType)
    {
		// None is never broadcast.
		if (bonusType != MonsterKillBonusType.None)
		{
			Messenger.Broadcast<MonsterKillBonusType>("OnMonsterKillBonus", bonusType);
		}
    }

    /// <summary>
    /// A null callback is ignored. Otherwise the Lua function is called with no arguments once the
    /// cutscene manager's wait completes.
    /// </summary>
    public void WaitCutscene(LuaFunction callback)
    {
        if (callback != null)
        {
            CutsceneManager.Instance.WaitPlayingCutscene(() =>
            {
                callback.Call();
            });
        }
    }

    /// <summary>
    /// With no Battle held, registration and unregistration requests are silently dropped.
    /// </summary>
    public void RegisterSceneObject(UnityEngine.Object obj)
    {
        if(battle)
        {
            battle.RegisterSceneObject(obj);
        }
    }

    public void UnregisterSceneObject(UnityEngine.Object obj)
    {
        if (battle)
        {
            battle.UnregisterSceneObject(obj);
        }
    }

    /// <summary>
    /// Turns on fury for every registered monster, not only bosses.
    /// </summary>
    public void SetBossRaged()
    {
        foreach (Monster m in CharacterManager.monsters)
        {
            m.EnableFuryMode(true);
        }
    }

    public void OnBattleStart()
    {
        if (battle)
        {
            battle.InitMiniMap();
        }
    }

    /// <summary>
    /// Counts ore points that pass the bool test and are not yet dug, then broadcasts (active,
    /// total). For example, 5 points with 2 dug and 1 destroyed give (2, 5). With no Battle the
    /// broadcast is (0, 0).
    /// </summary>
    public void NotifyOrePointCountChanged()
    {
        int activeOreCount = 0;
        int totalOreCount = 0;

        if (battle)
        {
            totalOreCount = battle.orePoints.Count;
            for (int i = 0; i < totalOreCount; ++i)
            {
                OrePoint op = battle.orePoints[i];
                if (op && !op.isDigged)
                {
                    activeOreCount++;
                }
            }
        }

        Messenger.Broadcast<int, int>("OnOrePointCountChanged", activeOreCount, totalOreCount);
    }

    public bool IsCurrentStageCompoleted()
    {
        return IsStageCompleted(stageID);
    }

    public bool IsStageCompleted(int stageID)
    {
        if (isStageCompleted != null)
        {
            return isStageCompleted(stageID);
        }
        return false;
    }

}
