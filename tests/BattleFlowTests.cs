/*
 * Drives the stage flow in-process: each test builds a level in code, or from bundles written into
 * a temp downloads folder, passes it to SceneManager.Init, advances frames with StandInDriver, and
 * asserts on scene state, Messenger broadcasts and Lua globals. Many of the objects involved are
 * static or singletons and outlive a test: the BattleManager fields, SceneManager, Messenger
 * listeners, Lua hooks held as static delegates, PoolManager pools and cached data rows. The
 * constructor and Dispose reset them, and each test removes its own listeners in finally blocks.
 * StartManagers has to run before WriteBundle, since it creates the temp folder and points
 * persistentDataPath at it. Tests that need Lua but no bundles call only StartLua.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using PathologicalGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The stage and what happens in it: J18 scene load, J19 battle setup/teardown, J20 preloads,
    // J21 monster spawning, J22 treasure boxes and flags, J23 stage event handlers, J24 cutscenes,
    // J25 game status, J43 pots, J44 drops, J45 dialogues, J46 guide boards and NPC text,
    // J47 camera, J48 effects, J49 audio.
    public class BattleFlowTests : IDisposable
    {
        /// <summary>
        /// The current test's Lua state, set by StartLua (directly or through StartManagers);
        /// Dispose destroys it only when a test created one.
        /// </summary>
        LuaScriptMgr lua;
        /// <summary>
        /// Temp folder used as persistentDataPath; it stays null unless StartManagers ran, and
        /// Dispose relies on that to decide whether to restore the old path and delete the folder.
        /// </summary>
        string persistent;
        /// <summary>
        /// The persistentDataPath in force before StartManagers, which Dispose puts back.
        /// </summary>
        string oldPersistent;

        public BattleFlowTests()
        {
            // Reset both here and at the end of Dispose, so every test starts from the same driver
            // state whatever the previous test left running.
            StandInDriver.Reset();
            // Battle, the stage handlers and the camera reach the game through GameManager.Instance.
            // Its start stops at the first manager it asks the framework for (none here); Instance
            // and the GUI are set by then.
            new GameObject("GameManager").AddComponent<ZENVOVIO.GameManager>();
        }

        /// <summary>
        /// Undoes every piece of shared state the tests touch, ending with the Lua state and the
        /// temp folder. The BattleManager fields go back to the values the tests take as their
        /// starting point: stage 0, battle not ended, not a full-map battle, no player intro,
        /// server verification of monsters on, and no HP bonus.
        /// </summary>
        public void Dispose()
        {
            BattleManager bm = Singleton<BattleManager>.Instance;
            bm.Clear();
            bm.stageID = 0;
            bm.isBattleEnded = false;
            bm.isFullMapBattle = false;
            bm.enablePlayerIntro = false;
            bm.monsterNeedServerVerify = true;
            bm.monsterHPBonus = 0f;
            SceneManager.Init(null);
            SceneManager.Clear();
            CharacterManager.Clear();
            // These hooks are static delegates that tests set from Lua. Left in place, they would
            // point at functions of the Lua state destroyed below.
            LuaFunctionHelper.FadeInBlackScreen = null;
            LuaFunctionHelper.GetSelfPlayerID = null;
            LuaFunctionHelper.FadeOutBlackScreen = null;
            MonsterDataManager.preloadMonsterPlayer = null;
            // Stops any cutscene a test left playing, so its completion cannot pause or resume the
            // next test's stage.
            CutsceneManager.Instance.Stop();
            if (lua != null)
            {
                lua.Destroy();
            }
            if (persistent != null)
            {
                // Back to the usual folder, so later loads look there again.
                Application.persistentDataPath = oldPersistent;
                // Created again once the original path is back, just as StartManagers created one
                // for the temp folder.
                new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>();
                // Recursive delete of the test's folder. It happens after the path is restored, so
                // nothing created afterwards points into a folder that no longer exists.
                Directory.Delete(persistent, true);
            }
            StandInDriver.Reset();
        }

        // The managers a stage loads through, as the Managers prefab holds them, with the
        // downloaded-files folder in a temp dir: bundles written there win over the streaming copy.
        // The config bundle holds the given files (name -> JSON); Lua runs through the Wraps.
        void StartManagers(Dictionary<string, string> configFiles)
        {
            // Saved before it is overwritten, so Dispose can restore it.
            oldPersistent = Application.persistentDataPath;
            // A fresh GUID in "N" format (32 hex digits, no hyphens) gives every test its own
            // folder. Files left by another run can therefore never be read as this test's
            // bundles.
            persistent = Path.Combine(Path.GetTempPath(), "BattleFlowTests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = persistent;
            new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>().streamingVersionNewer = false;

            string configDir = Path.Combine(persistent, "src", "config");
            foreach (KeyValuePair<string, string> file in configFiles)
            {
                // Dots in a key become folders: "stage.monsters" is written to
                // src/config/stage/monsters.json.
                string path = Path.Combine(configDir, file.Key.Replace('.', '/') + ".json");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Value);
            }
            // Created even when configFiles is empty (J18 and J48 pass an empty dictionary), so
            // the packer always finds the folder.
            Directory.CreateDirectory(configDir);
            // The config bundle lands at <persistent>/android/config.assetbundle, next to the
            // bundles WriteBundle writes under android/<folder>.
            Example.BundlePacker.PackConfig(configDir, Path.Combine(persistent, "android", "config.assetbundle"));

            AddGlobalSettings();

            // ResourceManager's path tables are static and filled once a process; a second instance
            // logs that and works on the first one's tables.
            new GameObject("ResourceManager").AddComponent<ResourceManager>();
            new GameObject("ConfigLoader").AddComponent<ConfigLoader>();
            // ConfigLoader.Init reports completion through a callback. The test polls for it for
            // up to 100 frames, and the assert fails it if the config never loads.
            bool loaded = false;
            ConfigLoader.Init(() => loaded = true);
            Assert.True(StandInDriver.RunUntil(() => loaded, 100));

            // Lua starts last, once the config has loaded.
            StartLua();
        }

        void StartLua()
        {
            lua = new LuaScriptMgr();
            lua.Start();
        }

        // The scene's GameGlobalSettings, with the arrays Unity's serializer never leaves null.
        static void AddGlobalSettings()
        {
            // Created inactive and filled before activation. In Unity, components added to an
            // inactive object get no Awake or OnEnable until it is activated, so the settings
            // already hold their arrays when they wake, as a deserialized scene object would.
            GameObject settings = new GameObject("GameGlobalSettings");
            settings.SetActive(false);
            GameGlobalSettings global = settings.AddComponent<GameGlobalSettings>();
            global.weaponHitOptions = new GameGlobalSettings.WeaponHitOptions { hitOptions = new GameGlobalSettings.WeaponHitOptions.WeaponOption[0] };
            global.characterOptions = new GameGlobalSettings.CharacterOptions { allowedStatesOnLock = new string[0] };
            settings.SetActive(true);
        }

        // A bundle (android/<folder>/<name>.assetbundle) holding one prefab.
        void WriteBundle(string folder, string name, string prefabJson)
        {
            // Source folder <persistent>/src/<folder>/<name>, packed to
            // <persistent>/android/<folder>/<name>.assetbundle. For example, ("character",
            // "goblin") gives android/character/goblin.assetbundle. It needs persistent set, so it
            // only works after StartManagers.
            string dir = Path.Combine(persistent, "src", folder, name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name + ".prefab.json"), prefabJson);
            Example.BundlePacker.PackFolder(dir, Path.Combine(persistent, "android", folder, name + ".assetbundle"));
        }

        // A monster placed in the scene by code: the state machine its character code looks up
        // and the Monster (with the array Unity's serializer never leaves null).
        static Monster AddMonster(string name, Vector3 position)
        {
            // Same inactive-then-activate order as AddGlobalSettings: the position and the empty
            // showHeadInfoStates array are set before Monster and AIBehaviors wake.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<AIBehavior.AIBehaviors>();
            Monster monster = go.AddComponent<Monster>();
            monster.showHeadInfoStates = new string[0];
            go.SetActive(true);
            SceneManager.AddToScene(go, false);
            return monster;
        }

        // A level as the scene bundle holds it: SceneConfig (gets the Battle), the scene camera and
        // its target, and two maps whose children have meshes for static batching.
        static GameObject BuildLevel()
        {
            // The level is returned still inactive, so tests can add spawners, handlers and fields
            // to it before they pass it to SceneManager.Init.
            GameObject level = new GameObject("Stage101");
            level.SetActive(false);
            Child(level, "SceneConfig");
            GameObject cam = Child(level, "SceneCamera");
            cam.AddComponent<Camera>();
            // The camera target's position (3, 0, 4) is the anchor J47 uses to compute where the
            // camera comes to rest.
            Child(level, "SceneCameraTarget").transform.position = new Vector3(3, 0, 4);
            // Ground under the characters' feet (a controller's capsule reaches 1 below its centre).
            GameObject ground = Child(level, "Ground");
            // The box is 1 high with its centre at y -1.5, so its top is at y -1: exactly where
            // the capsule of a character standing at y 0 ends.
            ground.transform.position = new Vector3(0, -1.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            foreach (string map in new[] { "Map01", "Map02" })
            {
                GameObject mapObj = Child(level, map);
                mapObj.AddComponent<StaticBatching>();
                // An empty mesh is enough to give StaticBatching something to combine. J18 watches
                // this MeshFilter's sharedMesh change as maps are switched.
                Child(mapObj, "Rock").AddComponent<MeshFilter>().sharedMesh = new Mesh();
            }
            return level;
        }

        /// <summary>
        /// Setting transform.parent keeps the child's world position, so positions set afterwards
        /// are world positions too.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        // The level of BuildLevel as a scene bundle holds it, without the ground.
        const string LevelPrefab = @"{""name"":""Stage101"",""children"":[{""name"":""SceneConfig""},
            {""name"":""SceneCamera"",""components"":[{""type"":""Camera""}]},
            {""name"":""SceneCameraTarget"",""transform"":{""position"":[3,0,4]}},
            {""name"":""Map01"",""components"":[{""type"":""StaticBatching""}],
                ""children"":[{""name"":""Rock"",""components"":[{""type"":""MeshFilter"",""fields"":{""sharedMesh"":""Rock""}}]}]},
            {""name"":""Map02"",""components"":[{""type"":""StaticBatching""}],
                ""children"":[{""name"":""Rock"",""components"":[{""type"":""MeshFilter"",""fields"":{""sharedMesh"":""Rock""}}]}]}]}";

        /// <summary>
        /// Loads the level from its scene bundle through Lua and checks it arrives active and
        /// current, with a Battle on SceneConfig and Map01 as the current map. It then checks map
        /// switching swaps the batched meshes, and that pausing twice and resuming once locks and
        /// unlocks the game, with each listener hearing a single broadcast.
        /// </summary>
        [Fact]
        public void J18_SceneInitBatchesTheMapAndPauseLocksTheGame()
        {
            // The Managers prefab's SceneManager names the map to batch.
            GameObject managers = new GameObject("Managers");
            // Inactive while defaultMapName is set, so SceneManager wakes with the map name
            // already in place.
            managers.SetActive(false);
            managers.AddComponent<SceneManager>().defaultMapName = "Map01";
            managers.SetActive(true);
            StartManagers(new Dictionary<string, string>());
            WriteBundle("scenes", "stage101", LevelPrefab);

            // The Lua callback stores the loaded object in globals. DoString returns the chunk's
            // results as an object array, so [0] is the first value, and it is null while
            // levelName is still nil.
            lua.DoString("ResourceManager.Instance:LoadScene('Stage101', function(go) level = go; levelName = go.name end)");
            Assert.True(StandInDriver.RunUntil(() => lua.DoString("return levelName")[0] != null, 100));
            GameObject level = (GameObject)lua.DoString("return level")[0];

            Assert.Equal(level.name, lua.DoString("return levelName")[0]);
            Assert.True(level.activeSelf);
            Assert.Same(level, SceneManager.GetCurLevelInstance());
            Assert.NotNull(level.transform.Find("SceneConfig").GetComponent<Battle>());
            GameObject map1 = SceneManager.FindObject("Map01");
            // The mesh taken while Map01 is current is the one the later switch back must restore.
            Mesh rockMesh = map1.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
            Assert.Same(map1, SceneManager.GetCurMap());

            // Switching maps uncombines the previous one; switching back restores its source mesh.
            SceneManager.SetCurMap(SceneManager.FindObject("Map02"));
            Assert.Null(map1.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh);
            SceneManager.SetCurMap(map1);
            Assert.Same(rockMesh, map1.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh);

            // Records the order of the pause and resume broadcasts. The assert at the end expects
            // exactly one of each, although Pause is called twice.
            List<string> heard = new List<string>();
            Callback onPause = () => heard.Add("pause");
            Callback onResume = () => heard.Add("resume");
            Messenger.AddListener("SceneManager.PauseGame", onPause);
            Messenger.AddListener("SceneManager.ResumeGame", onResume);
            try
            {
                // The key is pressed before pausing, so the assert below can show that the pause
                // releases it.
                InputManager.Instance.OnBattleKey(BattleKeyType.Attack, BattleKeyState.KeyDown);
                SceneManager.Pause();
                SceneManager.Pause();
                Assert.True(SceneManager.isGamePaused);
                Assert.True(GameMainCamera.Instance.lockZoom);
                Assert.True(CharacterManager.IsLockingCharacters());
                Assert.False(InputManager.Instance.IsBattleKeyDown(BattleKeyType.Attack));

                SceneManager.Resume();
                Assert.False(SceneManager.isGamePaused);
                Assert.False(GameMainCamera.Instance.lockZoom);
                Assert.False(CharacterManager.IsLockingCharacters());
                Assert.Equal(new[] { "pause", "resume" }, heard);
            }
            finally
            {
                // Messenger is static: listeners left registered would also hear later tests'
                // pauses.
                Messenger.RemoveListener("SceneManager.PauseGame", onPause);
                Messenger.RemoveListener("SceneManager.ResumeGame", onResume);
            }
        }

        /// <summary>
        /// Initialising a built level creates the Battle, its pools, its music source and its
        /// RichAI target group, and binds the camera and input on the next frame. Each frame it
        /// then hides and shows characters by view, pauses on dialogues, and Clear undoes it all.
        /// </summary>
        [Fact]
        public void J19_BattleCreatesPoolsAndCameraAndClearUndoesIt()
        {
            // Fog starts off, so the later assert can tell that Clear restores the value from
            // before the stage (false) rather than leaving the stage's true.
            RenderSettings.fog = false;
            GameObject level = BuildLevel();
            SceneManager.Init(level);
            Battle battle = level.GetComponentInChildren<Battle>();

            Assert.Same(battle, Singleton<BattleManager>.Instance.battle);
            foreach (string pool in new[] { "Monster", "Puppet", "FX", "Reward" })
            {
                Assert.True(PoolManager.Pools.ContainsKey(pool), pool);
            }
            Assert.NotNull(battle.transform.Find("SceneMusic").GetComponent<AudioSource>());
            Assert.NotNull(battle.transform.Find(Battle.RICHAI_TARGET_GROUP));

            // The camera binding and the reparenting of ETCInput under the level are checked only
            // after a frame has run.
            StandInDriver.Frame();
            Assert.Same(SceneManager.GetCamera(), GameMainCamera.Instance.camera);
            Assert.Same(level.transform, ETCInput.instance.transform.parent);

            // Each frame characters out of the camera's view are switched off, and on again in view.
            AddGlobalSettings();
            // Per the asserts that follow, z -50 is outside the scene camera's view and z 20
            // inside it.
            Monster goblin = AddMonster("goblin01", new Vector3(3, 0, -50));
            StandInDriver.Frame();
            Assert.False(goblin.gameObject.activeSelf);
            goblin.transform.position = new Vector3(3, 0, 20);
            StandInDriver.Frame();
            Assert.True(goblin.gameObject.activeSelf);

            // A dialogue pauses the battle through the listeners Init added.
            Messenger.Broadcast<string>("OnStartDialogue", "d1");
            // OnStartDialogue pauses and OnFinishDialogue resumes. After Clear, the same broadcast
            // no longer pauses, which shows the listeners were removed.
            Assert.True(SceneManager.isGamePaused);
            Messenger.Broadcast<string>("OnFinishDialogue", "d1");
            Assert.False(SceneManager.isGamePaused);

            // The stage changes the lighting; Clear puts back what was there and drops the camera
            // and the listeners.
            RenderSettings.fog = true;
            // Clear runs while fog is on, so the assert after it shows the earlier value was put
            // back.
            Singleton<BattleManager>.Instance.Clear();
            Assert.False(RenderSettings.fog);
            Assert.Null(GameMainCamera.Instance.camera);
            Assert.Null(Singleton<BattleManager>.Instance.battle);
            Messenger.Broadcast<string>("OnStartDialogue", "d2");
            Assert.False(SceneManager.isGamePaused);
        }

        /// <summary>
        /// sceneIDs and monsterLevels are paired by position: stage 100 gets level 2 and stage 101
        /// gets level 3, which is what J21 asserts. Spawner1 spawns two goblins.
        /// </summary>
        const string MonsterConfig = @"{""monsterSpawners"":[{""sceneIDs"":""100;101"",""monsterLevels"":""2;3"",
            ""spawners"":[{""name"":""Spawner1"",""type"":""goblin"",""level"":1,""count"":2}]}]}";

        // The smallest monster: the state machine its character code looks up, and the Monster (with
        // the array Unity's serializer never leaves null).
        const string GoblinPrefab = @"{""name"":""goblin"",""components"":[{""type"":""AIBehaviors""},
            {""type"":""Monster"",""fields"":{""showHeadInfoStates"":[]}}]}";

        /// <summary>
        /// Warms the Monster and Puppet pools from the stage's preload lists and checks that each
        /// preload calls back exactly once, only after all of its entries are done. The type
        /// "nobody" has neither data nor a bundle, and the preloads still finish.
        /// </summary>
        [Fact]
        public void J20_PreloadWarmsThePoolAndCallsBackOnceEveryEntryIsDone()
        {
            // The entry for scene 102 spawns nothing but preloads 2 goblins and 3 totems, each
            // alongside a "nobody" entry.
            StartManagers(new Dictionary<string, string> { { "stage.monsters", @"{""monsterSpawners"":[{""sceneID"":102,""spawners"":[],
                ""preloads"":[{""type"":""goblin"",""maxCount"":2},{""type"":""nobody"",""maxCount"":2}],
                ""preloadsPuppet"":[{""type"":""totem"",""maxCount"":3},{""type"":""nobody"",""maxCount"":2}]}]}" } });
            WriteBundle("character", "goblin", GoblinPrefab);
            WriteBundle("character", "totem", @"{""name"":""totem"",""components"":[{""type"":""AIBehaviors""},{""type"":""Puppet""}]}");
            // Registers the monster and puppet rows that map the types to their bundle prefabs.
            lua.DoString(@"
                MonsterDataManager.InitMonsterData({ { monsterType = 'goblin', tag = 'gob', prefab = 'goblin', name = 'Goblin' } })
                PuppetDataManager.Init({ { puppetType = 'totem', prefab = 'totem' } })");
            // A null callback is accepted. J21 shows that the callback form completes
            // synchronously.
            SceneManager.LoadMonsterConfig("stage.monsters", null);
            // stageID selects the config entry with sceneID 102.
            Singleton<BattleManager>.Instance.stageID = 102;
            GameObject level = BuildLevel();
            SceneManager.Init(level);

            // Each preloaded monster goes through the Lua hook, which hands back C#'s callback when done.
            lua.DoString(@"
                monstersDone, puppetsDone, hooked = 0, 0, {}
                MonsterDataManager.preloadMonsterPlayer = function(go, monType, cb) hooked[#hooked + 1] = cb end
                ResourceManager.Instance:PreloadMonsters(function() monstersDone = monstersDone + 1 end)
                SceneManager.PreloadPuppets(function() puppetsDone = puppetsDone + 1 end)");
            // Lua numbers come back as double, hence 2.0. There are two hooked goblins (maxCount
            // 2), and "nobody" adds none.
            Assert.True(StandInDriver.RunUntil(() => 2.0.Equals(lua.DoString("return #hooked")[0]), 100));
            Assert.Equal(0.0, lua.DoString("return monstersDone")[0]);
            // Completes every hooked monster. The single increment that follows shows the preload
            // callback fires once for the whole list, not once per monster.
            lua.DoString("for _, cb in ipairs(hooked) do cb() end");
            Assert.Equal(1.0, lua.DoString("return monstersDone")[0]);
            // The pool's transform holds both goblins while its Count of spawned items is 0: they
            // are made and parked, not in use.
            Assert.Equal(2, PoolManager.Pools["Monster"].transform.childCount);
            Assert.Equal(0, PoolManager.Pools["Monster"].Count);
            Assert.True(StandInDriver.RunUntil(() => 1.0.Equals(lua.DoString("return puppetsDone")[0]), 100));

            // Three puppets made, initialised and handed back: the pool holds them, inactive.
            Transform pool = PoolManager.Pools["Puppet"].transform;
            Assert.Equal(0, PoolManager.Pools["Puppet"].Count);
            Assert.Equal(3, pool.childCount);
            for (int i = 0; i < pool.childCount; i++)
            {
                Assert.False(pool.GetChild(i).gameObject.activeSelf);
                Assert.NotNull(pool.GetChild(i).GetComponent<Puppet>());
            }
            // Extra frames show the puppet callback does not fire again.
            StandInDriver.RunFrames(5);
            Assert.Equal(1.0, lua.DoString("return puppetsDone")[0]);

            // With no status-effect FX to load (no providers here), the status-effect preload calls
            // back at once, exactly once.
            lua.DoString("fxDone = 0; CharacterHelper.PreloadStatusEffectsFXs(function() fxDone = fxDone + 1 end)");
            // Five frames are given, so a late or repeated call would show in the count.
            StandInDriver.RunFrames(5);
            Assert.Equal(1.0, lua.DoString("return fxDone")[0]);
        }

        /// <summary>
        /// A create-monster action names the spawners, and the server's answer, broadcast from Lua,
        /// supplies the IDs and the team. The test checks the spawned monsters' IDs, level, HP and
        /// positions, that a repeated answer spawns nothing, and that a new answer mid-wave
        /// restarts the spawner.
        /// </summary>
        [Fact]
        public void J21_ServerAnswerSpawnsMonstersWithTheirIDsAtTheSpawnPoints()
        {
            StartManagers(new Dictionary<string, string> { { "stage.monsters", MonsterConfig } });
            WriteBundle("character", "goblin", GoblinPrefab);
            // Stats are keyed by tag, and only level 3 is given: the level stage 101 resolves to.
            lua.DoString(@"
                MonsterDataManager.InitMonsterData({ { monsterType = 'goblin', tag = 'gob', prefab = 'goblin', name = 'Goblin' } })
                MonsterDataManager.InitMonsterDataHP({ { tag = 'gob', level3 = 400 } })
                MonsterDataManager.InitMonsterDataAttack({ { tag = 'gob', level3 = 20 } })");
            bool configLoaded = false;
            SceneManager.LoadMonsterConfig("stage.monsters", () => configLoaded = true);
            // Checked right after the call, so the config callback must run synchronously.
            Assert.True(configLoaded);

            BattleManager bm = Singleton<BattleManager>.Instance;
            bm.stageID = 101;
            // A bonus of 0.5 gives 400 × 1.5 = 600 max HP for the level-3 goblin.
            bm.monsterHPBonus = 0.5f;
            GameObject level = BuildLevel();
            // The object's name matches the config's spawner name "Spawner1". Its child points at
            // x 1 and x 2 are where the two goblins appear.
            GameObject spawnerObj = Child(level, "Spawner1");
            Child(spawnerObj, "Point1").transform.position = new Vector3(1, 0, 0);
            Child(spawnerObj, "Point2").transform.position = new Vector3(2, 0, 0);
            MonsterSpawner spawner = spawnerObj.AddComponent<MonsterSpawner>();
            SceneManager.Init(level);
            // A frame after Init, before the stage action is given.
            StandInDriver.Frame();

            List<string> inits = new List<string>();
            Callback<string, string> onInit = (monster, spawnerName) => inits.Add(spawnerName);
            Messenger.AddListener<string, string>("OnMonsterInit", onInit);
            try
            {
                // The stage action names the spawners; the server's answer (pushed on by Lua) gives the IDs.
                bm.ExecuteCreateMonsterAction("wave1", new[] { spawnerObj });
                // The eventName matches the action just executed. IDs 7 and 8 are handed out in
                // spawn order, and characterTeam 2 becomes the spawner's monsterTeam.
                lua.DoString(@"MessengerLuaHelper.Broadcast('OnCreateMonster', { eventName = 'wave1',
                    createMonsterInfos = { { monsterSpawner = 'Spawner1', monsterIDs = { 7, 8 }, characterTeam = 2 } } })");
                // Spawns are spaced on one schedule shared by all spawners (static, kept across tests).
                Assert.True(StandInDriver.RunUntil(() => spawner.IsSpawnCompleted(), 3000));
            }
            finally
            {
                // Removed in finally, since Messenger is static.
                Messenger.RemoveListener<string, string>("OnMonsterInit", onInit);
            }

            // OnMonsterInit is broadcast once per spawned monster, with the spawner's name as its
            // second argument.
            Assert.Equal(new[] { "Spawner1", "Spawner1" }, inits);
            Assert.Equal(2, PoolManager.Pools["Monster"].Count);
            Assert.Equal(2, spawner.monsterTeam);
            Monster first = (Monster)spawner.aliveMonsters[0];
            Monster second = (Monster)spawner.aliveMonsters[1];
            // aliveMonsters keeps spawn order, which matches the order of the IDs in the answer.
            Assert.Equal(new[] { 7, 8 }, new[] { first.GetMonsterID(), second.GetMonsterID() });
            // The stage's level for 101 is the second of monsterLevels; HP is that level's with the bonus.
            Assert.Equal(3, first.GetLevel());
            Assert.Equal(600f, (float)first.maxHP);
            // Spawned 0.1 above its point: (1, 0, 0) gives an initial position of (1, 0.1, 0).
            Assert.Equal(new Vector3(1, 0.1f, 0), first.initialPosition);
            Assert.Equal(new Vector3(2, 0.1f, 0), second.initialPosition);

            // A second answer for the same event finds no spawners left: nothing more spawns.
            lua.DoString(@"MessengerLuaHelper.Broadcast('OnCreateMonster', { eventName = 'wave1',
                createMonsterInfos = { { monsterSpawner = 'Spawner1', monsterIDs = { 9 } } } })");
            // Ten frames are enough for a wrongly accepted answer to spawn, so the unchanged count
            // means the answer was dropped.
            StandInDriver.RunFrames(10);
            Assert.Equal(2, PoolManager.Pools["Monster"].Count);

            // An answer arriving mid-wave restarts the spawner: the wave in progress stops after its
            // first monster and only the new wave's two follow.
            bm.ExecuteCreateMonsterAction("wave2", new[] { spawnerObj });
            // The test waits until the pool's count reaches 3 (wave2's first monster) and only
            // then starts wave3. The final count is 2 + 1 + 2 = 5.
            lua.DoString(@"MessengerLuaHelper.Broadcast('OnCreateMonster', { eventName = 'wave2',
                createMonsterInfos = { { monsterSpawner = 'Spawner1', monsterIDs = { 9, 10 } } } })");
            Assert.True(StandInDriver.RunUntil(() => PoolManager.Pools["Monster"].Count == 3, 3000));
            bm.ExecuteCreateMonsterAction("wave3", new[] { spawnerObj });
            lua.DoString(@"MessengerLuaHelper.Broadcast('OnCreateMonster', { eventName = 'wave3',
                createMonsterInfos = { { monsterSpawner = 'Spawner1', monsterIDs = { 11, 12 } } } })");
            Assert.True(StandInDriver.RunUntil(() => spawner.IsSpawnCompleted(), 3000));
            // Extra frames after completion show that no leftover monster from wave2 arrives
            // later.
            StandInDriver.RunFrames(30);
            Assert.Equal(5, PoolManager.Pools["Monster"].Count);
            Assert.Equal(5, spawner.aliveMonsters.Count);
        }

        /// <summary>
        /// Server answers to create-treasure-box and create-flag actions place a box and a flag
        /// under their spawners with the given guids, register them on the Battle, and route a
        /// later flag state to the flag by its guid.
        /// </summary>
        [Fact]
        public void J22_ServerAnswersSpawnATreasureBoxAndAFlagThatTakesItsState()
        {
            // Spawner Box1 in scene 103 holds box 501 with ratio 100.
            StartManagers(new Dictionary<string, string> { { "stage.treasure", @"{""treasureBoxSpawners"":[{""sceneID"":103,
                ""spawners"":[{""name"":""Box1"",""treasureBoxes"":[{""treasureBoxID"":501,""ratio"":100}]}]}]}" } });
            WriteBundle("character", "chest", @"{""name"":""chest"",""components"":[{""type"":""TreasureBox""}]}");
            WriteBundle("character", "flag", @"{""name"":""flag"",""components"":[{""type"":""Flag""}]}");
            // Box row 501 uses the "chest" bundle prefab and needs no key item (keyItemID 0).
            lua.DoString("RewardManager.InitTreasureBoxData({ { treasureBoxID = 501, keyItemID = 0, prefab = 'chest' } })");
            SceneManager.LoadTreasureBoxConfig("stage.treasure", null);
            BattleManager bm = Singleton<BattleManager>.Instance;
            bm.stageID = 103;
            bm.isFullMapBattle = true;
            GameObject level = BuildLevel();
            GameObject boxSpawner = Child(level, "Box1");
            boxSpawner.AddComponent<TreasureBoxSpawner>();
            GameObject flagSpawnerObj = Child(level, "Flag1");
            FlagSpawner flagSpawner = flagSpawnerObj.AddComponent<FlagSpawner>();
            // The level prefab names the flag prefab; here it comes from its bundle.
            ResourceManager.Instance.LoadCharacter("flag", (GameObject prefab) => flagSpawner.prefab = prefab);
            // The level is initialised while the flag prefab is still loading. The wait below
            // covers both the load and the self player.
            SceneManager.Init(level);
            AddSelfPlayer(new Vector3(0, 0, 20));
            Assert.True(StandInDriver.RunUntil(() => flagSpawner.prefab != null && CharacterManager.selfPlayer != null, 100));

            // Each action's eventName is matched by the corresponding Lua broadcast, and the
            // spawners are matched by name: Box1 gets guid 77 and Flag1 gets guid 9.
            bm.ExecuteCreateTreasureBoxAction("boxes", new[] { boxSpawner });
            bm.ExecuteCreateFlagAction("flags", new[] { flagSpawnerObj });
            lua.DoString(@"
                MessengerLuaHelper.Broadcast('OnCreateTreasureBox', { eventName = 'boxes',
                    createTreasureBoxInfos = { { treasureBoxSpawner = 'Box1', treasureBoxGuid = 77 } } })
                MessengerLuaHelper.Broadcast('OnCreateFlag', { eventName = 'flags',
                    createFlagInfos = { { flagSpawner = 'Flag1', flagGuid = 9 } } })");
            Assert.True(StandInDriver.RunUntil(() => boxSpawner.GetComponentInChildren<TreasureBox>() != null, 100));
            // One more frame after the box appears, before the flag is read without a wait of its
            // own.
            StandInDriver.Frame();

            TreasureBox box = boxSpawner.GetComponentInChildren<TreasureBox>();
            Assert.Equal(501, box.treasureBoxID);
            Assert.Equal(77, box.treasureBoxGuid);
            Flag flag = flagSpawnerObj.GetComponentInChildren<Flag>();
            Assert.Equal(9, flag.flagID);
            // The Battle lists the spawned box and flag, each exactly once.
            Assert.Equal(new[] { box }, bm.battle.treasureBoxes);
            Assert.Equal(new[] { flag }, bm.battle.flags);

            // The server's flag state reaches the flag by its guid.
            lua.DoString("MessengerLuaHelper.Broadcast('OnSetFlagState', { flagGuid = 9, state = 2, teamID = 3, statusName = '' })");
            // Per these asserts, state 2 arrives as CaptureState.Captured and teamID 3 as the
            // capture team.
            Assert.Equal(Flag.CaptureState.Captured, flag.captureState);
            Assert.Equal(3, flag.captureTeamID);
        }

        // The player prefab's "Intro" state, as the character's state list holds it; it only counts
        // its entries.
        public class IntroState : AIBehavior.BaseState
        {
            /// <summary>
            /// Incremented on each Init; Reason, Action and StateEnded do nothing else.
            /// </summary>
            public int entered;

            protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
            {
                entered++;
            }

            protected override bool Reason(AIBehavior.AIBehaviors fsm)
            {
                return true;
            }

            protected override void Action(AIBehavior.AIBehaviors fsm)
            {
            }

            protected override void StateEnded(AIBehavior.AIBehaviors fsm)
            {
            }
        }

        /// <summary>
        /// LoadingCompleted sets the game status, passes the stage's LoadingCompletedCondition and
        /// plays the self player's Intro state. Entering the scene, reported earlier by the
        /// player's start, passes EnterSceneCondition. ClearView for UIBattle resets both, and a
        /// newer GameStatusManager keeps Instance when the old level is destroyed.
        /// </summary>
        [Fact]
        public void J25_LoadingCompletedSetsTheStatusForConditionsAndPlaysTheIntro()
        {
            // Only Lua is started here. No bundles or config are needed, because the player is
            // built in code.
            StartLua();
            AddGlobalSettings();
            // Turned on so the intro plays when loading completes. Dispose turns it off again.
            Singleton<BattleManager>.Instance.enablePlayerIntro = true;
            GameObject level = BuildLevel();
            level.AddComponent<GameStatusManager>();
            GameObject loadedHint = Child(level, "LoadedHint");
            GameObject enteredHint = Child(level, "EnteredHint");
            // The hints start inactive, so each handler's EnableObjectAction can be seen turning
            // its hint on.
            loadedHint.SetActive(false);
            enteredHint.SetActive(false);
            level.AddComponent<EventHandler.EventHandlerManager>().eventHandlers = new EventHandler.EventHandlerHandler[]
            {
                AddHandler("Loaded", Child(level, "OnLoaded").AddComponent<EventHandler.LoadingCompletedCondition>(), loadedHint),
                AddHandler("Entered", Child(level, "OnEntered").AddComponent<EventHandler.EnterSceneCondition>(), enteredHint)
            };
            SceneManager.Init(level);
            Player hero = AddSelfPlayer(new Vector3(0, 0, 20));
            // The state is found by its name "Intro", set right after it is added.
            IntroState intro = hero.gameObject.AddComponent<IntroState>();
            intro.name = "Intro";
            // Two frames let the player start and report the scene as entered.
            StandInDriver.RunFrames(2);
            // The self player's start reports the scene entered.
            Assert.Same(hero, CharacterManager.selfPlayer);
            // The scene is entered and its handler ran, while the loading hint stays off and the
            // intro has not been entered.
            Assert.True(GameStatusManager.Instance.isEnteredScene);
            Assert.True(enteredHint.activeSelf);
            Assert.False(loadedHint.activeSelf);
            Assert.Equal(0, intro.entered);

            // Sent from C# through the Lua messenger helper. The frame after it lets the condition
            // and the intro run.
            MessengerLuaHelper.Broadcast("LoadingCompleted");
            StandInDriver.Frame();
            Assert.True(GameStatusManager.Instance.isLoadingCompleted);
            Assert.True(loadedHint.activeSelf);
            Assert.Equal(1, intro.entered);
            Assert.Same(intro, hero.GetComponent<AIBehavior.AIBehaviors>().currentState);

            // Leaving the view clears both for the next one.
            MessengerLuaHelper.Broadcast("ClearView", (object)"UIBattle");
            Assert.False(GameStatusManager.Instance.isLoadingCompleted);
            Assert.False(GameStatusManager.Instance.isEnteredScene);

            // The next level's manager takes over; destroying the old level afterwards leaves it
            // in place.
            GameStatusManager newer = new GameObject("Stage102").AddComponent<GameStatusManager>();
            // Unity destroys objects at the end of the frame, hence the Frame before the assert.
            UnityEngine.Object.Destroy(level);
            StandInDriver.Frame();
            Assert.Same(newer, GameStatusManager.Instance);
        }

        /// <summary>
        /// A StageEventConditon passes only for its own event ID. When it passes, it runs only the
        /// handler's group-0 action (the gate, not the group-1 trap) and broadcasts the handler's
        /// name, and it stays done after its first run.
        /// </summary>
        [Fact]
        public void J23_StageEventConditionRunsTheActionsOfItsGroupOnce()
        {
            Singleton<BattleManager>.Instance.stageID = 101;
            GameObject level = BuildLevel();
            level.SetActive(false);
            GameObject gate = Child(level, "Gate");
            GameObject trap = Child(level, "Trap");
            gate.SetActive(false);
            trap.SetActive(false);

            GameObject handlers = Child(level, "EventHandlers");
            // The handler's name is what OnEventExecute reports, as the assert on executed shows.
            EventHandler.EventHandlerHandlerEx handler = handlers.AddComponent<EventHandler.EventHandlerHandlerEx>();
            handler.name = "OpenGate";
            EventHandler.StageEventConditon condition = handlers.AddComponent<EventHandler.StageEventConditon>();
            condition.eventID = "BossDown";
            EventHandler.EnableObjectAction openGate = handlers.AddComponent<EventHandler.EnableObjectAction>();
            openGate.objects = new[] { gate };
            EventHandler.EnableObjectAction openTrap = handlers.AddComponent<EventHandler.EnableObjectAction>();
            openTrap.objects = new[] { trap };
            // The gate's action keeps the default group 0. Putting the trap in group 1 shows, by
            // the trap staying off, that only the gate's group runs when the condition passes.
            openTrap.group = 1;
            handler.condtions = new EventHandler.BaseCondition[] { condition };
            handler.actions = new EventHandler.BaseAction[] { openGate, openTrap };
            level.AddComponent<EventHandler.EventHandlerManager>().eventHandlers = new EventHandler.EventHandlerHandler[] { handler };
            // Activated only after every field and array is set, so the manager and the handlers
            // wake with complete data.
            level.SetActive(true);

            List<string> executed = new List<string>();
            Callback<string> onExecute = (name) => executed.Add(name);
            Messenger.AddListener<string>("OnEventExecute", onExecute);
            try
            {
                // With no stage event, frames alone leave the gate closed.
                StandInDriver.RunFrames(3);
                Assert.False(gate.activeSelf);

                // An event ID other than "BossDown" does not pass the condition.
                Messenger.Broadcast<string>("OnStageEvent", "Other");
                StandInDriver.RunFrames(3);
                Assert.False(gate.activeSelf);

                Messenger.Broadcast<string>("OnStageEvent", "BossDown");
                StandInDriver.Frame();
                Assert.True(gate.activeSelf);
                Assert.False(trap.activeSelf);
                // The handler's name is broadcast once.
                Assert.Equal(new[] { "OpenGate" }, executed);

                // repeatTimes 1: the handler is done.
                gate.SetActive(false);
                // The gate is closed by hand first, so a second run would show as it opening
                // again.
                Messenger.Broadcast<string>("OnStageEvent", "BossDown");
                StandInDriver.RunFrames(3);
                Assert.False(gate.activeSelf);
                Assert.Single(executed);
            }
            finally
            {
                Messenger.RemoveListener<string>("OnEventExecute", onExecute);
            }
        }

        /// <summary>
        /// An effect played from Lua on a named character appears under the level at the
        /// character's position and stays there when the character moves. It is removed when the
        /// character is destroyed, and it is not played at all while effects are turned off.
        /// </summary>
        [Fact]
        public void J48_LuaPlaysAnEffectOnACharacterThatStopsItWhenGone()
        {
            StartManagers(new Dictionary<string, string>());
            // An effect bundle whose prefab is just the named object. The instance is found by
            // Unity's "(Clone)" suffix.
            WriteBundle("effect", "hit_spark", @"{""name"":""hit_spark""}");
            GameObject level = BuildLevel();
            SceneManager.Init(level);
            Monster goblin = AddMonster("goblin01", new Vector3(4, 0, 2));

            // The character is looked up by its object's name, "goblin01".
            lua.DoString("CharacterHelper.PlayFX('goblin01', 'hit_spark', false)");
            GameObject fx = null;
            Assert.True(StandInDriver.RunUntil(() => (fx = GameObject.Find("hit_spark(Clone)")) != null, 100));
            StandInDriver.Frame();
            // The effect is placed under the level.
            Assert.Same(level.transform, fx.transform.parent);
            Assert.Equal(new Vector3(4, 0, 2), goblin.transform.position);
            Assert.Equal(new Vector3(4, 0, 2), fx.transform.position);

            // Bound once (ActorOnce): it stays where it started.
            goblin.transform.position = new Vector3(9, 0, 9);
            // Two frames after the character moves, the effect has not followed.
            StandInDriver.RunFrames(2);
            Assert.Equal(new Vector3(4, 0, 2), fx.transform.position);

            // The character owns the effect: destroying it stops the effect.
            UnityEngine.Object.Destroy(goblin.gameObject);
            // Destruction takes effect at the end of a frame in Unity, hence the frames before the
            // assert.
            StandInDriver.RunFrames(2);
            // "fx == null" uses Unity's overloaded equality, which is true for a destroyed object.
            // Assert.Null would still see the live C# reference.
            Assert.True(fx == null);

            // With effects turned off in the settings nothing plays.
            GameSettings.playFX = false;
            // playFX is static: the finally block turns it back on for later tests.
            try
            {
                Monster other = AddMonster("goblin02", Vector3.zero);
                lua.DoString("CharacterHelper.PlayFX('goblin02', 'hit_spark', false)");
                StandInDriver.RunFrames(10);
                Assert.True(GameObject.Find("hit_spark(Clone)") == null);
            }
            finally
            {
                GameSettings.playFX = true;
            }
        }

        // The self player, placed by code: the state machine and the Player, given its data by Lua
        // (ID 7, which Lua's hook names the self player's).
        Player AddSelfPlayer(Vector3 position)
        {
            // Inactive until Player and its state machine are both added, so Player wakes with
            // AIBehaviors present and the position already set.
            GameObject go = new GameObject("hero");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<AIBehavior.AIBehaviors>();
            Player player = go.AddComponent<Player>();
            go.SetActive(true);
            // The hook returns 7, the same playerID given below, which is how the ID becomes the
            // self player's.
            lua.DoString("LuaFunctionHelper.GetSelfPlayerID = function() return 7 end");
            // DoString returns the table as a LuaTable, which Initialize reads the player's data
            // from.
            player.Initialize((LuaTable)lua.DoString(
                "return { playerID = 7, name = 'hero', maxHP = 100, maxSP = 100, attack = 1, defence = 0, moveSpeed = 7.5 }")[0]);
            SceneManager.AddToScene(go, false);
            return player;
        }

        // A stage event handler: when the condition passes, the action enables the object.
        static EventHandler.EventHandlerHandlerEx AddHandler(string name, EventHandler.BaseCondition condition, GameObject target)
        {
            // The handler and its action live on the condition's own object.
            EventHandler.EventHandlerHandlerEx handler = condition.gameObject.AddComponent<EventHandler.EventHandlerHandlerEx>();
            handler.name = name;
            // J25, J23 and J45 rely on handlers made this way passing their conditions.
            handler.repeatTimes = 0;
            EventHandler.EnableObjectAction action = condition.gameObject.AddComponent<EventHandler.EnableObjectAction>();
            action.objects = new[] { target };
            handler.condtions = new EventHandler.BaseCondition[] { condition };
            handler.actions = new EventHandler.BaseAction[] { action };
            return handler;
        }

        /// <summary>
        /// A monster walking into and out of a trigger zone passes the TriggerConditions for that
        /// trigger: the enter one on entry and the one flagged Exit on leaving.
        /// </summary>
        [Fact]
        public void J23_MonsterEnteringAndLeavingAnEventTriggerPassesTriggerConditions()
        {
            AddGlobalSettings();
            GameObject level = BuildLevel();
            GameObject zone = Child(level, "BossZone");
            // A box of size 4 centred at x 10 spans x 8 to 12. The goblin starts outside it at x
            // 0, moves inside at x 10, and leaves it at x 20.
            zone.transform.position = new Vector3(10, 0, 0);
            zone.AddComponent<BoxCollider>().isTrigger = true;
            zone.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            EventTrigger trigger = zone.AddComponent<EventTrigger>();
            // Both conditions use the same triggerID 5 as this trigger.
            trigger.triggerID = 5;
            // Only monsters set this trigger off, and the goblin is a Monster.
            trigger.triggerCharacterType = EventTrigger.TriggerCharacterType.Monster;
            GameObject entered = Child(level, "Entered");
            GameObject left = Child(level, "Left");
            entered.SetActive(false);
            left.SetActive(false);

            EventHandler.TriggerCondition onEnter = Child(level, "OnEnter").AddComponent<EventHandler.TriggerCondition>();
            onEnter.triggerID = 5;
            EventHandler.TriggerCondition onExit = Child(level, "OnExit").AddComponent<EventHandler.TriggerCondition>();
            onExit.triggerID = 5;
            // onEnter keeps the default trigger flag, which the asserts show passes on entry. Exit
            // makes onExit pass on leaving.
            onExit.triggerFlag = EventHandler.TriggerFlag.Exit;
            level.AddComponent<EventHandler.EventHandlerManager>().eventHandlers = new EventHandler.EventHandlerHandler[]
            {
                AddHandler("Enter", onEnter, entered), AddHandler("Exit", onExit, left)
            };
            // Characters stay active wherever the camera looks.
            Singleton<BattleManager>.Instance.isFullMapBattle = true;
            // Initialised after the handlers are attached, as the level would be loaded with them.
            SceneManager.Init(level);
            Monster goblin = AddMonster("goblin01", new Vector3(0, 0, 0));

            // Three frames outside the box change nothing.
            StandInDriver.RunFrames(3);
            Assert.False(entered.activeSelf);

            goblin.transform.position = new Vector3(10, 0, 0);
            StandInDriver.RunFrames(2);
            Assert.True(entered.activeSelf);
            Assert.False(left.activeSelf);

            goblin.transform.position = new Vector3(20, 0, 0);
            StandInDriver.RunFrames(2);
            Assert.True(left.activeSelf);
        }

        /// <summary>
        /// A trigger box on the self player touching a pot breaks it and asks Lua for that pot's
        /// reward exactly once: turning the box off and on again does not ask a second time.
        /// </summary>
        [Fact]
        public void J43_AttackBoxTouchingAPotBreaksItAndAsksLuaForItsRewardOnce()
        {
            StartLua();
            AddGlobalSettings();
            Singleton<BattleManager>.Instance.isFullMapBattle = true;
            GameObject level = BuildLevel();
            GameObject potObj = Child(level, "Pot01");
            // The pot's trigger is a unit box from z 1.5 to 2.5.
            potObj.transform.position = new Vector3(0, 0, 2);
            potObj.AddComponent<BoxCollider>().isTrigger = true;
            Pot pot = potObj.AddComponent<Pot>();
            pot.potID = 3;
            // An empty array, as the serializer would leave it.
            pot.breakStateNames = new string[0];
            SceneManager.Init(level);
            Player hero = AddSelfPlayer(Vector3.zero);
            // The character's attack box: a trigger in front of it, on while it strikes.
            GameObject attackBox = new GameObject("AttackBox");
            // With the hero at the origin and the box at local z 1.5, the default unit box spans z
            // 1 to 2. It overlaps the pot from z 1.5 to 2 once it is enabled.
            attackBox.transform.parent = hero.transform;
            attackBox.transform.localPosition = new Vector3(0, 0, 1.5f);
            BoxCollider box = attackBox.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // Off at first, so no contact happens during setup.
            box.enabled = false;
            // The hook records the pot's ID and answers at once with an empty table, so no drops
            // are spawned.
            lua.DoString(@"
                potRequests = {}
                RewardManager.LuaRequestPotReward = function(id, potID)
                    table.insert(potRequests, potID)
                    RewardManager.RequestRewardCallback(id, {})
                end");
            StandInDriver.RunFrames(3);
            // Three frames with the box off: no request.
            Assert.Equal(0.0, lua.DoString("return #potRequests")[0]);

            box.enabled = true;
            StandInDriver.RunFrames(2);
            // The pot's ID, 3, reaches Lua, as a double.
            Assert.Equal(3.0, lua.DoString("return potRequests[1]")[0]);

            // Striking again: the pot is already broken.
            box.enabled = false;
            // Toggling the box re-enters contact, so any second request would show in the count.
            StandInDriver.RunFrames(2);
            box.enabled = true;
            StandInDriver.RunFrames(2);
            Assert.Equal(1.0, lua.DoString("return #potRequests")[0]);
        }

        /// <summary>
        /// A treasure box offers itself to the self player only from in front of it and within
        /// reach. The tip it broadcasts says locked or openable depending on whether Lua reports
        /// the key item, and the offer ends for good once the box is opened.
        /// </summary>
        [Fact]
        public void J43_TreasureBoxOffersItselfToTheSelfPlayerInFrontWithTheKeyTip()
        {
            StartLua();
            AddGlobalSettings();
            Singleton<BattleManager>.Instance.isFullMapBattle = true;
            // Box rows are kept for the process (first row wins): a fresh id each run.
            int boxID = 800000 + new System.Random().Next(99999);
            // string.Format turns "{{" and "}}" into literal Lua braces. Only item 31 counts as
            // held, and only while hasKey is true.
            lua.DoString(string.Format(@"
                RewardManager.InitTreasureBoxData({{ {{ treasureBoxID = {0}, keyItemID = 31, prefab = 'chest' }} }})
                hasKey = false
                LuaFunctionHelper.ContainInventoryItem = function(itemID) return itemID == 31 and hasKey end", boxID));
            GameObject level = BuildLevel();
            TreasureBox box = Child(level, "Chest").AddComponent<TreasureBox>();
            box.transform.position = new Vector3(0, 0, 5);
            // Init takes the box ID the row was registered under.
            box.Init(boxID);
            SceneManager.Init(level);
            // The hero starts at z 8, three units from the box at z 5.
            Player hero = AddSelfPlayer(new Vector3(0, 0, 8));
            // The localized openable text, used to tell the two tip texts apart in the list.
            string openable = Localization.Get("UIBattle_TreasureBoxTip_Openable");

            List<string> tips = new List<string>();
            Callback<GameObject, bool, string> onShow = (go, show, text) => tips.Add(show + " " + (text == openable ? "openable" : "locked"));
            Messenger.AddListener<GameObject, bool, string>("OnShowTipText", onShow);
            try
            {
                // Six frames at the starting spot give the hero time to wake before the moves that
                // follow.
                StandInDriver.RunFrames(6);
                // Behind the box, or too far: nothing.
                hero.transform.position = new Vector3(0, 0, 4.5f);
                // At z 4.5 the hero is on the far side of the box from the spots that are offered.
                StandInDriver.RunFrames(6);
                Assert.Empty(tips);

                // At z 5.5 the box is offered, and a locked tip is shown because no key is held
                // yet.
                hero.transform.position = new Vector3(0, 0, 5.5f);
                StandInDriver.RunFrames(6);
                Assert.Same(box, hero.availableTreasureBox);
                // Moving back to z 8 ends the offer and hides the tip.
                hero.transform.position = new Vector3(0, 0, 8);
                StandInDriver.RunFrames(6);
                Assert.Null(hero.availableTreasureBox);

                lua.DoString("hasKey = true");
                hero.transform.position = new Vector3(0, 0, 5.5f);
                StandInDriver.RunFrames(6);
                // The same spot after the key is given shows the openable text.
                Assert.Equal(new[] { "True locked", "False locked", "True openable" }, tips);

                // Opened: the offer ends for good.
                box.Open(hero);
                // Opening ends the offer at once.
                Assert.Null(hero.availableTreasureBox);
                hero.transform.position = new Vector3(0, 0, 8);
                StandInDriver.RunFrames(6);
                hero.transform.position = new Vector3(0, 0, 5.5f);
                StandInDriver.RunFrames(6);
                Assert.Null(hero.availableTreasureBox);
                // tips[3] is the hide sent when the box opens. Counting the shows proves that
                // walking back did not offer the box a third time.
                Assert.Equal("False locked", tips[3]);
                Assert.Equal(2, tips.FindAll(t => t.StartsWith("True")).Count);
            }
            finally
            {
                Messenger.RemoveListener<GameObject, bool, string>("OnShowTipText", onShow);
                // The finally block also clears the Lua hook, since it is a static delegate.
                LuaFunctionHelper.ContainInventoryItem = null;
            }
        }

        // RewardManager.RequestRewardCallback spawns drops only when the answer's Count > 0; the
        // answer is a keyed table ({rewards = ...}), which LuaTable.Count counts, keys and all.
        [Fact]
        public void J44_LuaAnswerDropsRewardsThatFlyToThePlayerAndReportTheirPicks()
        {
            // Each answered drop flies to the self player, is marked picked, and reports its own
            // guid to Lua. A dropped reward that is despawned and used again starts unpicked and
            // reports its new pick.
            StartManagers(new Dictionary<string, string>());
            // Reward rows are kept for the process (first row wins): a fresh id and prefab each run.
            int rewardID = 900000 + new System.Random().Next(99999);
            // Each run builds its own bundle name from the random ID.
            string prefab = "coin" + rewardID;
            // The drop starts in its RewardPickingState. The empty stateFXs and audioInfos arrays
            // stand in for what the serializer would leave.
            WriteBundle("character", prefab, @"{""name"":""coin"",""components"":[
                {""type"":""AIBehaviors"",""fields"":{""initialState"":{""ref"":"""",""component"":""RewardPickingState""}}},
                {""type"":""Reward""},
                {""type"":""RewardPickingState"",""fields"":{""name"":""Picking"",""duration"":100,""stateFXs"":[],""audioInfos"":[]}}]}");
            // Players are pickers only in a battle stage.
            Singleton<BattleManager>.Instance.stageID = 104;
            // Full-map battle keeps the drops and the player active wherever the camera looks.
            Singleton<BattleManager>.Instance.isFullMapBattle = true;
            GameObject level = BuildLevel();
            SceneManager.Init(level);
            // The hero stands at z 6 while the drops appear at the origin, so they must travel
            // about 6 units to reach the hero.
            Player hero = AddSelfPlayer(new Vector3(0, 0, 6));
            // The pot answer holds two rewards of the same row with guids 55 and 56. The pick hook
            // records, for each guid, the reward ID it was called with.
            lua.DoString(string.Format(@"
                RewardManager.InitRewardItemData({{ {{ rewardID = {0}, prefab = '{1}', itemID = 11 }} }})
                RewardManager.LuaRequestPotReward = function(id, potID)
                    RewardManager.RequestRewardCallback(id, {{ rewards = {{ {{ id = {0}, guid = 55, count = 1 }}, {{ id = {0}, guid = 56, count = 1 }} }} }})
                end
                picked = {{}}
                RewardManager.LuaRequestPickingReward = function(rewardID, guid) picked[guid] = rewardID end", rewardID, prefab));
            // The request goes through the LuaRequestPotReward hook set above, which answers
            // straight away with the rewards.
            RewardManager.RequestPotRewardAt(1, 3, Vector3.zero);

            Reward[] rewards = null;
            // The drops are found under the level and waited for until both are there.
            Assert.True(StandInDriver.RunUntil(() => (rewards = level.GetComponentsInChildren<Reward>()).Length == 2, 100));
            // The drops come from the Reward pool, so they can be despawned and reused below.
            Assert.True(PoolManager.Pools["Reward"].IsSpawned(rewards[0].transform));
            // Up to 300 frames for both drops to reach the player.
            Assert.True(StandInDriver.RunUntil(() => rewards[0].isPicked && rewards[1].isPicked, 300));
            Assert.True(Vector3.Distance(hero.transform.position, rewards[0].transform.position) < 2f);
            // Each drop reports its own guid.
            Assert.Equal(new object[] { (double)rewardID, (double)rewardID }, lua.DoString("return picked[55], picked[56]"));

            // Picked drops go back to the pool; the next drop reuses one, which starts unpicked and
            // reports its own pick when it reaches the player.
            PoolManager.Pools["Reward"].Despawn(rewards[0].transform);
            // Both drops go back to the pool, so the next single drop must reuse one of them.
            PoolManager.Pools["Reward"].Despawn(rewards[1].transform);
            // The new answer drops a single reward with guid 57.
            lua.DoString(string.Format(@"RewardManager.LuaRequestPotReward = function(id, potID)
                RewardManager.RequestRewardCallback(id, {{ rewards = {{ {{ id = {0}, guid = 57, count = 1 }} }} }})
            end", rewardID));
            RewardManager.RequestPotRewardAt(2, 3, Vector3.zero);
            Reward[] again = null;
            Assert.True(StandInDriver.RunUntil(() => (again = level.GetComponentsInChildren<Reward>()).Length == 1, 100));
            // The new drop is one of the two instances despawned above.
            Assert.Contains(again[0], rewards);
            // Its picked flag is cleared on reuse, even though the instance was picked before.
            Assert.False(again[0].isPicked);
            Assert.True(StandInDriver.RunUntil(() => again[0].isPicked, 300));
            Assert.Equal((double)rewardID, lua.DoString("return picked[57]")[0]);
        }

        /// <summary>
        /// A stage event opens a dialogue through Lua's hooks, which pauses the battle. The
        /// dialogue's end resumes it and passes a DialogueFinishCondition that opens the gate, and
        /// with the NeverTriggered rule the same event does not show the dialogue again.
        /// </summary>
        [Fact]
        public void J45_StageDialogueOpensOncePausesTheBattleAndItsEndOpensTheGate()
        {
            StartLua();
            GameObject level = BuildLevel();
            GameObject gate = Child(level, "Gate");
            gate.SetActive(false);
            // "Boss" opens dialogue d1 (never twice); d1's end opens the gate.
            EventHandler.StageEventConditon onBoss = Child(level, "OnBoss").AddComponent<EventHandler.StageEventConditon>();
            // Passes only for the stage event "Boss".
            onBoss.eventID = "Boss";
            EventHandler.EventHandlerHandlerEx showHandler = onBoss.gameObject.AddComponent<EventHandler.EventHandlerHandlerEx>();
            // The handler's repeatTimes is 0, set the same way AddHandler sets it.
            showHandler.repeatTimes = 0;
            EventHandler.ShowDialogueAction show = onBoss.gameObject.AddComponent<EventHandler.ShowDialogueAction>();
            show.dialogueID = "d1";
            // NeverTriggered: the dialogue opens only while Lua's isDialogueTriggeredAction
            // reports it unseen, and recordTriggeredDialogueAction marks it seen.
            show.openCondition = EventHandler.ShowDialogueActionBase.CoditionType.NeverTriggered;
            showHandler.condtions = new EventHandler.BaseCondition[] { onBoss };
            showHandler.actions = new EventHandler.BaseAction[] { show };
            EventHandler.DialogueFinishCondition onFinished = Child(level, "OnD1").AddComponent<EventHandler.DialogueFinishCondition>();
            onFinished.dialogueID = "d1";
            level.AddComponent<EventHandler.EventHandlerManager>().eventHandlers = new EventHandler.EventHandlerHandler[]
            {
                showHandler, AddHandler("GateOpen", onFinished, gate)
            };
            SceneManager.Init(level);
            // Lua's dialogue UI: shows, remembers what was shown, and reports start and end.
            lua.DoString(@"
                shown, recorded = {}, {}
                DialogueManager.showDialogueAction = function(id)
                    table.insert(shown, id)
                    MessengerLuaHelper.Broadcast('OnStartDialogue', id)
                    return true
                end
                DialogueManager.recordTriggeredDialogueAction = function(id) recorded[id] = true return true end
                DialogueManager.isDialogueTriggeredAction = function(id) return recorded[id] == true end");
            // The hooks are static delegates, so the finally block clears them for later tests.
            try
            {
                // A frame lets the handlers wake before the event is sent.
                StandInDriver.Frame();
                Messenger.Broadcast<string>("OnStageEvent", "Boss");
                StandInDriver.Frame();
                Assert.Equal("d1", lua.DoString("return shown[1]")[0]);
                // The hook's OnStartDialogue broadcast is what pauses the battle. The gate stays
                // shut until the dialogue ends.
                Assert.True(SceneManager.isGamePaused);
                Assert.False(gate.activeSelf);

                // The end is broadcast from Lua, as the real dialogue UI would send it. A frame
                // later the battle runs and the gate is open.
                lua.DoString("MessengerLuaHelper.Broadcast('OnFinishDialogue', 'd1')");
                StandInDriver.Frame();
                Assert.False(SceneManager.isGamePaused);
                Assert.True(gate.activeSelf);

                // Already seen: the next "Boss" shows nothing.
                Messenger.Broadcast<string>("OnStageEvent", "Boss");
                // Two frames give a second show the time to happen, so the count staying at one
                // means it was refused.
                StandInDriver.RunFrames(2);
                Assert.Equal(1.0, lua.DoString("return #shown")[0]);
            }
            finally
            {
                DialogueManager.showDialogueAction = null;
                DialogueManager.recordTriggeredDialogueAction = null;
                DialogueManager.isDialogueTriggeredAction = null;
            }
        }

        /// <summary>
        /// Lua opens a speech bubble for player 7. The bubble appears under the HUD root following
        /// an anchor under the player, shows the row's text1, switches to text2, and then hides.
        /// </summary>
        [Fact]
        public void J45_SpeechBubbleAboveThePlayerCyclesItsConfiguredLinesThenHides()
        {
            StartLua();
            AddGlobalSettings();
            Singleton<BattleManager>.Instance.isFullMapBattle = true;
            // Dialogue rows are kept for the process (first row wins): a fresh id each run.
            string dialogueID = "hello" + Guid.NewGuid().ToString("N");
            // A row with two lines, "Hi" then "Bye".
            lua.DoString(string.Format("DialogueManager.InitDialogue3D({{ {{ dialogueID = '{0}', text1 = 'Hi', text2 = 'Bye' }} }})", dialogueID));
            GameObject level = BuildLevel();
            SceneManager.Init(level);
            // ID 7 from AddSelfPlayer is the ID that OpenDialogue3D is given below.
            Player hero = AddSelfPlayer(new Vector3(3, 0, 20));
            StandInDriver.Frame();
            // The battle HUD's part: its root, and the bubble handler with the bubble prefab.
            new GameObject("HUD").AddComponent<HUDRoot>();
            // The bubble prefab is inactive, with a label under PlainText that the handler writes
            // the lines into.
            GameObject bubblePrefab = new GameObject("Bubble");
            GameObject textRoot = Child(bubblePrefab, "PlainText");
            textRoot.AddComponent<UILabel>();
            bubblePrefab.SetActive(false);
            bubblePrefab.AddComponent<Dialogue3DHandler>().plainTextRoot = textRoot;
            UIDialogue3DHandler bubbles = new UIDialogue3DHandler();
            bubbles.Init(bubblePrefab);
            try
            {
                // The bubble is the HUD root's first child, checked right after the call without a
                // frame.
                lua.DoString(string.Format("CharacterHelper.OpenDialogue3D(7, '{0}')", dialogueID));
                GameObject bubble = HUDRoot.go.transform.GetChild(0).gameObject;
                UILabel label = bubble.GetComponentInChildren<UILabel>(true);
                Assert.True(bubble.activeSelf);
                Assert.True(label.gameObject.activeSelf);
                Assert.Equal("Hi", label.text);
                // The bubble follows a target whose parent is the hero, not the hero's own
                // transform.
                Assert.Same(hero.transform, bubble.GetComponent<UIFollowTarget>().target.parent);

                // 61 frames for each line: the first run switches to the second line, and the next
                // one hides the bubble.
                StandInDriver.RunFrames(61);
                Assert.Equal("Bye", label.text);
                StandInDriver.RunFrames(61);
                Assert.False(bubble.activeSelf);
            }
            finally
            {
                // Uninit runs in finally, so the handler is undone even when an assert fails.
                bubbles.Uninit();
            }
        }

        /// <summary>
        /// NPCTextLoader fills its label during SceneManager.Init with text from Lua's getNPCText
        /// hook. A guide board registers its tip on its Sign, shows its text when the self player
        /// enters its trigger, and hides it with an empty text when the player leaves.
        /// </summary>
        [Fact]
        public void J46_GuideBoardShowsItsTextWhileTheSelfPlayerIsNearAndNpcLabelsGetLuaText()
        {
            StartLua();
            AddGlobalSettings();
            Singleton<BattleManager>.Instance.isFullMapBattle = true;
            // Board rows are kept for the process (first row wins): a fresh id each run.
            string boardID = "board" + Guid.NewGuid().ToString("N");
            // The NPC hook answers synchronously through OnNPCTextCallback, so the label changes
            // within Init. For "npc7" the text is "Elder npc7".
            lua.DoString(string.Format(@"
                GuideBoardDataManager.Init({{ {{ guideBoardID = '{0}', text = 'Jump here' }} }})
                UIDataManager.getNPCText = function(id, done) UIDataManager.OnNPCTextCallback(done, 'Elder ' .. id) end", boardID));
            GameObject level = BuildLevel();
            GameObject board = Child(level, "Board");
            // The trigger is 4 wide at x 10, spanning x 8 to 12. The hero starts outside it at 0,
            // goes inside at 10, and leaves at 20.
            board.transform.position = new Vector3(10, 0, 0);
            board.AddComponent<BoxCollider>().isTrigger = true;
            board.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            // The Sign is the pivot of the tip, as the "add Board Sign" entry shows through the
            // pivot's parent name.
            GameObject sign = Child(board, "Sign");
            sign.AddComponent<BoxCollider>();
            board.AddComponent<GuideBoardLoader>().guideBoardID = boardID;
            GameObject npcName = Child(level, "NpcName");
            UILabel label = npcName.AddComponent<UILabel>();
            // The label starts as "old", so the assert shows it was replaced.
            label.text = "old";
            npcName.AddComponent<NPCTextLoader>().textID = "npc7";

            List<string> tips = new List<string>();
            Callback<GameObject, Transform> onAdd = (go, pivot) => tips.Add("add " + go.name + " " + pivot.parent.name);
            Callback<GameObject, bool, string> onShow = (go, show, text) => tips.Add(go.name + " " + show + " " + text);
            Messenger.AddListener<GameObject, Transform>("OnAddTipText", onAdd);
            Messenger.AddListener<GameObject, bool, string>("OnShowTipText", onShow);
            try
            {
                // Init runs inside the try, after the listeners are registered, so nothing
                // broadcast from then on is missed.
                SceneManager.Init(level);
                Assert.Equal("Elder npc7", label.text);
                Player hero = AddSelfPlayer(Vector3.zero);
                StandInDriver.RunFrames(3);
                // After three frames at the origin, only the tip's registration has arrived.
                Assert.Equal(new[] { "add Board Sign" }, tips);

                hero.transform.position = new Vector3(10, 0, 0);
                StandInDriver.RunFrames(2);
                hero.transform.position = new Vector3(20, 0, 0);
                StandInDriver.RunFrames(2);
                // Entering the trigger shows the board's text, and leaving hides it with an empty
                // text.
                Assert.Equal(new[] { "add Board Sign", "Board True Jump here", "Board False " }, tips);
            }
            finally
            {
                Messenger.RemoveListener<GameObject, Transform>("OnAddTipText", onAdd);
                Messenger.RemoveListener<GameObject, bool, string>("OnShowTipText", onShow);
                // The hook is static and was set from the Lua state Dispose destroys.
                UIDataManager.getNPCText = null;
            }
        }

        /// <summary>
        /// A tolerance of 0.01 absorbs the small float error left after smoothing and rotations.
        /// The message prints both vectors.
        /// </summary>
        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// The scene camera settles at its positioner's offset from the scene target. A shake moves
        /// it and then returns it there, and a free move from Lua carries it to a named object's
        /// pose and back once stopped.
        /// </summary>
        [Fact]
        public void J47_CameraFollowsTheSceneTargetShakesAndMovesFreely()
        {
            StartLua();
            GameObject level = BuildLevel();
            GameObject camObj = level.transform.Find("SceneCamera").gameObject;
            CameraPositioner positioner = camObj.AddComponent<CameraPositioner>();
            // Pitch 45 at distance 10 puts the camera above and behind the target, looking down at
            // it.
            positioner.rotation = new Vector3(45, 0, 0);
            positioner.positionDistance = 10;
            // A 0.2-second shake of up to 0.5 on each axis.
            CameraShaker shaker = camObj.AddComponent<CameraShaker>();
            shaker.duration = 0.2f;
            shaker.positionExtents = new Vector3(0.5f, 0.5f, 0.5f);
            // Target pose for the free move: 20 units up, looking straight down.
            GameObject point = new GameObject("CamPoint");
            point.transform.position = new Vector3(0, 20, 0);
            point.transform.eulerAngles = new Vector3(90, 0, 0);
            SceneManager.Init(level);

            // Battle binds the scene camera to its target; GameManager's LateUpdate moves it there
            // (smoothly) at the positioner's offset.
            Vector3 rest = new Vector3(3, 0, 4) + Quaternion.Euler(45, 0, 0) * new Vector3(0, 0, -10);
            // Quaternion.Euler(45, 0, 0) * (0, 0, -10) is about (0, 7.07, -7.07); added to the
            // target (3, 0, 4), that gives a rest position of about (3, 7.07, -3.07). 120 frames
            // let the smooth follow settle there.
            StandInDriver.RunFrames(120);
            AssertNear(rest, camObj.transform.position);
            AssertNear(new Vector3(45, 0, 0), camObj.transform.eulerAngles);

            // Called from Lua on the camera's Instance.
            lua.DoString("GameMainCamera.Instance:Shake()");
            StandInDriver.Frame();
            Assert.True(shaker.isShaking);
            // One frame after Shake, the camera is off its rest position.
            Assert.True(Vector3.Distance(rest, camObj.transform.position) > 0.0001f);
            // 120 frames is well past the 0.2-second shake. The camera is back exactly at rest.
            StandInDriver.RunFrames(120);
            Assert.False(shaker.isShaking);
            AssertNear(rest, camObj.transform.position);

            // A free move reaches the named object's pose in its time, and stopping returns to the
            // follow pose.
            lua.DoString("GameMainCamera.Instance:StartFreeMoveByPath('CamPoint', 1, false)");
            // After 15 frames the camera is partway along: it has left the ground but is below the
            // point's height of 20.
            StandInDriver.RunFrames(15);
            Assert.True(GameMainCamera.Instance.isInFreeMoveMode);
            Assert.True(camObj.transform.position.y > 1f && camObj.transform.position.y < 19f);
            StandInDriver.RunFrames(20);
            // After 35 frames in all, it has reached the point.
            AssertNear(point.transform.position, camObj.transform.position);
            // StopFreeMove(0.5), from Lua; 20 frames later the camera is out of free move and back
            // at rest.
            lua.DoString("GameMainCamera.Instance:StopFreeMove(0.5)");
            StandInDriver.RunFrames(20);
            Assert.False(GameMainCamera.Instance.isInFreeMoveMode);
            AssertNear(rest, camObj.transform.position);
        }

        /// <summary>
        /// Finds the live FMOD instance whose path matches, or null when none does. J49 uses the
        /// null result to see that the music was released.
        /// </summary>
        static FMOD.Studio.EventInstance LiveEvent(string path)
        {
            foreach (FMOD.Studio.EventInstance e in FMOD_StudioSystem.instance.liveInstances)
            {
                string p;
                e.getPath(out p);
                if (p == path)
                {
                    return e;
                }
            }
            return null;
        }

        // The live event at path, checked to be playing at volume.
        static FMOD.Studio.EventInstance PlayingEvent(string path, float volume)
        {
            // Expects the event to be live: the playback state and volume are read from it
            // directly.
            FMOD.Studio.EventInstance e = LiveEvent(path);
            FMOD.Studio.PLAYBACK_STATE state;
            float actual;
            e.getPlaybackState(out state);
            e.getVolume(out actual);
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, state);
            Assert.Equal(volume, actual);
            return e;
        }

        /// <summary>
        /// A click on a button with UIPlaySoundEx plays its FMOD event at full volume; the event
        /// name "ui/click" plays as "event:/ui/click".
        /// </summary>
        [Fact]
        public void J49_ButtonClickPlaysItsSoundOnFmod()
        {
            new GameObject("GUICamera").AddComponent<FmodAudioListener>();
            // banksLoaded is static, so its value is saved here and restored in finally after
            // LoadBanks changes it.
            bool banksLoaded = FMOD_Listener.banksLoaded;
            FMOD_Listener.sListener.LoadBanks();
            try
            {
                GameObject button = new GameObject("BtnBag");
                button.AddComponent<UIButton>();
                button.AddComponent<UIPlaySoundEx>().audioClip = new FmodAudioClip { eventName = "ui/click" };
                // UICamera.Notify sends OnClick to the button. One frame later the event is
                // checked as playing.
                UICamera.Notify(button, "OnClick", null);
                StandInDriver.Frame();
                PlayingEvent("event:/ui/click", 1f);
            }
            finally
            {
                FMOD_Listener.banksLoaded = banksLoaded;
            }
        }

        /// <summary>
        /// Music started from Lua plays at the given volume on the active listener's source. Muting
        /// through ApplyMusic keeps the event playing at volume 0. A second listener takes the
        /// music over and gives it back when disabled, and a fade-out lowers the volume and finally
        /// releases the event.
        /// </summary>
        [Fact]
        public void J49_MusicPlaysOnTheActiveListenerMovesWithItAndFadesOut()
        {
            StartLua();
            FmodAudioListener main = new GameObject("GUICamera").AddComponent<FmodAudioListener>();
            bool banksLoaded = FMOD_Listener.banksLoaded;
            FMOD_Listener.sListener.LoadBanks();
            try
            {
                // Started at volume 0.8, the value checked on the event right after.
                lua.DoString("UILuaHelper.PlayMusic('bgm/stage1', 0.8, 0, 0.25)");
                StandInDriver.Frame();
                FMOD.Studio.EventInstance bgm = PlayingEvent("event:/bgm/stage1", 0.8f);
                float volume;
                // The music plays on the FmodAudioSource of the listener's object.
                Assert.Same(main.GetComponent<FmodAudioSource>(), SoundManager.Instance.GetCurMusicFmodAudioSource());

                // Music switched off in the settings keeps playing silently.
                lua.DoString("SoundManager.Instance:ApplyMusic(false)");
                // Volume 0 while music is off, and back to exactly 0.8 when it is turned on.
                bgm.getVolume(out volume);
                Assert.Equal(0f, volume);
                lua.DoString("SoundManager.Instance:ApplyMusic(true)");
                bgm.getVolume(out volume);
                Assert.Equal(0.8f, volume);

                // A second listener (a cutscene camera) takes the music over and gives it back.
                GameObject cutsceneCam = new GameObject("CutsceneCamera");
                // Adding a second listener disables the first, and the current music source moves
                // to the new camera.
                FmodAudioListener second = cutsceneCam.AddComponent<FmodAudioListener>();
                Assert.False(main.enabled);
                Assert.Same(cutsceneCam.GetComponent<FmodAudioSource>(), SoundManager.Instance.GetCurMusicFmodAudioSource());
                // Disabling the second listener enables the first again, and the music goes back
                // to it.
                second.enabled = false;
                Assert.True(main.enabled);
                Assert.Same(main.GetComponent<FmodAudioSource>(), SoundManager.Instance.GetCurMusicFmodAudioSource());

                // Fading out steps the volume down every 0.1 s, then stops and releases the event.
                lua.DoString("SoundManager.Instance:FadeOutMusic()");
                // Four frames into the fade the volume is 0.55, that is 0.25 below 0.8, compared
                // to 3 decimal places.
                StandInDriver.RunFrames(4);
                bgm.getVolume(out volume);
                Assert.Equal(0.55f, volume, 3);
                // Up to 60 frames for the event to be stopped and released, so LiveEvent finds
                // nothing.
                Assert.True(StandInDriver.RunUntil(() => LiveEvent("event:/bgm/stage1") == null, 60));
            }
            finally
            {
                FMOD_Listener.banksLoaded = banksLoaded;
                // GameSettings is static, and ApplyMusic changed it; it is initialised again so
                // later tests start from the defaults.
                GameSettings.Init();
            }
        }

        /// <summary>
        /// A cutscene starts only after Lua's black-screen fade calls back. It then pauses the
        /// stage and hides the GUI and the scene camera, and when it completes it restores all
        /// three and calls back anyone waiting on it. A dialogue left open holds the pause, and a
        /// wait started from a finish callback is served by the next cutscene.
        /// </summary>
        [Fact]
        public void J24_CutsceneAfterTheFadePausesTheStageAndResumesItWhenFinished()
        {
            StartLua();
            GameObject level = BuildLevel();
            SceneManager.Init(level);
            // A frame binds the scene camera, which is saved to check it is switched off and on.
            StandInDriver.Frame();
            Camera sceneCamera = SceneManager.GetCamera();
            CinemaDirector.Cutscene intro = new GameObject("Intro").AddComponent<CinemaDirector.Cutscene>();
            // A 1-second cutscene tagged "Intro", which names the stage events
            // "CutsceneStarted:Intro" and "CutsceneCompleted:Intro".
            intro.Duration = 1f;
            intro.cutsceneTag = "Intro";

            List<string> events = new List<string>();
            Callback<string> onStageEvent = (e) => events.Add(e);
            Messenger.AddListener<string>("OnStageEvent", onStageEvent);
            try
            {
                // The black-screen fade (a Lua hook) holds the start until it calls back.
                lua.DoString("LuaFunctionHelper.FadeInBlackScreen = function(done) fadeDone = done end");
                // Calls the fade's callback that the hook stored in Lua, standing in for the end
                // of the fade.
                Action fadeDone = () => lua.DoString("fadeDone()");
                // With no cutscene playing, the wait calls back at once.
                lua.DoString("BattleManager.Instance:WaitCutscene(function() waited = true end)");
                Assert.Equal(true, lua.DoString("return waited")[0]);
                lua.DoString("waited = false");
                CutsceneManager.Instance.Play(intro);
                lua.DoString("BattleManager.Instance:WaitCutscene(function() waited = true end)");
                // Play waits on the fade: until fadeDone runs, the stage is not paused and nothing
                // is broadcast.
                Assert.False(SceneManager.isGamePaused);
                fadeDone();

                Assert.Equal(new[] { "CutsceneStarted:Intro" }, events);
                Assert.True(SceneManager.isGamePaused);
                Assert.False(ZENVOVIO.GameManager.Instance.GUIObj.activeSelf);
                Assert.False(sceneCamera.enabled);

                // 15 frames in, the cutscene has not completed; 35 frames in all is enough for it
                // to finish.
                StandInDriver.RunFrames(15);
                Assert.Single(events);
                StandInDriver.RunFrames(20);
                Assert.Equal(new[] { "CutsceneStarted:Intro", "CutsceneCompleted:Intro" }, events);
                Assert.False(SceneManager.isGamePaused);
                Assert.True(ZENVOVIO.GameManager.Instance.GUIObj.activeSelf);
                Assert.True(sceneCamera.enabled);
                // The wait started before the fade is called back when the cutscene completes.
                Assert.Equal(true, lua.DoString("return waited")[0]);

                // A dialogue still open when a cutscene ends keeps the stage paused until it closes.
                CutsceneManager.Instance.Play(intro);
                // The fade is finished right away, and the dialogue opens while the cutscene
                // plays.
                fadeDone();
                Messenger.Broadcast<string>("OnStartDialogue", "talk");
                StandInDriver.RunFrames(35);
                Assert.Equal("CutsceneCompleted:Intro", events[events.Count - 1]);
                Assert.True(SceneManager.isGamePaused);
                Messenger.Broadcast<string>("OnFinishDialogue", "talk");
                // Only the dialogue's end resumes the stage.
                Assert.False(SceneManager.isGamePaused);

                // A finish callback that plays the next cutscene and waits on it again is called
                // back when that one finishes too.
                CutsceneManager.Instance.Play(intro);
                // The finish callback plays the cutscene again and starts a new Lua wait. That
                // wait is held by the new cutscene's fade.
                fadeDone();
                CutsceneManager.Instance.WaitPlayingCutscene(() =>
                {
                    CutsceneManager.Instance.Play(intro);
                    lua.DoString("BattleManager.Instance:WaitCutscene(function() second = true end)");
                });
                StandInDriver.RunFrames(35);
                // "second" is still nil: the new cutscene is waiting on its fade.
                Assert.NotEqual(true, lua.DoString("return second")[0]);
                fadeDone();
                StandInDriver.RunFrames(35);
                Assert.Equal(true, lua.DoString("return second")[0]);
            }
            finally
            {
                // Messenger is static, so the listener is removed even when an assert fails.
                Messenger.RemoveListener<string>("OnStageEvent", onStageEvent);
            }
        }
    }
}
