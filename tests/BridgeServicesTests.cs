/*
 * Exercises game services that Lua reaches through its wrappers, from a fresh LuaScriptMgr per
 * test, and checks the C# side: static settings, scene objects, or what a local Pomelo test server
 * received. The constructor resets the frame driver and starts Lua. Dispose switches gate sync
 * off, stops a Lua timer if one was started, clears records and puts FX and fog back, all before
 * the Lua state is destroyed. Network tests share ConnectPomelo, which puts the dispatchers on a
 * GameManager object, connects a Lua client and waits until the server counts it ready. Characters
 * come from MakeCharacter and MakePlayer, registered with CharacterManager so Lua helpers find
 * them by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using AIBehavior;
using LuaInterface;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J13 (timers, main-thread dispatch, small Lua utilities), J16 (character state replication)
    // and J17 (synced gates) over the Pomelo stand-in, J64 (player settings) and J65 (GM commands),
    // driven from Lua through the Wraps.
    public class BridgeServicesTests : IDisposable
    {
        /// <summary>
        /// One Lua state per test: xUnit builds a new instance of this class for each test, so Lua
        /// globals such as ticks, timer or connected never carry over from one test to the next.
        /// </summary>
        readonly LuaScriptMgr lua;

        public BridgeServicesTests()
        {
            StandInDriver.Reset();
            lua = new LuaScriptMgr();
            lua.Start();
        }

        public void Dispose()
        {
            StandInDriver.Reset();
            // This runs while Lua is still alive. Gate sync goes back off for later tests, and the
            // timer global is stopped only where a test set it; the guard makes this a no-op in
            // every other test.
            lua.DoString("GameConfig.SetLuaConfig({ enableGateSync = false }) if timer then SchedulerHelper.StopTimer(timer) end");
            // Undoes static state the tests leave behind: the records from the record test, and
            // the FX flag and fog switched by the GM command test.
            DataManager.ClearAll();
            GameSettings.playFX = true;
            RenderSettings.fog = false;
            lua.Destroy();
        }

        [Fact]
        public void J13_LuaTimerTicksOnTheMainThreadUntilStopped()
        {
            // The scene object that drains the timer queue each Update.
            new GameObject("Dispatcher").AddComponent<DispatcherEx>();
            // The timer fires every 0.01 s and the callback stores the value it is handed. The
            // third call stops the timer from inside its own callback, so the count should never
            // pass three.
            lua.DoString(@"
                ticks = {}
                timer = SchedulerHelper.StartTimer(0.01, function(t)
                    ticks[#ticks + 1] = t
                    if #ticks == 3 then SchedulerHelper.StopTimer(timer) end
                end)");

            // Timer threads only queue the ticks: without a frame Lua has seen none.
            Thread.Sleep(100);
            // LuaInterface hands Lua numbers back as double, so the count is cast to double before
            // comparing.
            Assert.Equal(0.0, (double)lua.DoString("return #ticks")[0]);

            Assert.True(RealTime.RunUntil(() => (double)lua.DoString("return #ticks")[0] >= 3));
            // Once three ticks are in, the pause lets any tick the timer thread had already queued
            // arrive, and the five frames drain it. The exact count of three below then shows the
            // stop took effect.
            Thread.Sleep(100);
            StandInDriver.RunFrames(5);

            // The first tick's value is at least the 0.01 s interval, and the third's is no
            // smaller than the first's.
            object[] r = lua.DoString("return #ticks, ticks[1] >= 0.01, ticks[3] >= ticks[1]");
            Assert.Equal(new object[] { 3.0, true, true }, r);
        }

        [Fact]
        public void J13_LuaKeepsRecordsAndWorksOnJsonArrays()
        {
            // Records and record arrays share the key 'hero' without touching each other. The
            // second SetRecord replaces the first table (name Bob), the array keeps its two
            // entries, and after RemoveRecord GetRecord returns nil. ArraySortBy with l - r sorts
            // ascending and ArrayReduce folds left to right, so digits turns 1, 2, 3 into 123.
            // ArrayMap's index starts at 0, and a nil result is left out of the mapped array.
            object[] r = lua.DoString(@"
                DataManager.SetRecord('hero', { name = 'Ann' })
                DataManager.SetRecordArray('hero', { 'a', 'b' })
                DataManager.SetRecord('hero', { name = 'Bob' })
                local name, bag = DataManager.GetRecord('hero').name, #DataManager.GetRecordArray('hero')
                DataManager.RemoveRecord('hero')

                local a = SimpleJsonHelper.NewJsonArray()
                for _, v in ipairs({ 3, 1, 2 }) do SimpleJsonHelper.ArrayInsert(a, v) end
                SimpleJsonHelper.ArraySortBy(a, function(l, r) return l - r end)
                local digits = function(m, v) return m * 10 + v end
                local mapped = SimpleJsonHelper.ArrayMap(a, function(v, i) if v ~= 2 then return v + i end end)
                return name, bag, DataManager.GetRecord('hero') == nil,
                    SimpleJsonHelper.ArrayReduce(a, 0, digits), SimpleJsonHelper.ArrayReduce(mapped, 0, digits)");

            // Sorted 1,2,3; mapped (value + index) without the 2: 1+0, 3+2.
            Assert.Equal(new object[] { "Bob", 2.0, true, 123.0, 15.0 }, r);
        }

        // Connects a Lua Pomelo client to the server as the main client (and, with replicator, as
        // both replicator clients too), with Dispatcher and DispatcherEx on the GameManager object.
        PomeloClientManager ConnectPomelo(PomeloTestServer server, bool replicator, string onConnected)
        {
            GameObject gm = new GameObject("GameManager");
            gm.AddComponent<Dispatcher>();
            gm.AddComponent<DispatcherEx>();
            // Registered under its name; Lua receives it as m. In the NewClient callback the
            // client becomes the main client and, with replicator, both replicator clients with id
            // 42, the clientGuid the J16 upload test expects. Protos are loaded before Connect.
            // onConnected is spliced into the Lua source after connected = true, so a caller's
            // statements run inside the connect callback; an empty string adds nothing.
            PomeloClientManager pomelo = AppFacade.Instance.AddManager<PomeloClientManager>("PomeloClientManager");
            ((LuaFunction)lua.DoString(@"return function(m, port, replicator)
                client = m:NewClient('127.0.0.1:' .. port, true, function(code)
                    m:SetMainClient(client)
                    if replicator then
                        m:SetReplicatorClient(client, 42)
                        m:SetReplicatorClientTcp(client, 42)
                    end
                    m:InitProtos(client, true)
                    m:Connect(client, function(answer) connected = true " + onConnected + @" end)
                end)
            end")[0]).Call(pomelo, server.Port, replicator);
            // DoString returns null while the global is still nil, and true.Equals turns that into
            // false instead of throwing on a cast. The server must also count exactly one ready
            // client.
            Assert.True(RealTime.RunUntil(() => true.Equals(lua.DoString("return connected")[0]) && server.ReadyClients == 1));
            return pomelo;
        }

        static JsonObject InitRoutes(params string[] routes)
        {
            // As ResourceManager.LoadProtos does: no protos, the routes.
            ProtoManager.InitOrignalProtos(new JsonObject(), new JsonObject(), new JsonArray(routes));
            // The test server is built from this table, so client and server work from the same
            // route list.
            return ProtoManager.dict;
        }

        // A character as the scene holds it (the components it looks up, serialized fields as Unity
        // leaves them).
        static T MakeCharacter<T>(string name) where T : FightableCharacter
        {
            GameObject go = new GameObject(name);
            // Kept inactive while its parts are added. Unity defers Awake and OnEnable of
            // components on an inactive object, so the machine and the character first run at
            // SetActive(true), with statesGameObject and initialState already set.
            go.SetActive(false);
            GameObject states = new GameObject("States");
            states.transform.parent = go.transform;
            PlaceholderState idle = states.AddComponent<PlaceholderState>();
            idle.name = "Idle";
            AIBehaviors fsm = go.AddComponent<AIBehaviors>();
            fsm.statesGameObject = states;
            fsm.initialState = idle;
            go.AddComponent<StatusController>();
            go.AddComponent<Damage>();
            T character = go.AddComponent<T>();
            go.SetActive(true);
            return character;
        }

        // A player with its Lua data, registered by name.
        Player MakePlayer(string name, int playerID, string moreData = "")
        {
            // The name and moreData go straight into Lua source. The name sits inside single
            // quotes, and moreData follows the name field verbatim, so it must begin with a comma,
            // as the GM test's ", hpRecoveryBonus = -0.5" does.
            Player player = MakeCharacter<Player>(name);
            // The player's data as Lua hands it over; its id is the network id.
            player.Initialize((LuaTable)lua.DoString("return { playerID = " + playerID + ", maxHP = 100, maxSP = 100, name = '" + name + "'" + moreData + " }")[0]);
            // Registered by its object, so CharacterHelper calls from Lua find the player by name.
            CharacterManager.AddCharacter(player.gameObject);
            return player;
        }



        [Fact]
        public void J16_SlaveFollowsPushedStateAndMasterUploadsItsEvents()
        {
            // The start's GameManager (once per process): players read its inTestScene flag in Start.
            PropertyInfo gmInstance = typeof(ZENVOVIO.GameManager).GetProperty("Instance");
            // The current instance is saved and restored in finally. An inactive replacement is
            // installed through reflection, so its own Awake and Start never run while the players
            // read its flag.
            object oldGm = gmInstance.GetValue(null);
            GameObject gmGo = new GameObject("GameManagerStandIn");
            gmGo.SetActive(false);
            gmInstance.SetValue(null, gmGo.AddComponent<ZENVOVIO.GameManager>());
            // The scene's global settings object, which characters read in Awake and Start.
            GameObject settings = new GameObject("GameGlobalSettings");
            settings.SetActive(false);
            settings.AddComponent<GameGlobalSettings>();
            settings.SetActive(true);
            // The only route the server knows, and the key the master's upload must arrive under.
            const string Upload = "replicatorTcp.replicationTcpHandler.uploadCharState";
            try
            {
                using (PomeloTestServer server = new PomeloTestServer(InitRoutes(Upload)))
                {
                    Player hero = MakePlayer("Hero", 1);
                    Player rival = MakePlayer("Rival", 2);
                    // One frame lets the players' Start run before the client connects and the
                    // roles are assigned.
                    StandInDriver.Frame();
                    // With replicator on, the Lua client is also both replicator clients, with id
                    // 42.
                    PomeloClientManager pomelo = ConnectPomelo(server, true, "");
                    lua.DoString(@"
                        CharacterHelper.EnableCharacterSync(true, true)
                        CharacterHelper.RegisterSyncNetEvents()
                        CharacterHelper.ResetCharacterNetworkRole('Hero', 'Master')
                        CharacterHelper.ResetCharacterNetworkRole('Rival', 'Slave')");

                    // Other clients' states: Rival follows, Hero is ours and stays (both fall
                    // meanwhile: there is no ground). Pushes are handled in order.
                    JsonObject pose = new JsonObject { { "posX", 3.0 }, { "posY", 0.0 }, { "posZ", 4.0 } };
                    server.PushToAll("onCharStateChange", new JsonObject { { "charID", hero.networkID }, { "state", pose } });
                    server.PushToAll("onCharStateChange", new JsonObject { { "charID", rival.networkID }, { "state", pose } });
                    // Waiting on Rival alone is enough, because its push was sent second.
                    Assert.True(RealTime.RunUntil(() => rival.transform.position.x == 3f && rival.transform.position.z == 4f));
                    Assert.Equal(0f, hero.transform.position.x);
                    Assert.Equal(0f, hero.transform.position.z);

                    // Our master's reliable event goes up with our client id and its net id.
                    hero.syncAgent.SendReliableEvent("Relive", null, 7);
                    rival.syncAgent.SendReliableEvent("Relive", null, 8);
                    // Both characters send, but only the master's event may leave. After the first
                    // notify arrives, the pause gives a slave's notify time to follow, so
                    // Assert.Single shows none was sent.
                    Assert.True(SpinWait.SpinUntil(() => server.Notifies.Count >= 1, 5000));
                    Thread.Sleep(100);
                    Assert.Single(server.Notifies);
                    Assert.Equal(Upload, server.Notifies[0].Key);
                    JsonObject up = server.Notifies[0].Value;
                    // Convert.ToInt64 accepts whatever numeric type the JSON decoder produced; 42
                    // is the replicator id set in ConnectPomelo.
                    Assert.Equal(42L, Convert.ToInt64(up["clientGuid"]));
                    Assert.Equal((long)hero.networkID, Convert.ToInt64(up["charID"]));
                    Assert.Equal("Relive", ((JsonObject)up["state"])["event"]);
                    // The int argument 7 given to SendReliableEvent travels as the first entry of
                    // intParam.
                    Assert.Equal(7L, Convert.ToInt64(((JsonArray)((JsonObject)up["state"])["intParam"])[0]));
                    pomelo.Disconnect(pomelo.pomeloClient);
                }
            }
            finally
            {
                // Runs even when an assertion fails: sync off, characters cleared and the saved
                // GameManager put back, so later tests start without them.
                lua.DoString("CharacterHelper.EnableCharacterSync(false, true)");
                CharacterManager.Clear();
                gmInstance.SetValue(null, oldGm);
            }
        }

        [Fact]
        public void J16_ReplicationObjectAnsweredThroughTheShippedProtosGetsTheServersIdAndPose()
        {
            PomeloClientTests.InitShippedProtos();

            // The game server answers by the route's server proto.
            using (PomeloTestServer server = new PomeloTestServer(ProtoManager.dict))
            {
                // Responses are encoded with the server-side protos of the same shipped set.
                server.ServerProtos = ProtoManager.serverProtos;
                // Every request gets this answer whatever its route: code 200, object id 31,
                // position (1.5, 0, -2) and direction (0, 0, 1).
                server.RequestHandler = (route, body) => new JsonObject { { "code", 200 }, { "objID", 31 }, { "posX", 1.5 }, { "posY", 0 },
                    { "posZ", -2 }, { "dirX", 0 }, { "dirY", 0 }, { "dirZ", 1 } };
                PomeloClientManager pomelo = ConnectPomelo(server, false, "");

                int objID = 0;
                Vector3 pos = Vector3.zero, facing = Vector3.zero;
                // The request carries Vector3.one and Vector3.right, so the values the callback
                // receives can only have come from the server's answer.
                CharacterSyncManager.Instance.CreateReplicationObject(CharacterSyncAgent.Role.Master, 5, "Totem", Vector3.one, Vector3.right,
                    (id, p, d) => { objID = id; pos = p; facing = d; });
                // objID stays 0 until the callback runs on an answer.
                Assert.True(RealTime.RunUntil(() => objID != 0));
                Assert.Equal(31, objID);
                Assert.Equal(new Vector3(1.5f, 0f, -2f), pos);
                // The answered direction (0, 0, 1) is Vector3.forward.
                Assert.Equal(Vector3.forward, facing);
                pomelo.Disconnect(pomelo.pomeloClient);
            }
        }

        [Fact]
        public void J17_HostOpensGateThroughTheRoomAndEveryClientFollows()
        {
            const string Route = "room.roomHandler.sendCustomRoomMessage";
            GameObject gm = new GameObject("GameManager");
            gm.AddComponent<Dispatcher>();
            gm.AddComponent<DispatcherEx>();
            PomeloClientManager pomelo = AppFacade.Instance.AddManager<PomeloClientManager>("PomeloClientManager");
            // As ResourceManager.LoadProtos does: no protos, one route.
            ProtoManager.InitOrignalProtos(new JsonObject(), new JsonObject(), new JsonArray { Route });
            JsonObject dict = ProtoManager.dict;

            // A gate (Closed, Opening, Opened, Closing) in a room that syncs gates.
            lua.DoString("GameConfig.SetLuaConfig({ enableGateSync = true })");
            GameObject gateGo = new GameObject("Gate1");
            GameObject states = new GameObject("States");
            states.transform.parent = gateGo.transform;
            Dictionary<string, BaseState> byName = new Dictionary<string, BaseState>();
            foreach (string name in new[] { "Closed", "Opening", "Opened", "Closing" })
            {
                PlaceholderState st = states.AddComponent<PlaceholderState>();
                st.name = name;
                byName[name] = st;
            }
            AIBehaviors fsm = gateGo.AddComponent<AIBehaviors>();
            fsm.statesGameObject = states;
            fsm.initialState = byName["Closed"];
            Gate gate = gateGo.AddComponent<Gate>();

            List<JsonObject> sent = new List<JsonObject>();
            using (PomeloTestServer server = new PomeloTestServer(dict))
            {
                // The room relays each custom message to everyone in it.
                server.RequestHandler = (route, body) =>
                {
                    lock (sent) sent.Add(body);
                    server.PushToAll("onCustomRoomMessage", new JsonObject { { "type", body["type"] }, { "message", body["message"] }, { "sender", 7 } });
                    return new JsonObject { { "code", 200 } };
                };
                ((LuaFunction)lua.DoString(@"return function(m, port)
                    client = m:NewClient('127.0.0.1:' .. port, true, function(code)
                        m:SetMainClient(client)
                        m:InitProtos(client, true)
                        m:Connect(client, function(answer)
                            connected = true
                            m:RegisterNetEvent(client, 'onCustomRoomMessage', function(msg)
                                local t = {}
                                SimpleJsonHelper.ObjectEach(msg, function(k, v) t[k] = v end)
                                CharacterHelper.ReceiveCustomRoomMessage(t)
                            end)
                        end)
                    end)
                end")[0]).Call(pomelo, server.Port);
                // The handler registered in the connect callback copies each pushed message into a
                // Lua table with ObjectEach before ReceiveCustomRoomMessage sees it. Here the test
                // waits only for the connection.
                Assert.True(RealTime.RunUntil(() => true.Equals(lua.DoString("return connected")[0])));
                Assert.Same(byName["Closed"], fsm.currentState);

                // The host only asks; the gate moves when the room's message comes back.
                gate.Open();
                // Right after Open the state is still Closed: the move waits for the echoed
                // message.
                Assert.Same(byName["Closed"], fsm.currentState);
                Assert.True(RealTime.RunUntil(() => fsm.currentState == byName["Opening"]));
                Assert.Single(sent);
                Assert.Equal("GateCommand", sent[0]["type"]);
                // The message names the gate object and the target state, joined with '|'.
                Assert.Equal("Gate1|Opening", sent[0]["message"]);
                pomelo.Disconnect(pomelo.pomeloClient);
            }
        }

        [Fact]
        public void J64_SettingsDefaultApplyAndSurviveARestart()
        {
            string persistent = Application.persistentDataPath;
            // A fresh folder per run keeps prefs saved elsewhere out of the test; finally deletes
            // it with its contents.
            string folder = Path.Combine(Path.GetTempPath(), "BridgeServicesTests-" + Guid.NewGuid().ToString("N"));
            int musicEvents = 0, joystickEvents = 0;
            Callback onMusic = () => musicEvents++;
            Callback onJoystick = () => joystickEvents++;
            // These listeners count the apply events and are removed in finally.
            Messenger.AddListener("OnApplyMusic", onMusic);
            Messenger.AddListener("OnApplyPinJoystick", onJoystick);
            try
            {
                Application.persistentDataPath = folder;
                // Init on an empty folder sets the defaults and also writes them to the prefs
                // (music key 1).
                lua.DoString("GameSettings.Init()");
                Assert.True(GameSettings.playMusic);
                Assert.Equal((int)UIJoystick.Mode.Pinned, GameSettings.joystickMode);
                Assert.Equal(1, PlayerPrefs.GetInt(GameSettings.MUSIC_KEY));
                // Slave damage numbers start hidden, in memory as in the prefs.
                Assert.True(GameSettings.ignoreSlaveDamText);

                // The settings screen writes the prefs, then asks to apply them.
                int other = (int)UIJoystick.Mode.Pinned + 1;
                PlayerPrefs.SetInt(GameSettings.MUSIC_KEY, 0);
                PlayerPrefs.SetInt(GameSettings.JOYSTICK_KEY, other);
                // ApplyJoystickMode is called twice with the same saved mode, yet exactly one
                // joystick event is expected, as for music.
                lua.DoString("GameSettings.ApplyMusic() GameSettings.ApplyJoystickMode() GameSettings.ApplyJoystickMode()");
                Assert.False(GameSettings.playMusic);
                Assert.Equal(other, GameSettings.joystickMode);
                Assert.Equal(1, musicEvents);
                Assert.Equal(1, joystickEvents);

                // A restart reads them back from the saved prefs.
                PlayerPrefs.Save();
                // The same folder is set again and the in-memory settings scrambled, so whatever
                // Init ends with can only come from the saved prefs.
                Application.persistentDataPath = folder;
                GameSettings.playMusic = true;
                GameSettings.joystickMode = 0;
                GameSettings.ignoreSlaveDamText = false;
                lua.DoString("GameSettings.Init()");
                Assert.False(GameSettings.playMusic);
                Assert.Equal(other, GameSettings.joystickMode);
                Assert.True(GameSettings.ignoreSlaveDamText);
            }
            finally
            {
                Messenger.RemoveListener("OnApplyMusic", onMusic);
                Messenger.RemoveListener("OnApplyPinJoystick", onJoystick);
                Application.persistentDataPath = persistent;
                // The recursive delete also removes the prefs written during the test.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void J65_GmCommandsSwitchSceneEffectsAnimationAndRendering()
        {
            // One object of each kind the GM commands switch on and off.
            ParticleSystem fx = new GameObject("fx").AddComponent<ParticleSystem>();
            Animation anim = new GameObject("anim").AddComponent<Animation>();
            MeshRenderer mesh = new GameObject("mesh").AddComponent<MeshRenderer>();
            GameSettings.playFX = true;

            object[] r = lua.DoString(@"
                GMOrderManager.EnableFX(false)
                GMOrderManager.EnableAnimation(false)
                GMOrderManager.EnableMeshRenderer(false)
                GMOrderManager.EnableFog(true)
                return GMOrderManager.fxEnabled, GMOrderManager.fogEnabled");

            Assert.Equal(new object[] { false, true }, r);
            Assert.False(fx.enableEmission);
            Assert.False(anim.enabled);
            Assert.False(mesh.enabled);

            lua.DoString("GMOrderManager.EnableFX(true) GMOrderManager.EnableMeshRenderer(true)");
            // Re-enabling FX also sets GameSettings.playFX back. Animation stays off here, and
            // Dispose turns the fog off again.
            Assert.True(GameSettings.playFX && fx.enableEmission && mesh.enabled);
        }

        [Fact]
        public void J65_LuaGmWindowOpensOnF8AndGmCommandsKillEveryMonsterAndHealToFull()
        {
            PropertyInfo gmInstance = typeof(ZENVOVIO.GameManager).GetProperty("Instance");
            // The instance from before the test is saved here and put back in finally.
            object oldGm = gmInstance.GetValue(null);
            // The game's GameManager, ticking each frame (its start stops at the first manager it
            // asks the framework for: there is none here).
            new GameObject("GameManager").AddComponent<ZENVOVIO.GameManager>();
            GameObject settings = new GameObject("GameGlobalSettings");
            settings.SetActive(false);
            settings.AddComponent<GameGlobalSettings>();
            settings.SetActive(true);
            try
            {
                lua.DoString("opened = 0 GMOrderManager.InvokeGMOrder(function() opened = opened + 1 end)");
                // F8 is held for exactly one frame, so the GM window callback runs once.
                Input.SetKeyDown(KeyCode.F8, true);
                StandInDriver.Frame();
                Input.SetKeyDown(KeyCode.F8, false);
                Assert.Equal(1.0, lua.DoString("return opened")[0]);

                // One monster type at level 1 with 300 HP; InitLocally gets this data below.
                lua.DoString(@"
                    MonsterDataManager.InitMonsterData({ { monsterType = 'gmWolf', tag = 'gmw', prefab = 'wolf', name = 'Wolf' } })
                    MonsterDataManager.InitMonsterDataHP({ { tag = 'gmw', level1 = 300 } })");
                // Heals reach this player at half strength.
                Player hero = MakePlayer("Hero", 1, ", hpRecoveryBonus = -0.5");
                Monster[] wolves = { MakeCharacter<Monster>("Wolf1"), MakeCharacter<Monster>("Wolf2") };
                foreach (Monster wolf in wolves)
                {
                    wolf.InitLocally(MonsterDataManager.GetMonsterData("gmWolf", 1), 1);
                    CharacterManager.AddCharacter(wolf.gameObject);
                }
                // A frame lets the new characters' Start run.
                StandInDriver.Frame();
                // In a battle stage, where characters take HP changes.
                BattleManager.Instance.stageID = 1;

                lua.DoString("GMOrderManager.KillAllMonster()");
                // Only monsters die; the player stays alive.
                Assert.True(wolves[0].isDead && wolves[1].isDead);
                Assert.False(hero.isDead);

                // RecoverAllHP brings a living character back to full, whatever its recovery bonus.
                CharacterManager.selfPlayer = hero;
                // Hero drops to 40 of 100. A half-strength heal of the missing 60 would stop at
                // 70, so 100 shows the bonus is not applied.
                hero.ChangeHP(-60f);
                lua.DoString("GMOrderManager.RecoverAllHP()");
                Assert.Equal(100f, (float)hero.curHP);
            }
            finally
            {
                // Released again in case an assertion failed while the key was held. Then the self
                // player, stage, characters and GameManager go back.
                Input.SetKeyDown(KeyCode.F8, false);
                CharacterManager.selfPlayer = null;
                BattleManager.Instance.stageID = 0;
                CharacterManager.Clear();
                gmInstance.SetValue(null, oldGm);
            }
        }
    }
}
