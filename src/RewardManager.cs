/*
 * Keeps static reward, treasure box and monster kill bonus configuration loaded from Lua tables,
 * and passes drop requests between gameplay objects and Lua functions. A Request method records
 * the drop position under a request id and then calls the matching Lua function. Lua answers
 * through RequestRewardCallback with the same id, which spawns reward prefabs at the recorded
 * position and forgets the id. Picking a spawned reward reports back through
 * LuaRequestPickingReward.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class RewardManager {
    /// <summary>
    /// One entry of a drop answer. Its id is looked up as a rewardID in GenerateRewards, and its
    /// guid becomes the spawned reward's guid.
    /// </summary>
    public class RewardItemInfo {
        public int id;
        public int count;
        public int guid;

        public void From(LuaTable lt) {
            id = CommonExtern.GetInt(lt, "id");
            count = CommonExtern.GetInt(lt, "count");
            guid = CommonExtern.GetInt(lt, "guid");
        }
    }

    public class RewardInfo {
        public List<RewardItemInfo> rewards = new List<RewardItemInfo>();

        /// <summary>
        /// Reads the "rewards" array. A missing or null array leaves the list empty, so nothing
        /// spawns.
        /// </summary>
        public void From(LuaTable lt) {
            LuaTable rewardsTable;
            if (lt.TryGetValue("rewards", out rewardsTable)) {
                if (rewardsTable != null) {
                    foreach (LuaTable itemLT in rewardsTable.GetArrayEnumerator<LuaTable>()) {
                        RewardItemInfo itemInfo = new RewardItemInfo();
                        itemInfo.From(itemLT);
                        rewards.Add(itemInfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// State held between a Request call and its callback. isTreasureBox marks requests whose
    /// callback spawns nothing here.
    /// </summary>
    public class RequestContext {
        public bool isTreasureBox;
        public Vector3 pos;
    }

    /// <summary>
    /// Number of instances spawned and returned to the pool for each distinct prefab in
    /// PreloadRewardPrefab.
    /// </summary>
    private const int DEFAULT_REPLOAD_REWARD_COUNT = 8;

    // 请求怪物掉落
    public static LuaFunction LuaRequestReward;
    // 拾取
    public static LuaFunction LuaRequestPickingReward;
    // 请求罐子掉落
    public static LuaFunction LuaRequestPotReward;
    // 请求宝箱掉落
    public static LuaFunction LuaRequestTreasureBoxReward;

    public static MonsterKillBoundsData monsterKillBonusData {
        get;
        private set;
    }

    /// <summary>
    /// Config maps are keyed by config id and filled by the Init methods, where the first row for
    /// an id wins.
    /// </summary>
    private static Dictionary<int, RewardData> rewardDataMap = new Dictionary<int, RewardData>();
    /// <summary>
    /// Keyed by request id, which is the Unity instance id of the source object or the caller's
    /// reqID. An entry lives from its request until its callback.
    /// </summary>
    private static Dictionary<int, RequestContext> requestContexts = new Dictionary<int, RequestContext>();
    private static Dictionary<int, TreasureBoxData> treasureBoxDataMap = new Dictionary<int, TreasureBoxData>();

    static RewardManager() {
        monsterKillBonusData = new MonsterKillBoundsData();
    }

    /// <summary>
    /// Rows come from the array part of lt. A repeated rewardID keeps the first row and logs an
    /// error; for example, rows with ids 5, 7 and 5 store two entries.
    /// </summary>
    public static void InitRewardItemData(LuaTable lt) {
        foreach (LuaTable child in lt.GetArrayEnumerator<LuaTable>()) {
            RewardData data = new RewardData();
            data.From(child);
            if (!rewardDataMap.ContainsKey(data.rewardID)) {
                rewardDataMap[data.rewardID] = data;
            }
            else {
                DebugEx.LogErrorFormatted("Duplicated data for reward [{0}]", data.rewardID);
            }
        }
    }

    public static void InitTreasureBoxData(LuaTable lt) {
        foreach (LuaTable child in lt.GetArrayEnumerator<LuaTable>()) {
            TreasureBoxData data = new TreasureBoxData();
            data.From(child);
            if (!treasureBoxDataMap.ContainsKey(data.treasureBoxID)) {
                treasureBoxDataMap[data.treasureBoxID] = data;
            }
            else {
                DebugEx.LogErrorFormatted("Duplicated data for treasure box [{0}]", data.treasureBoxID);
            }
        }
    }

    public static void InitMonsterKillBonus(LuaTable lt) {
        monsterKillBonusData.From(lt);
    }

    /// <summary>
    /// Returns null for unknown ids, which GenerateRewards logs and skips.
    /// </summary>
    public static RewardData GetRewardData(int rewardID) {
        if (rewardDataMap.ContainsKey(rewardID)) {
            return rewardDataMap[rewardID];
        }
        return null;
    }

    public static TreasureBoxData GetTreasureBoxData(int treasureBoxID) {
        if (treasureBoxDataMap.ContainsKey(treasureBoxID)) {
            return treasureBoxDataMap[treasureBoxID];
        }
        return null;
    }

    /// <summary>
    /// A known box whose keyItemID is 0 needs no key and returns true. Otherwise Lua is asked
    /// whether the inventory holds keyItemID. An unknown box, a missing helper or a null result all
    /// give false.
    /// </summary>
    public static bool HasKeyForTreasureBox(int treasureBoxID) {
        TreasureBoxData treasureBoxData = GetTreasureBoxData(treasureBoxID);
        if (treasureBoxData != null) {
            if (treasureBoxData.keyItemID == 0) {
                return true;
            }
            if (LuaFunctionHelper.ContainInventoryItem != null) {
                var ret = LuaFunctionHelper.ContainInventoryItem.Invoke(treasureBoxData.keyItemID);
                if (ret != null) {
                    return System.Convert.ToBoolean(ret);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The monster's instance id doubles as the request id, so a second request for the same
    /// monster before its callback arrives is logged and dropped. The context is stored before the
    /// Lua call so the callback can find the drop position.
    /// </summary>
    public static void RequestMonsterReward(IMonster monster) {
        FightableCharacter owner = monster.GetCharacter();
        int monsterID = owner.GetInstanceID();
        if (requestContexts.ContainsKey(monsterID)) {
            DebugEx.LogErrorFormatted("Duplicated reward request for monster [{0}] - id [{1}]", owner.name, monsterID);
            return;
        }

        RequestContext context = new RequestContext() {
            pos = owner.transform.position
        };
        requestContexts.Add(monsterID, context);

        if (LuaRequestReward == null) {
            DebugEx.LogError("LuaRequestReward is not set yet.");
        }
        else {
            LuaRequestReward.Call(monsterID, monster.GetMonsterID(), monster.GetMonsterType(), monster.GetLevel());
        }

    }

    public static void RequestPotReward(Pot pot) {
        int id = pot.GetInstanceID();
        if (requestContexts.ContainsKey(id)) {
            DebugEx.LogErrorFormatted("Duplicated reward request for pot [{0}] - id [{1}]", pot.name, id);
            return;
        }
        RequestContext context = new RequestContext() {
            pos = pot.transform.position
        };
        requestContexts.Add(id, context);
        if (LuaRequestPotReward == null) {
            DebugEx.LogError("LuaRequestPotReward is not set yet.");
        }
        else {
            LuaRequestPotReward.Call(id, pot.potID);
        }
    }

    /// <summary>
    /// Caller-chosen reqID shares the same map as instance ids, so a reqID equal to any pending id
    /// is rejected as a duplicate.
    /// </summary>
    public static void RequestPotRewardAt(int reqID, int potID, UnityEngine.Vector3 pos) {
        if (requestContexts.ContainsKey(reqID)) {
            DebugEx.LogErrorFormatted("Duplicated reward request for pot - id [{0}]", reqID);
            return;
        }
        RequestContext context = new RequestContext() {
            pos = pos
        };
        requestContexts.Add(reqID, context);

        if (LuaRequestPotReward == null) {
            DebugEx.LogError("LuaRequestPotReward is not set yet.");
        }
        else {
            LuaRequestPotReward.Call(reqID, potID);
        }
    }

    /// <summary>
    /// Marks the context as a treasure box and also passes the box's guid to Lua.
    /// </summary>
    public static void RequestTreasureBoxReward(TreasureBox treasureBox) {
        int id = treasureBox.GetInstanceID();
        if (requestContexts.ContainsKey(id)) {
            DebugEx.LogErrorFormatted("Duplicated reward request for treasureBox [{0}] - id [{1}]", treasureBox.name, id);
            return;
        }
        RequestContext context = new RequestContext() {
            isTreasureBox = true,
            pos = treasureBox.transform.position
        };
        requestContexts.Add(id, context);
        if (LuaRequestTreasureBoxReward == null) {
            DebugEx.LogError("LuaRequestTreasureBoxReward is not set yet.");
        }
        else {
            LuaRequestTreasureBoxReward.Call(id, treasureBox.treasureBoxID, treasureBox.treasureBoxGuid);
        }
    }


    /// <summary>
    /// An unknown id is logged and ignored. For a known id, rewards spawn only when the table is
    /// non-empty and the request is not a treasure box. In every such case the entry is removed, so
    /// the same id can be requested again.
    /// </summary>
    public static void RequestRewardCallback(int id, LuaTable jo) {
        if (requestContexts.ContainsKey(id)) {
            if (jo != null && jo.Count > 0) {
                RequestContext context = requestContexts[id];
                if (!context.isTreasureBox && jo != null) {
                    RewardInfo rewardInfo = new RewardInfo();
                    rewardInfo.From(jo);
                    GenerateRewards(context.pos, rewardInfo.rewards);
                }
            }
            requestContexts.Remove(id);
        }
        else {
            DebugEx.LogErrorFormatted("Invalid callback with id [{0}] for reward request.", id);
        }
    }

    /// <summary>
    /// Each entry resolves its config row by id and loads the prefab through a callback. The prefab
    /// is spawned at the request position with a random rotation about up, from the "Reward" pool
    /// when it exists. Unknown ids are logged and skipped, and a failed load logs a warning.
    /// </summary>
    private static void GenerateRewards(Vector3 pos, List<RewardItemInfo> rewards) {
        for (int i = 0; i < rewards.Count; ++i) {
            RewardData data = GetRewardData(rewards[i].id);
            if (data != null) {
                // The config object is shared by every drop of this row and the loads may complete
                // after the loop, so each drop's guid is set on it again just before Setup copies it.
                int guid = data.guid = rewards[i].guid;
                ResourceManager.Instance.LoadReward(data.prefab, (UnityEngine.GameObject prefabGO) => {
                    if (prefabGO != null) {
                        GameObject rewardGO;
                        if (PathologicalGames.PoolManager.Pools.ContainsKey("Reward")) {
                            Transform rewardTransform = PathologicalGames.PoolManager.Pools["Reward"].Spawn(prefabGO, pos, MathHelper.RandomRatationByUp());
                            rewardGO = rewardTransform.gameObject;
                        }
                        else {
                            rewardGO = GameObject.Instantiate(prefabGO, pos, MathHelper.RandomRatationByUp()) as GameObject;
                            SceneManager.AddToScene(rewardGO);
                        }
                        Reward reward = rewardGO.GetComponent<Reward>();
                        data.guid = guid;
                        // Setup copies guid, itemID and rewardID into the Reward's own RewardData,
                        // so later writes to the shared row do not reach this instance.
                        reward.Setup(data);
                    }
                    else {
                        DebugEx.LogWarning("failed to load reward:" + data.prefab);
                    }
                });
            }
            else {
                DebugEx.LogErrorFormatted("Cannot find the config for reward [{0}]", rewards[i].id);
            }
        }
    }

    /// <summary>
    /// Sends Lua the rewardID together with the per-drop guid copied at Setup.
    /// </summary>
    public static void PickReward(RewardData itemData) {
        LuaRequestPickingReward.Call(itemData.rewardID, itemData.guid);
    }

    /// <summary>
    /// The dictionary removes repeated prefab names, so three rows sharing one prefab give one
    /// preload. Nothing happens when the "Reward" pool is absent.
    /// </summary>
    public static void PreloadRewardPrefabs() {
        Dictionary<string, bool> prefabMap = new Dictionary<string, bool>();
        foreach (var rewardData in rewardDataMap.Values) {
            prefabMap[rewardData.prefab] = true;
        }
        if (PathologicalGames.PoolManager.Pools.ContainsKey("Reward")) {
            PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["Reward"];
            foreach (string prefab in prefabMap.Keys) {
                PreloadRewardPrefab(pool, prefab);
            }
        }
    }

    /// <summary>
    /// Calls Init on each spawned instance so its state effects are preloaded. Every instance stays
    /// spawned until the first loop ends, so DEFAULT_REPLOAD_REWARD_COUNT live instances exist at
    /// once before all of them go back to the pool.
    /// </summary>
    private static void PreloadRewardPrefab(PathologicalGames.SpawnPool pool, string prefab) {
        ResourceManager.Instance.LoadReward(prefab, (UnityEngine.GameObject prefabGO) => {
            if (prefabGO != null) {
                List<Transform> bufferList = new List<Transform>();
                for (int i = 0; i < DEFAULT_REPLOAD_REWARD_COUNT; ++i) {
                    Transform rewardTransform = pool.Spawn(prefabGO);
                    bufferList.Add(rewardTransform);
                    Reward reward = rewardTransform.GetComponent<Reward>();
                    if (reward != null) {
                        reward.Init();
                    }
                }
                for (int i = 0; i < bufferList.Count; ++i) {
                    pool.Despawn(bufferList[i]);
                }
            }
        });
    }

}
