/*
 * Sets up and tears down one battle scene. On Awake a Battle component snapshots the global render
 * settings, optionally creates spawn pools for monsters, puppets, effects and rewards, and adds a
 * scene-music object and an AI target group under itself. It then hands itself to
 * BattleManager.Init and, depending on BattleManager state, preloads reward prefabs and hit
 * effects. PreloadMonsters and PreloadPuppets read the stage's preload lists and warm the pools,
 * calling a Lua callback once every entry has reported done. Clear reverses the camera,
 * audio-listener and render-setting changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleJson;
using PathologicalGames;

/// <summary>
/// Keeps a copy of the global fog, ambient light and skybox settings so they can be put back after
/// a scene changes them. Store must run before Restore; otherwise Restore writes the fields'
/// default values, such as fog off, zero colours and a null skybox.
/// </summary>
public class RenderSettingsRestorer
{
    public bool fog;
    public Color fogColor;
    public FogMode fogMode;
    public float fogDensity;
    public float fogEndDistance;
    public float fogStartDistance;
    public Color ambientLight;

    /// <summary>
    /// Only the Material reference is kept, so changes made to that material's own properties are
    /// not undone by Restore.
    /// </summary>
    public Material skybox;

    public void Store()
    {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogMode = RenderSettings.fogMode;
        fogDensity = RenderSettings.fogDensity;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;
        ambientLight = RenderSettings.ambientLight;
        skybox = RenderSettings.skybox;
    }

    public void Restore()
    {
        RenderSettings.fog = this.fog;
        RenderSettings.fogColor = this.fogColor;
        RenderSettings.fogMode = this.fogMode;
        RenderSettings.fogDensity = this.fogDensity;
        RenderSettings.fogStartDistance = this.fogStartDistance;
        RenderSettings.fogEndDistance = this.fogEndDistance;
        RenderSettings.ambientLight = this.ambientLight;
        RenderSettings.skybox = this.skybox;
    }
}

public class Battle : MonoBehaviour
{
    public const string RICHAI_TARGET_GROUP = "RichAITargetGroup";

    /// <summary>
    /// One entry of a stage preload list: a character type key and how many instances to spawn into
    /// the pool ahead of time. A maxCount of 0 makes the entry count as finished without loading
    /// anything.
    /// </summary>
    public class PreloadInfo
    {
        public string type;
        public int maxCount;

        public void From(JsonObject jo)
        {
            type = jo.GetString("type");
            maxCount = jo.GetInt("maxCount");
        }
    }

    #region Getting elements

    /// <summary>
    /// Filled by RegisterSceneObject and emptied only by UnregisterSceneObject, except flags, which
    /// Clear also empties; all four lists are created in Awake and are null before it runs.
    /// </summary>
    public List<MonsterSpawner> monsterSpawners { get; private set; }
    public List<TreasureBox> treasureBoxes { get; private set; }
    public List<OrePoint> orePoints { get; private set; }
    public List<Flag> flags { get; private set; }

    #endregion

    #region Components and instances

    private GameObject sceneMusicGameObject;
    private RenderSettingsRestorer renderSettings = new RenderSettingsRestorer();

    #endregion

    #region Unity interface

    void Awake()
    {
        monsterSpawners = new List<MonsterSpawner>();
        treasureBoxes = new List<TreasureBox>();
        orePoints = new List<OrePoint>();
        flags = new List<Flag>();

        // The snapshot taken here is what Clear restores, so the settings in effect when this
        // component wakes are the ones brought back.
        renderSettings.Store();

        // PreloadMonster and PreloadPuppet index PoolManager.Pools by "Monster" and "Puppet", so
        // preloading relies on pools under those names existing. Parenting the pools to this
        // object ties their lifetime to the Battle object.
        if (SceneManager.stEnableSpawnPools)
        {
            var monsterPool = new GameObject(PoolKey.MakePoolName("Monster"));
            monsterPool.AddComponent<SpawnPool>();
            monsterPool.transform.parent = transform;

            var puppetPool = new GameObject(PoolKey.MakePoolName("Puppet"));
            puppetPool.AddComponent<SpawnPool>();
            puppetPool.transform.parent = transform;

            var fxPool = new GameObject(PoolKey.MakePoolName("FX"));
            fxPool.AddComponent<SpawnPool>();
            fxPool.transform.parent = transform;
		
			var rewardPool = new GameObject(PoolKey.MakePoolName("Reward"));
            rewardPool.AddComponent<SpawnPool>();
            rewardPool.transform.parent = transform;
        }

        // The tag lets this object be found by tag lookup; the AudioSource is added here with
        // default settings.
        this.sceneMusicGameObject = new GameObject("SceneMusic");
        this.sceneMusicGameObject.tag = "SceneMusic";
        this.sceneMusicGameObject.AddComponent<AudioSource>();
        this.sceneMusicGameObject.transform.parent = this.transform;

        // The name comes from the public constant, so other code can find this group by that name.
        var richAiTargetGroup = new GameObject(RICHAI_TARGET_GROUP);
        richAiTargetGroup.transform.parent = this.transform;

        // Init runs after the lists and child objects exist and before the calls below ask
        // BattleManager for the stage ID and stage type.
        Singleton<BattleManager>.Instance.Init(this);

        if (SceneManager.stEnableSpawnPools)
        {
            PreloadRewardPrefabs();
        }

        if (Singleton<BattleManager>.Instance.IsInBattleStage())
        {
            GameGlobalSettings.Instance.PreloadHitFXs();
        }
    }

    /// <summary>
    /// Reverses what Awake and Start changed globally: Start bound the main camera and turned the
    /// GUI audio listener off, and both are undone here, along with the render settings.
    /// </summary>
    public void Clear()
    {
        this.renderSettings.Restore();
        this.flags.Clear();

        Singleton<GameMainCamera>.Instance.SetCamera(null, null);
        ZENVOVIO.GameManager.Instance.EnableGUIAudioListener(true);

        CharacterManager.Clear();
        GameplayObject.ClearWorldMarks();
    }

    void Start()
    {
        Singleton<GameMainCamera>.Instance.SetCamera(SceneManager.GetCamera(), SceneManager.GetCameraTarget());
        ZENVOVIO.GameManager.Instance.EnableGUIAudioListener(false);

        SceneManager.AddToScene(ETCSingleton<ETCInput>.instance.gameObject, false);
    }

    void Update()
    {
        UpdateCharacterActivation();
    }
    #endregion

    /// <summary>
    /// Viewport-based activation runs only when neither full-map flag is set; in full-map battles
    /// this loop leaves characters alone. The count is read once at the start of the loop.
    /// </summary>
    private void UpdateCharacterActivation()
    {
        if( !Singleton<BattleManager>.Instance.isFullMapBattle &&
            !Singleton<BattleManager>.Instance.isFullMapActive )
        {
            Camera mainCamera = Singleton<GameMainCamera>.Instance.camera;

            for (int i = 0, imax = CharacterManager.fightableCharacters.Count; i < imax; ++i)
            {
                CharacterManager.fightableCharacters[i].UpdateActivationByViewport(mainCamera);
            }
        }
    }

    /// <summary>
    /// Returns quietly when the minimap is disabled or the prefab is missing. The Follower is
    /// attached only if the self player exists at call time; otherwise the minimap camera stays
    /// where it was spawned.
    /// </summary>
    public void InitMiniMap()
    {
        if (!Singleton<BattleManager>.Instance.isMinimapEnabled)
        {
            return;
        }

        GameObject prefab = GameGlobalSettings.Instance.miniMapOptions.camera;
        if (!prefab)
        {
            return;
        }

        GameObject miniCamera = GameObject.Instantiate(prefab) as GameObject;
        CommonExtern.AttachToParent(miniCamera.transform, this.transform, false);

        Player player = CharacterManager.selfPlayer;
        if (player)
        {
            Follower follow = CommonExtern.AddComponentSafe<Follower>(miniCamera);
            follow.target = player.transform;
        }
    }

    #region Pre-loads
    /// <summary>
    /// The stage's monster config is checked only for presence; its contents are not used here.
    /// </summary>
    private void PreloadRewardPrefabs()
    {
        JsonObject config = SceneManager.GetStageMonsterConfig(Singleton<BattleManager>.Instance.stageID);
		if(config == null)
		{
			return;
		}
		
		RewardManager.PreloadRewardPrefabs();
    }

    /// <summary>
    /// Returns the Resource handles of the loads started, and calls func once when every entry has
    /// reported done. For an empty or missing list, func is called at once and null is returned
    /// rather than an empty array. For example, with three entries where one has maxCount 0, that
    /// entry counts down 3 to 2 immediately, and func fires after the other two finish.
    /// </summary>
    public Resource[] PreloadMonsters(LuaFunction func)
    {
        JsonArray preloads = GetPreloadConfig("preloads");
        if (preloads == null || preloads.Count == 0)
        {
            // The return sits outside the if, so it runs whether or not func is null.
            if (func != null) func.Call(); return null;
        }

        ArrayList resList = new ArrayList();

        // The lambda captures this counter; each entry must call OneReqDone exactly once.
        // PreloadMonster does so on its early-return paths as well, so skipped entries still
        // count.
        int restLoadCount = preloads.Count;
        System.Action OneReqDone = () =>
        {
            --restLoadCount;
            if(restLoadCount == 0 && func != null)
            {
                func.Call();
            }
        };

        foreach (JsonObject jo in preloads)
        {
            PreloadInfo info = new PreloadInfo();
            info.From(jo);

            Resource res = PreloadMonster(info, OneReqDone);
            if (res != null)
            {
                resList.Add(res);
            }
        }

        // Entries that started no load add nothing, so the array can be shorter than the preload
        // list.
        Resource[] resArr = resList.ToArray(typeof(Resource)) as Resource[];
        return resArr;
    }

    /// <summary>
    /// Same flow as PreloadMonsters, but it reads the "preloadsPuppet" field and the puppet pool.
    /// </summary>
    public Resource[] PreloadPuppets(LuaFunction func)
    {
        JsonArray preloads = GetPreloadConfig("preloadsPuppet");
        if (preloads == null || preloads.Count == 0)
        {
            if (func != null) func.Call(); return null;
        }

        ArrayList resList = new ArrayList();

        int restLoadCount = preloads.Count;
        System.Action OneReqDone = () =>
        {
            --restLoadCount;
            if (restLoadCount == 0 && func != null)
            {
                func.Call();
            }
        };

        foreach (JsonObject jo in preloads)
        {
            PreloadInfo info = new PreloadInfo();
            info.From(jo);

            Resource res = PreloadPuppet(info, OneReqDone);
            if (res != null)
            {
                resList.Add(res);
            }
        }

        Resource[] resArr = resList.ToArray(typeof(Resource)) as Resource[];
        return resArr;
    }

    /// <summary>
    /// Returns null when the stage config is missing, the field is absent, or its value is not a
    /// JSON array.
    /// </summary>
    private JsonArray GetPreloadConfig(string field)
    {
        JsonObject config = SceneManager.GetStageMonsterConfig(Singleton<BattleManager>.Instance.stageID);
        if (config != null)
        {
            object params1;
            if (config.TryGetValue(field, out params1))
            {
                return params1 as JsonArray;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads the prefab, spawns maxCount instances into the pool and initialises each one. Once
    /// every instance has reported, it despawns them all so the pool keeps them ready, then calls
    /// loadedCB once. For example, with maxCount 2, restCnt goes 2 to 1 to 0, and both instances
    /// are despawned together.
    /// </summary>
    private Resource PreloadMonster(PreloadInfo info, System.Action loadedCB)
    {
        if (info.maxCount == 0)
        {
            loadedCB(); return null;
        }
        string prefabName = MonsterDataManager.GetMonsterPrefab(info.type);
        if (string.IsNullOrEmpty(prefabName))
        {
            loadedCB(); return null;
        }
        // The returned Resource tracks the load; the callback below may run later than this
        // return.
        return ResourceManager.Instance.LoadCharacter(prefabName, (GameObject prefab) => 
        {
            if (prefab == null)
            {
                DebugEx.LogErrorFormatted("Failed to preload: type={0}, maxCount={1}", info.type, info.maxCount);
                loadedCB(); return;
            }

            List<Transform> monList = new List<Transform>();
            int restCnt = info.maxCount;
            System.Action OneReqDone = () =>
            {
                --restCnt;
                if (restCnt == 0)
                {
                    // Despawning waits until all instances have reported, so the pool ends up
                    // holding maxCount separate instances instead of reusing one repeatedly.
                    for (int i = 0; i < monList.Count; ++i)
                    {
                        PoolManager.Pools["Monster"].Despawn(monList[i]);
                    }
                    loadedCB();
                }
            };

            for (int i = 0; i < info.maxCount; i++)
            {
                var tsfm = PoolManager.Pools["Monster"].Spawn(prefab.transform);
                monList.Add(tsfm);

                FightableCharacter monster = tsfm.GetComponent<FightableCharacter>();
                // An instance without a FightableCharacter counts as done at once, but it stays in
                // monList and is still despawned.
                if (!monster)
                {
                    OneReqDone();
                }
                else
                {
                    monster.InitCharacter();
                    monster.InitUI();

                    var fxes = MonsterDataManager.GetMonsterBaseFXs(info.type);
                    foreach (BaseFXConfig fx in fxes)
                    {
                        CharacterManager.AddPreloadFX(fx.fxName);
                    }

                    // The countdown relies on PreloadMonsterPlayer invoking OneReqDone once for
                    // this instance.
                    MonsterDataManager.PreloadMonsterPlayer(tsfm.gameObject, info.type, OneReqDone);
                }
            } 
        });
    }

    /// <summary>
    /// Like PreloadMonster, except each instance reports done right after its init. loadedCB
    /// therefore fires inside the spawn loop, once the last instance is initialised.
    /// </summary>
    private Resource PreloadPuppet(PreloadInfo info, System.Action loadedCB)
    {
        if (info.maxCount == 0)
        {
            loadedCB(); return null;
        }

        var puppetData = PuppetDataManager.GetPuppetData(info.type);
        if (puppetData == null)
        {
            loadedCB(); return null;
        }
        return ResourceManager.Instance.LoadCharacter(puppetData.prefab, (GameObject prefab) =>
        {
            if (prefab == null)
            {
                DebugEx.LogErrorFormatted("Failed to preload: type={0}, maxCount={1}", info.type, info.maxCount);
                loadedCB(); return;
            }

            List<Transform> puppetList = new List<Transform>();
            int restCnt = info.maxCount;
            System.Action OneReqDone = () =>
            {
                --restCnt;
                if (restCnt == 0)
                {
                    for (int i = 0; i < puppetList.Count; ++i)
                    {
                        PoolManager.Pools["Puppet"].Despawn(puppetList[i]);
                    }
                    loadedCB();
                }
            };

            for (int i = 0; i < info.maxCount; i++)
            {
                var tsfm = PoolManager.Pools["Puppet"].Spawn(prefab.transform);
                puppetList.Add(tsfm);

                FightableCharacter puppet = tsfm.GetComponent<FightableCharacter>();
                if (!puppet)
                {
                    OneReqDone();
                }
                else
                {
                    puppet.InitCharacter();
                    puppet.InitUI();

                    OneReqDone();
                }
            }
        });
    }
    #endregion

    #region Register scene object
    /// <summary>
    /// The object is offered to all four typed lists. The "as" cast yields null for non-matching
    /// types, so it lands only in the list of its own type, and an object already listed is not
    /// added twice.
    /// </summary>
    public void RegisterSceneObject(Object obj)
    {
        this.RegisterImpl<MonsterSpawner>(monsterSpawners, obj);
        this.RegisterImpl<TreasureBox>(treasureBoxes, obj);
        this.RegisterImpl<OrePoint>(orePoints, obj);
        this.RegisterImpl<Flag>(flags, obj);
    }

    public void UnregisterSceneObject(Object obj)
    {
        this.UnregisterImpl<MonsterSpawner>(monsterSpawners, obj);
        this.UnregisterImpl<TreasureBox>(treasureBoxes, obj);
        this.UnregisterImpl<OrePoint>(orePoints, obj);
        this.UnregisterImpl<Flag>(flags, obj);
    }

    /// <summary>
    /// Unity's bool conversion is false for null as well as for destroyed objects, so neither is
    /// added.
    /// </summary>
    private void RegisterImpl<T>(List<T> list, Object obj) where T : Object
    {
        T element = obj as T;
        if (element && !list.Contains(element))
        {
            list.Add(element);
        }
    }

    private void UnregisterImpl<T>(List<T> list, Object obj) where T : Object
    {
        T element = obj as T;
        if (element && list.Contains(element))
        {
            list.Remove(element);
        }
    }
    #endregion
}
