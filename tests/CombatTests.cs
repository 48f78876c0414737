/*
 * Tests combat and characters by building them in code or from JSON prefabs and bundles, feeding
 * their stats through CharacterHelper calls in Lua, and advancing frames with StandInDriver. The
 * tests send OnTriggerEnter themselves where attack boxes meet targets. The constructor hooks the
 * log to collect errors and starts Lua. It also makes the settings object, an inactive GameManager
 * when none is set, and a flat ground, sets battle stage 1 and installs a Lua hook naming player 1
 * the self player. Dispose undoes these, clears the hooks, input and camera statics tests may set,
 * and removes the temp asset or download folders a test made. Most tests end by asserting nothing
 * was logged as error or exception, so failures inside engine callbacks, which are logged rather
 * than thrown, still fail the test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using AIBehavior;
using LuaInterface;
using StatusEffectNameSpace;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Characters and combat (J26-J28, J30-J42; J29 is FsmTests, bar a camera state's case here): the
    // smallest characters the code looks up, fed from Lua tables as the game's Lua hands them over; the
    // engine's physics contacts are sent by the tests (OnTriggerEnter) where the attack volumes overlap.
    public class CombatTests : IDisposable
    {
        /// <summary>
        /// One Lua state per test, since xUnit makes a new instance for each test. It is destroyed
        /// near the end of Dispose, after the hooks set from it are cleared.
        /// </summary>
        readonly LuaScriptMgr mgr;
        /// <summary>
        /// persistent and assets stay null unless a test redirected persistentDataPath or dataPath.
        /// Dispose restores and deletes only what is non-null, using the old values kept beside
        /// them.
        /// </summary>
        string persistent, oldPersistent, assets, oldDataPath;
        // Errors and exceptions the game logs (the engine logs exceptions thrown in Update and goes on).
        readonly List<string> errors = new List<string>();

        /// <summary>
        /// Only Error and Exception entries are kept, each with its stack trace, so the closing
        /// asserts print where a logged failure came from.
        /// </summary>
        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
                errors.Add(condition + "\n" + stackTrace);
        }

        public CombatTests()
        {
            StandInDriver.Reset();
            // Hooked before Lua and the scene objects start, so errors from their startup are
            // caught too. Dispose unhooks it first.
            Application.logMessageReceived += OnLog;
            mgr = new LuaScriptMgr();
            mgr.Start();

            // The scene's global settings object.
            var settingsGo = new GameObject("GameGlobalSettings");
            // Added while inactive and then activated, so its Awake runs with the component in
            // place before any character is made.
            settingsGo.SetActive(false);
            settingsGo.AddComponent<GameGlobalSettings>();
            settingsGo.SetActive(true);

            // The start's GameManager (it runs once per process, StartTests): characters read its
            // inTestScene flag in Start. Set through reflection as there is no other way in.
            if ((object)ZENVOVIO.GameManager.Instance == null)
            {
                // Left inactive, so its own Awake, Start and Update never run; characters only
                // read its fields.
                var gmGo = new GameObject("GameManager");
                gmGo.SetActive(false);
                SetGameManager(gmGo.AddComponent<ZENVOVIO.GameManager>());
            }

            // Flat ground the characters stand on.
            var ground = new GameObject("Ground");
            // A box 1 unit thick centred at y -0.5 puts the ground's top at y 0, just under the
            // 0.1 height characters start at. At 1000 wide it reaches 500 units each way.
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);

            // Stage 1 is a battle stage, where characters take HP changes. Dispose sets it back to
            // 0.
            BattleManager.Instance.stageID = 1;
            // Makes the character given playerID 1 the self player when SetPlayerInfo runs. The
            // hook is a C# static, and Dispose clears it from the C# side.
            mgr.DoString("LuaFunctionHelper.GetSelfPlayerID = function() return 1 end");
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            BattleManager.Instance.stageID = 0;
            SceneManager.curObject = null;
            // Clears the instance only when it is the inactive one named GameManager that the
            // constructor made. Any other instance, such as one a test installed and restores
            // itself, is left alone.
            if (ZENVOVIO.GameManager.Instance != null && ZENVOVIO.GameManager.Instance.name == "GameManager" && !ZENVOVIO.GameManager.Instance.gameObject.activeSelf)
                SetGameManager(null);
            // These hooks were filled from this test's Lua, which is destroyed below, so they are
            // emptied for the next test.
            LuaFunctionHelper.GetSelfPlayerID = null;
            LuaFunctionHelper.GetSkillLevel = null;
            LuaFunctionHelper.GetCurrentPetInfo = null;
            LuaFunctionHelper.GetCurrentGuardianPetInfo = null;
            SkillDataManager.getDamBuff = null;
            SkillDataManager.getAttackSkillInfo = null;
            SkillDataManager.getDodgeSkillInfo = null;
            CharacterManager.selfPlayer = null;
            CharacterManager.Clear();
            // Input and UI statics that the joystick and key tests may leave set.
            InputManager.Instance.ClearBattleKeys();
            InputManager.Instance.MoveDir = Vector3.zero;
            UICamera.currentTouch = null;
            UICamera.currentCamera = null;
            if (assets != null)
            {
                // dataPath goes back before its temp folder is deleted.
                Application.dataPath = oldDataPath;
                Directory.Delete(assets, true);
            }
            if (persistent != null)
            {
                // Back to the usual folder, so later loads look there again.
                Application.persistentDataPath = oldPersistent;
                new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>();
                Directory.Delete(persistent, true);
            }
            mgr.Destroy();
            StandInDriver.Reset();
        }

        static void SetGameManager(ZENVOVIO.GameManager gm)
        {
            typeof(ZENVOVIO.GameManager).GetProperty("Instance").SetValue(null, gm);
        }


        // A player as the scene holds it: machine with Idle/Dead states, damage, status controller,
        // attack controller with its attack box prefab and effect table.
        static Player MakePlayer(string name, string attackEffectsJson = null, StatusEffect[] effects = null, Action<GameObject, GameObject> setup = null)
        {
            // Inactive until the last step, so every component's Awake runs once the states,
            // fields and effect templates are in place.
            var go = new GameObject(name);
            go.SetActive(false);
            // The body stands on its feet, its capsule above the pivot.
            go.transform.position = new Vector3(0, 0.1f, 0);
            // The capsule's centre 1 unit up keeps the body above the pivot. This
            // CharacterController is the collider tests hand to OnTriggerEnter.
            go.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
            var statesGo = new GameObject("States");
            statesGo.transform.parent = go.transform;
            var idle = statesGo.AddComponent<PlaceholderState>();
            idle.name = "Idle";
            var hit = statesGo.AddComponent<PlaceholderState>();
            hit.name = "Hit";
            var dead = statesGo.AddComponent<DeadStateEx>();
            dead.name = "Dead";
            // Dead ends after 0.5 s. It plays the 0.3 s clip that is added below under the same
            // name, 'die'.
            dead.duration = 0.5f;
            var dieAnim = statesGo.AddComponent<AIAnimationState>();
            dieAnim.name = "die";
            dead.animationStates = new AIAnimationState[] { dieAnim };
            new GameObject("Bip001").transform.parent = go.transform;
            var clip = new AnimationClip();
            clip.length = 0.3f;
            go.AddComponent<Animation>().AddClip(clip, "die");
            var fsm = go.AddComponent<AIBehaviors>();
            fsm.statesGameObject = statesGo;
            fsm.initialState = idle;
            go.AddComponent<LegacyAnimationCallback>();
            go.AddComponent<StatusController>();
            go.AddComponent<Damage>();
            var attackController = go.AddComponent<CharacterAttackController>();
            if (attackEffectsJson != null)
                attackController.attackEffectsJsonData = new TextAsset(attackEffectsJson);
            var box = new GameObject("AttackBox");
            // The attack box template is kept inactive, with a trigger collider. Tests send
            // OnTriggerEnter to its open copies where physics would report a contact.
            box.SetActive(false);
            box.AddComponent<BoxCollider>().isTrigger = true;
            box.AddComponent<CharacterAttackBox>();
            attackController.attackBoxPrefab = box;
            // The character's own effect templates (the repository takes the owner's manager first).
            go.AddComponent<StatusEffectManager>().statusEffects = effects ?? new StatusEffect[0];
            // Templates go under the character, so they are destroyed with it.
            foreach (StatusEffect e in effects ?? new StatusEffect[0])
                e.transform.parent = go.transform;
            // setup runs before Player is added and the object activated, so any states, triggers
            // or components it adds are there for Player's Awake.
            if (setup != null)
                setup(go, statesGo);
            var player = go.AddComponent<Player>();
            go.SetActive(true);
            // Registered so the CharacterHelper calls from Lua find it by its name.
            CharacterManager.AddCharacter(go);
            return player;
        }

        [Fact]
        public void J27_SetPlayerInfoFromLuaInitialisesPlayer()
        {
            Player p = MakePlayer("hero");
            Player other = MakePlayer("other");
            Player spChanged = null;
            // Captures which player the SP-changed message reports. The listener is removed in
            // finally, even if Lua throws.
            Callback<Player> onSP = pl => spChanged = pl;
            Messenger.AddListener<Player>("OnSelfPlayerSPChanged", onSP);
            try
            {
                // hero gets playerID 1, the id the constructor's hook reports as the self player.
                // other gets only a name and maxHP, and still starts at full HP.
                mgr.DoString(@"
                    CharacterHelper.SetPlayerInfo('hero', { playerID = 1, name = 'Hero', level = 12, maxHP = 800, maxSP = 120,
                        attack = 55, defence = 30, critRatio = 0.25, blockRatio = 0.1, moveSpeed = 6.5 }, {})
                    CharacterHelper.SetPlayerInfo('other', { playerID = 2, name = 'Other', maxHP = 300 }, {})");
            }
            finally
            {
                Messenger.RemoveListener<Player>("OnSelfPlayerSPChanged", onSP);
            }
            // The own ID makes it the self player, at full HP and SP, with the row's stats.
            Assert.Same(p, CharacterManager.selfPlayer);
            Assert.Same(p, spChanged);
            Assert.Equal("Hero", p.playerData.name);
            Assert.Equal(12, (int)p.level);
            Assert.Equal(800f, (float)p.curHP);
            Assert.Equal(120f, (float)p.curSP);
            Assert.Equal(55f, (float)p.attack);
            Assert.Equal(30f, (float)p.defence);
            Assert.Equal(0.25f, (float)p.critRatio);
            Assert.Equal(6.5f, (float)p.playerData.moveSpeed);
            Assert.Equal(300f, (float)other.curHP);

            // A partial update from Lua changes only the keys it carries.
            mgr.DoString("CharacterHelper.UpdatePlayerInfo(1, { attack = 70 })");
            Assert.Equal(70f, (float)p.attack);
            Assert.Equal(30f, (float)p.defence);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // Initialises a player from a Lua row, through CharacterHelper.SetPlayerInfo as the game's Lua does.
        Player Init(Player p, string luaRow)
        {
            // The name goes inside single quotes in the Lua source, and the row is inserted
            // verbatim. The third argument is an empty table.
            mgr.DoString("CharacterHelper.SetPlayerInfo('" + p.name + "', " + luaRow + ", {})");
            return p;
        }

        /// <summary>
        /// Effect 7 sends the target to Hit with a flinch of 2 over 0.2 s. Effect 8 sends it to Hit
        /// and adds CombatPoison at level 1. A hit picks one by its effectID.
        /// </summary>
        const string EFFECTS = "{\"attackEffectItems\":[{\"id\":7,\"nextStateName\":\"Hit\",\"attackFlinch\":2,\"attackFlinchTime\":0.2}," +
            "{\"id\":8,\"nextStateName\":\"Hit\",\"statusEffectName\":\"CombatPoison\",\"statusEffectLevel\":1}]}";

        // An effect template on its own object, as effect prefabs hold them, with its sub logics.
        static StatusEffectEx MakeEffect(string name, StatusEffect.Lifecycle lifecycle, StatusEffect.DuplicateDealType dealType, params Type[] logics)
        {
            // The effect and its sub logics share one object, and subLogics keeps the order of
            // logics, so tests reach the first logic as subLogics[0].
            var go = new GameObject(name);
            var effect = go.AddComponent<StatusEffectEx>();
            effect.name = name;
            effect.lifecycle = lifecycle;
            effect.duplicateDealType = dealType;
            var subLogics = new List<BaseSubLogic>();
            foreach (Type t in logics)
            {
                var logic = (BaseSubLogic)go.AddComponent(t);
                subLogics.Add(logic);
            }
            effect.subLogics = subLogics.ToArray();
            return effect;
        }

        // A state playing one clip of its own on the character's Animation.
        static T State<T>(GameObject states, string name, Animation animation, string clipName, float clipLength, bool loop) where T : AnimationBasedState
        {
            // At 30 frames per second a 0.5 s clip is 15 frames long, the frames the attack
            // windows are given in. The animation state takes the clip's name, and Once or Loop
            // sets whether its clip ends.
            var clip = new AnimationClip();
            clip.length = clipLength;
            clip.frameRate = 30f;
            animation.AddClip(clip, clipName);
            var anim = states.AddComponent<AIAnimationState>();
            anim.name = clipName;
            anim.animationWrapMode = loop ? WrapMode.Loop : WrapMode.Once;
            var state = states.AddComponent<T>();
            state.name = name;
            state.animationStates = new AIAnimationState[] { anim };
            return state;
        }

        // A trigger firing when the closest opponent is nearer than distance.
        static DistanceToTargetTrigger Closer(GameObject states, float distance, BaseState to)
        {
            var t = states.AddComponent<DistanceToTargetTrigger>();
            t.compareMode = DistanceToTargetTrigger.CompareMode.LessThan;
            t.distance = distance;
            t.transitionState = to;
            return t;
        }

        [Fact]
        public void J33_AttackBoxHitAppliesDamageFormulaToOpponent()
        {
            // Hero at the origin, foe 2 units along z, within the reach of the 2 x 2 x 3 box.
            Player hero = Init(MakePlayer("hero", EFFECTS), "{ playerID = 1, name = 'Hero', level = 10, maxHP = 500, attack = 100 }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, name = 'Foe', level = 10, maxHP = 1000, defence = 22150 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            foe.transform.position = new Vector3(0, 0.1f, 2);
            // Two frames let both characters' Start run before the attack.
            StandInDriver.RunFrames(2);

            var info = new AttackInfo();
            info.attackBoxType = AttackBoxType.Box;
            info.boxSize = new Vector3(2, 2, 3);
            info.effectID = 7;
            info.attackEfficiency = 2f;
            // Start opens the box on the hero's attack controller; the box is then found among the
            // hero's children.
            info.Start(hero.attackController);
            CharacterAttackBox box = hero.GetComponentInChildren<CharacterAttackBox>();
            // The engine's physics reports the foe's collider entering the trigger box.
            box.SendMessage("OnTriggerEnter", foe.GetComponent<Collider>());
            // The hit is applied on the following frame, not inside the message.
            StandInDriver.Frame();

            // 100 attack x efficiency 2 = 200, halved by defence 22150 / (22150 + 2215 x level 10).
            Assert.Equal(900f, (float)foe.curHP, 3);
            Assert.Equal("Hit", foe.GetCurrentStateName());
            // The effect's flinch pushes the foe 2 units away from the attacker over 0.2 s.
            StandInDriver.RunFrames(30);
            // From z 2 the foe ends at z 4, pushed straight away from the hero at the origin.
            Assert.Equal(4f, foe.transform.position.z, 2);
            info.Stop(hero.attackController);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // One hit of a fresh attack window: box begun, the engine reports the contact, a frame applies it.
        static void Hit(Player attacker, Player target, float efficiency = 2f, int effectID = 7, AttackType type = AttackType.PhysicalAttack)
        {
            // Each call opens and then closes its own window, so repeated calls hit again.
            // spRecoveryOnTargetDead 30 is what the killer gains in the kill test.
            var info = new AttackInfo();
            info.attackType = type;
            info.attackBoxType = AttackBoxType.Box;
            info.boxSize = new Vector3(2, 2, 3);
            info.effectID = effectID;
            info.attackEfficiency = efficiency;
            info.spRecoveryOnTargetDead = 30f;
            info.Start(attacker.attackController);
            attacker.GetComponentInChildren<CharacterAttackBox>().SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
            StandInDriver.Frame();
            info.Stop(attacker.attackController);
        }

        [Fact]
        public void J33_CritBlockInvincibleAndLifestealRules()
        {
            // critRatio and blockRatio of 1 make every hit both crit and blocked, so each hit's
            // amount is exact.
            Player hero = Init(MakePlayer("hero", EFFECTS), "{ playerID = 1, level = 10, maxHP = 500, attack = 100, critRatio = 1, critDamageRatio = 0.5, hitBlood = 1, hitBloodHPRatio = 0.5 }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 10, maxHP = 1000, defence = 22150, blockRatio = 1, blockDamageRatio = 0.4 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            StandInDriver.RunFrames(2);
            // Hero starts at 400 of 500, leaving room for the lifesteal heal.
            hero.ChangeHP(-100f);

            // 200 x (1 - block 0.4) x (1 + crit 0.5) = 180, halved by defence; lifesteal heals half the 90.
            Hit(hero, foe);
            Assert.Equal(910f, (float)foe.curHP, 3);
            // 400 plus half of the 90 dealt makes 445.
            Assert.Equal(445f, (float)hero.curHP, 3);

            // A crit-break rate above the crit bonus floors the bonus at 0 instead of weakening the hit;
            // a block-break rate above the block ratio floors the reduction at 0.
            mgr.DoString(@"
                CharacterHelper.UpdatePlayerInfo(2, { critBrokenRate = 0.8 })
                CharacterHelper.UpdatePlayerInfo(1, { blockBrokenRate = 0.9, hitBlood = 0 })");
            // With neither crit bonus nor block reduction the hit is 200, halved by defence to
            // 100, so 910 becomes 810. hitBlood 0 ends the lifesteal.
            Hit(hero, foe);
            Assert.Equal(810f, (float)foe.curHP, 3);

            // An invincible target takes nothing.
            foe.SetInvincibleStatusMaskAlways(InvincibleStatusMask.Invincible);
            Hit(hero, foe);
            Assert.Equal(810f, (float)foe.curHP, 3);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J40_LethalHitKillsRewardsSpThenDeadStateEndsAndLuaRevives()
        {
            // The foe has no defence, so a hit's 200 (attack 100 x efficiency 2) is more than its
            // 150 HP.
            Player hero = Init(MakePlayer("hero", EFFECTS), "{ playerID = 1, level = 10, maxHP = 500, maxSP = 100, attack = 100 }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 10, maxHP = 150 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            StandInDriver.RunFrames(2);
            // Sets the self player's SP, here the hero's (id 1). 40 plus the kill's 30 makes 70.
            mgr.DoString("CharacterHelper.SetPlayerSP(40)");
            Player deadPlayer = null;
            int relived = 0;
            Callback<Player> onDead = p => deadPlayer = p;
            Callback<int> onRelive = id => relived = id;
            Messenger.AddListener<Player>("OnPlayerDead", onDead);
            Messenger.AddListener<int>("OnPlayerRelive", onRelive);
            try
            {
                Hit(hero, foe);
                Assert.True(foe.isDead);
                Assert.Equal(0f, (float)foe.curHP);
                Assert.Equal("Dead", foe.GetCurrentStateName());
                // The attack's SP recovery on a kill goes to the killer.
                Assert.Equal(70f, (float)hero.curSP, 3);
                // A dead target takes no more hits.
                Hit(hero, foe);
                Assert.Equal(70f, (float)hero.curSP, 3);

                // The dead state's end reports the death.
                Assert.True(StandInDriver.RunUntil(() => deadPlayer != null, 60));
                Assert.Same(foe, deadPlayer);

                // Revives by playerID: back to the full 150 HP and to Idle, and OnPlayerRelive
                // carries the id 2.
                mgr.DoString("CharacterHelper.RelivePlayer(2)");
                Assert.False(foe.isDead);
                Assert.Equal(150f, (float)foe.curHP);
                Assert.Equal("Idle", foe.GetCurrentStateName());
                Assert.Equal(2, relived);
                Assert.True(errors.Count == 0, string.Join("\n", errors));
            }
            finally
            {
                Messenger.RemoveListener<Player>("OnPlayerDead", onDead);
                Messenger.RemoveListener<int>("OnPlayerRelive", onRelive);
            }
        }

        [Fact]
        public void J36_HitAppliesLuaTunedEffectThatTicksExtendsAndExpires()
        {
            // The CombatPoison row lasts 1 s with changeHP -0.1 of max HP. The damage-buff hook
            // returns an empty table, so there are no damage buffs to add.
            mgr.DoString(@"
                StatusEffectDataManager.Init({ { name = 'CombatPoison', level = 1, time = 1, changeHP = -0.1 } })
                SkillDataManager.getDamBuff = function(playerInfo) return {} end");
            // AddDuration: a second application extends the running effect instead of starting
            // another one.
            StatusEffectEx poison = MakeEffect("CombatPoison", StatusEffect.Lifecycle.Duration, StatusEffect.DuplicateDealType.AddDuration, typeof(ChangeHPLogic));
            var tick = (ChangeHPLogic)poison.subLogics[0];
            // One change only, 0.5 s after the effect starts, ignoring the foe's defence.
            tick.option = ChangeHPLogic.Option.ChangeOnce;
            tick.delay = 0.5f;
            tick.ignoreDefence = true;
            Player hero = Init(MakePlayer("hero", EFFECTS), "{ playerID = 1, level = 10, maxHP = 500, attack = 100 }");
            // The foe holds the template itself, which the repository takes before any common one.
            Player foe = Init(MakePlayer("foe", null, new StatusEffect[] { poison }), "{ playerID = 2, level = 10, maxHP = 1000 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            StandInDriver.RunFrames(2);

            // A negative efficiency is the one-shot path: no damage, only the attack's status effect.
            Hit(hero, foe, -1f, 8);
            // The time the effect went on, the base for both timing checks.
            float addedAt = Time.time;
            Assert.True(foe.ContainsStatusEffect("CombatPoison"));
            Assert.Equal(1000f, (float)foe.curHP);

            // 10% of max HP once, after the logic's 0.5 s delay.
            Assert.True(StandInDriver.RunUntil(() => foe.curHP < 1000f, 60));
            // The change lands within two frames of the 0.5 s delay.
            Assert.InRange(Time.time - addedAt, 0.5f, 0.5f + 2 * StandInDriver.DeltaTime);
            Assert.Equal(900f, (float)foe.curHP, 3);

            // A second application adds the Lua row's 1 s to what is left; the running logic goes on.
            Hit(hero, foe, -1f, 8);
            Assert.True(StandInDriver.RunUntil(() => !foe.ContainsStatusEffect("CombatPoison"), 200));
            Assert.InRange(Time.time - addedAt, 2f - 2 * StandInDriver.DeltaTime, 2f + 2 * StandInDriver.DeltaTime);
            Assert.Equal(900f, (float)foe.curHP, 3);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // The common provider as Resources holds it: a poison losing 5% of max HP every 0.5 s for 1.6 s.
        const string CommonEffectsPrefab = @"{ ""name"": ""CommonStatusEffects"", ""components"": [
            { ""type"": ""StatusEffectManager"", ""fields"": { ""statusEffects"": [ { ""ref"": ""Poison"", ""component"": ""StatusEffectEx"" } ] } } ],
          ""children"": [ { ""name"": ""Poison"", ""components"": [
            { ""type"": ""StatusEffectEx"", ""fields"": { ""name"": ""CommonPoison"", ""lifecycle"": ""Duration"", ""duration"": 1.6,
                ""subLogics"": [ { ""ref"": ""Poison"", ""component"": ""ChangeHPLogic"" } ] } },
            { ""type"": ""ChangeHPLogic"", ""fields"": { ""value"": -0.05, ""interval"": 0.5, ""delay"": 0.25, ""ignoreDefence"": true } } ] } ] }";

        [Fact]
        public void J36_CommonEffectOnTwoCharactersKeepsEachOnesTicksAndEnd()
        {
            // dataPath points to a temp folder whose Resources hold the common provider prefab.
            // Dispose restores the path and deletes the folder through assets.
            oldDataPath = Application.dataPath;
            assets = Path.Combine(Path.GetTempPath(), "CombatTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(assets, "Resources", "StatusEffects"));
            File.WriteAllText(Path.Combine(assets, "Resources", "StatusEffects", "CommonStatusEffects.prefab.json"), CommonEffectsPrefab);
            Application.dataPath = assets;
            // The providers are loaded once a process: load them again from this folder, and after.
            FieldInfo effects = typeof(StatusEffects).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            effects.SetValue(null, null);
            mgr.DoString("SkillDataManager.getDamBuff = function(playerInfo) return {} end");
            try
            {
                // a is the self player (id 1), whom damage text looks for.
                Player a = Init(MakePlayer("a"), "{ playerID = 1, level = 10, maxHP = 1000 }");
                Player b = Init(MakePlayer("b"), "{ playerID = 2, level = 10, maxHP = 1000 }");
                StandInDriver.RunFrames(2);

                float start = Time.time;
                // Neither character has a template by this name, so it comes from the common
                // provider.
                a.AddStatusEffect("CommonPoison", null);
                // 0.5 s later.
                StandInDriver.RunFrames(15);
                b.AddStatusEffect("CommonPoison", null);
                float aEnd = 0f, bEnd = 0f;
                // For 3 s, each frame records the first time each character no longer has the
                // effect; 0 means not yet.
                while (Time.time - start < 3f)
                {
                    StandInDriver.Frame();
                    if (aEnd == 0f && !a.ContainsStatusEffect("CommonPoison"))
                        aEnd = Time.time - start;
                    if (bEnd == 0f && !b.ContainsStatusEffect("CommonPoison"))
                        bEnd = Time.time - start;
                }

                // Ticks at 0.25, 0.75 and 1.25 s of each one's own 1.6 s.
                Assert.Equal(850f, (float)a.curHP, 3);
                Assert.Equal(850f, (float)b.curHP, 3);
                // a's effect started at 0 and b's 0.5 s later, so they end at 1.6 and 2.1 s.
                Assert.InRange(aEnd, 1.6f, 1.6f + 2 * StandInDriver.DeltaTime);
                Assert.InRange(bEnd, 2.1f, 2.1f + 2 * StandInDriver.DeltaTime);

                // With no time of its own, each add lengthens the effect's own 1.6 s by the bonus, not the last add's.
                Assert.Equal(2.4f, a.AddStatusEffect("CommonPoison", 0f, null, BuffType.None, 0.5f).duration, 3);
                Assert.Equal(2.4f, a.AddStatusEffect("CommonPoison", 0f, null, BuffType.None, 0.5f).duration, 3);
                Assert.True(errors.Count == 0, string.Join("\n", errors));
            }
            finally
            {
                effects.SetValue(null, null);
            }
        }

        [Fact]
        public void J37_EnhancementLogicStacksAttackWhileEffectLastsThenUndoes()
        {
            // CombatRage adds 0.5 attack enhancement for 1 s. CombatTrade lasts 5 s, and its row
            // carries the exchange values 0.1 and 0.05.
            mgr.DoString(@"StatusEffectDataManager.Init({ { name = 'CombatRage', level = 1, time = 1, attackEnhancement = 0.5 },
                { name = 'CombatTrade', level = 1, time = 5, attributeOriginalValue = 0.1, attributeTargetValue = 0.05, limitValue = 0 } })");
            StatusEffectEx rage = MakeEffect("CombatRage", StatusEffect.Lifecycle.Duration, StatusEffect.DuplicateDealType.Accumulate, typeof(EnhancementLogic));
            rage.maxAccumulateTimes = 1;
            // Trades HP for attack: each tenth of max HP held buys 5% attack, and is paid.
            StatusEffectEx trade = MakeEffect("CombatTrade", StatusEffect.Lifecycle.Duration, StatusEffect.DuplicateDealType.Discard, typeof(AttributeExchangeLogic));
            var exchange = (AttributeExchangeLogic)trade.subLogics[0];
            exchange.originalAttr = AttributeExchangeLogic.OriginalAttribute.HP;
            exchange.originalType = AttributeExchangeLogic.ValueType.Ratio;
            exchange.cutDown = true;
            exchange.targetAttr = AttributeExchangeLogic.TargetAttribute.attackEnhancement;
            exchange.targetType = AttributeExchangeLogic.ValueType.Ratio;
            Player hero = Init(MakePlayer("hero", EFFECTS, new StatusEffect[] { rage, trade }), "{ playerID = 1, level = 10, maxHP = 500, attack = 100 }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 10, maxHP = 1000 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            StandInDriver.RunFrames(2);

            hero.AddBuff("CombatRage", 1, BuffType.None);
            StandInDriver.Frame();
            // One stack: attack 100 x 1.5 = 150 at efficiency 1 on a foe without defence, so 1000
            // becomes 850.
            Hit(hero, foe, 1f);
            Assert.Equal(850f, (float)foe.curHP, 3);

            // One more stack doubles the bonus; stacks stop at maxAccumulateTimes.
            hero.AddBuff("CombatRage", 1, BuffType.None);
            hero.AddBuff("CombatRage", 1, BuffType.None);
            StandInDriver.Frame();
            Hit(hero, foe, 1f);
            // Two stacks: 100 x (1 + 2 x 0.5) = 200, so 850 becomes 650. A third stack would have
            // made the hit 250.
            Assert.Equal(650f, (float)foe.curHP, 3);

            // Rage lasts the row's 1 s. Once it is gone, a plain 100 takes the foe to 550.
            Assert.True(StandInDriver.RunUntil(() => !hero.ContainsStatusEffect("CombatRage"), 100));
            Hit(hero, foe, 1f);
            Assert.Equal(550f, (float)foe.curHP, 3);

            // At 120 of 500 HP two units of 50 fit: they cost 100 HP and add 10% attack.
            hero.ChangeHP(-380f);
            hero.AddBuff("CombatTrade", 1, BuffType.None);
            StandInDriver.Frame();
            // Paying 100 of the 120 HP leaves 20.
            Assert.Equal(20f, (float)hero.curHP, 3);
            Hit(hero, foe, 1f);
            // Attack 110 takes the foe from 550 to 440.
            Assert.Equal(440f, (float)foe.curHP, 3);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J30_LuaSendsPlayerToNpcAlongPathAndTeleportsOntoGround()
        {
            // The level becomes the scene's current object, with the AI target group and the NPC
            // Smith, at x 10, under it.
            var level = new GameObject("Level");
            new GameObject("RichAITargetGroup").transform.parent = level.transform;
            var npc = new GameObject("Smith");
            npc.transform.parent = level.transform;
            npc.transform.position = new Vector3(10, 0, 0);
            SceneManager.curObject = level;

            Player hero = Init(MakePlayer("hero", null, null, (go, states) =>
            {
                // The AI mover (A* RichAI) in place of the plain move agent, and the state walking to a target.
                go.AddComponent<MoveAgentAI>();
                // MoveTo walks at 5 units per second on the looping run clip.
                State<PlayerMoveToState>(states, "MoveTo", go.GetComponent<Animation>(), "run", 0.8f, true).movementSpeed = 5f;
            }), "{ playerID = 1, level = 1, maxHP = 100, moveSpeed = 5 }");
            StandInDriver.RunFrames(2);

            // The callback sets the Lua global arrived once the player has reached the NPC.
            mgr.DoString("arrived = false; CharacterHelper.MoveToNPC('hero', 'Smith', function() arrived = true end)");
            Assert.Equal("MoveTo", hero.GetCurrentStateName());
            float startedAt = Time.time;
            Assert.True(StandInDriver.RunUntil(() => (bool)mgr.DoString("return arrived")[0], 120));
            // Walked at the state's 5 units/s and stopped at the threshold plus the body radius.
            float dist = Vector3.Distance(hero.transform.position, npc.transform.position);
            Assert.InRange(dist, 1.5f, 2.1f);
            // The 10 units less the stopping distance, at 5 units/s, take between (10 - 2.1) / 5 =
            // 1.58 s and (10 - 1.5) / 5 = 1.7 s, plus three frames.
            Assert.InRange(Time.time - startedAt, (10f - 2.1f) / 5f, (10f - 1.5f) / 5f + 3 * StandInDriver.DeltaTime);

            // A safe position is put on the ground found below it; one over no ground is refused.
            mgr.DoString("CharacterHelper.SetPlayerPositionSafe('hero', { x = 3, y = 4, z = -2 })");
            // x and z are kept, and y becomes 0.1, the height characters stand at over the
            // ground's top at 0.
            Assert.Equal(new Vector3(3, 0.1f, -2), hero.transform.position);
            mgr.DoString("CharacterHelper.SetPlayerPositionSafe('hero', { x = 3000, y = 4, z = 0 })");
            // x 3000 lies beyond the ground's 500-unit half width, so the position stays as it
            // was.
            Assert.Equal(new Vector3(3, 0.1f, -2), hero.transform.position);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J32_SkillStateOpensHitWindowsWithLuaSkillEfficiencies()
        {
            // The skill tables and the skill-level hook as the game's Lua hands them over.
            mgr.DoString(@"
                SkillDataManager.InitBasicData({ { skillID = 9101, stateName = 'CombatSlash', attackType = 1 } })
                SkillDataManager.InitInitiativeData({ { skillID = 9101, level = 3, efficiencies = '1.5;3', effectIDs = '7;7' } })
                LuaFunctionHelper.GetSkillLevel = function(skillID, weaponSlot, playerInfo) return 3 end");
            AttackStateEx slash = null;
            Player hero = Init(MakePlayer("hero", EFFECTS, null, (go, states) =>
            {
                // 0.5 s at 30 frames per second is 15 frames.
                slash = State<AttackStateEx>(states, "CombatSlash", go.GetComponent<Animation>(), "slash", 0.5f, false);
                // Two hit windows, frames 3-6 and 9-12 of the 15-frame clip.
                slash.attackInfos = new AttackInfo[] { new AttackInfo(), new AttackInfo() };
                slash.attackInfos[0].startFrame = 3;
                slash.attackInfos[0].endFrame = 6;
                slash.attackInfos[1].startFrame = 9;
                slash.attackInfos[1].endFrame = 12;
                foreach (AttackInfo info in slash.attackInfos)
                    info.boxSize = new Vector3(2, 2, 3);
            }), "{ playerID = 1, level = 10, maxHP = 500, attack = 100 }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 10, maxHP = 1000 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            StandInDriver.RunFrames(2);

            mgr.DoString("CharacterHelper.ChangeStateByName('hero', 'CombatSlash')");
            Assert.Same(slash, hero.GetCurrentState());
            int windows = 0;
            bool wasOpen = false;
            // At most 30 frames while the slash lasts. A window is counted when the box goes from
            // closed to open, and while it is open the foe is reported inside it on every frame.
            for (int i = 0; i < 30 && hero.GetCurrentState() == slash; ++i)
            {
                // While a box is open the engine's physics reports the foe inside it.
                CharacterAttackBox box = hero.GetComponentInChildren<CharacterAttackBox>();
                // No box exists before the first window opens.
                bool open = box != null && box.gameObject.activeSelf;
                if (open)
                    box.SendMessage("OnTriggerEnter", foe.GetComponent<Collider>());
                if (open && !wasOpen)
                    ++windows;
                wasOpen = open;
                StandInDriver.Frame();
            }
            Assert.Equal(2, windows);
            // 100 x 1.5 in the first window, 100 x 3 in the second (level-3 rows of skill 9101).
            Assert.Equal(550f, (float)foe.curHP, 3);
            // The skill row's attackType reaches the state's windows as SkillAttack.
            Assert.Equal(AttackType.SkillAttack, slash.attackInfos[1].attackType);

            // Under a comma-decimal culture a row's decimals, in strings and as Lua numbers, read the same.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                mgr.DoString(@"SkillDataManager.InitInitiativeData({ { skillID = 9102, level = 1, efficiencies = '1.5;2', tpDamages = 0.5,
                    statusEffectBonusEffects = 'Burn-1.5-7', spDiscount = 'Rage~-0.5' } })");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            SkillInitiativeData row = SkillDataManager.GetSkillInitiativeData(9102, 1);
            // '1.5;2' splits on ';' into one efficiency per window.
            Assert.Equal(new[] { 1.5f, 2f }, row.efficiencies.ConvertAll(e => (float)e));
            Assert.Equal(0.5f, (float)row.tpDamages[0]);
            // 'Burn-1.5-7' gives bonus efficiency 1.5 and bonus effect 7. 'Rage~-0.5' gives an SP
            // cost of -0.5, so '~' leaves the minus sign to the value.
            Assert.Equal(1.5f, (float)row.statusEffectBonusEffects[0].bonusEfficiency);
            Assert.Equal(7, (int)row.statusEffectBonusEffects[0].bonusEffectID);
            Assert.Equal(-0.5f, row.spDiscount[0].spCost);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J29_StateDestroyedWhileItsCameraRunsGivesCameraAndAiBack()
        {
            // The main camera that the showcase state switches off.
            var cam = new GameObject("GameCamera").AddComponent<Camera>();
            Singleton<GameMainCamera>.Instance.SetCamera(cam);
            AttackStateEx showcase = null;
            Player hero = Init(MakePlayer("hero", EFFECTS, null, (go, states) =>
            {
                // A state with its own cinematic camera, over a 2 s clip.
                showcase = State<AttackStateEx>(states, "Showcase", go.GetComponent<Animation>(), "showcase", 2f, false);
                showcase.customizedCamera = new GameObject("ShowcaseCamera");
            }), "{ playerID = 1, level = 10, maxHP = 500 }");
            StandInDriver.RunFrames(2);

            // While its camera runs, the main camera is off and every character's AI is locked.
            mgr.DoString("CharacterHelper.ChangeStateByName('hero', 'Showcase')");
            Assert.Same(showcase, hero.GetCurrentState());
            Assert.False(cam.enabled);
            Assert.True(CharacterManager.IsLockingCharacters());

            // The character goes mid-state: the main camera comes back and, once it has eased back
            // (the game manager's late update, its object inactive here), the AI is unlocked.
            UnityEngine.Object.Destroy(hero.gameObject);
            StandInDriver.Frame();
            Assert.True(cam.enabled);
            for (int i = 0; i < 40; ++i)
            {
                StandInDriver.Frame();
                Singleton<GameMainCamera>.Instance.LateUpdate();
            }
            Assert.False(CharacterManager.IsLockingCharacters());
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // ResourceManager over a downloaded-files folder in a temp dir, where the test writes bundles.
        void StartResourceManager()
        {
            // A fresh folder per call. With persistent set, Dispose restores the old path and
            // deletes this folder.
            oldPersistent = Application.persistentDataPath;
            persistent = Path.Combine(Path.GetTempPath(), "CombatTests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = persistent;
            new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>().streamingVersionNewer = false;
            // Its path tables are static and filled once a process; a second instance works on the first
            // one's, after its Awake has logged the duplicate keys (not counted against the test).
            new GameObject("ResourceManager").AddComponent<ResourceManager>();
            errors.Clear();
        }

        // A character bundle (android/character/<bundle>.assetbundle) of prefabs given as name, JSON pairs.
        void WriteCharacterBundle(string bundle, params string[] prefabs)
        {
            // Arguments come in name, JSON pairs; an odd count throws on the missing JSON. Sources
            // are written under src/character/<bundle> and packed into
            // android/character/<bundle>.assetbundle, both in the persistent folder.
            string dir = Path.Combine(persistent, "src", "character", bundle);
            Directory.CreateDirectory(dir);
            for (int i = 0; i < prefabs.Length; i += 2)
                File.WriteAllText(Path.Combine(dir, prefabs[i] + ".prefab.json"), prefabs[i + 1]);
            Example.BundlePacker.PackFolder(dir, Path.Combine(persistent, "android", "character", bundle + ".assetbundle"));
        }

        // The character bundle (android/character/hero.assetbundle): the player prefab with the
        // components its code looks up, and its shadow prefab.
        const string HeroPrefab = @"{ ""name"": ""Hero"", ""components"": [
            { ""type"": ""CharacterController"", ""fields"": { ""center"": [0, 1, 0] } },
            { ""type"": ""CharacterMoveAgent"" },
            { ""type"": ""Animation"" },
            { ""type"": ""AIBehaviors"", ""fields"": { ""statesGameObject"": { ""ref"": ""States"" }, ""initialState"": { ""ref"": ""States"", ""component"": ""PlaceholderState"" } } },
            { ""type"": ""StatusController"" },
            { ""type"": ""Damage"", ""fields"": { ""parry"": {} } },
            { ""type"": ""StatusEffectManager"", ""fields"": { ""statusEffects"": [ { ""ref"": ""Effects"", ""component"": ""StatusEffectEx"" } ] } },
            { ""type"": ""Player"", ""fields"": { ""shadowPrefab"": { ""asset"": ""Shadow"" }, ""shadowScale"": 2 } } ],
          ""children"": [
            { ""name"": ""States"", ""components"": [ { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""Idle"" } } ] },
            { ""name"": ""Effects"", ""components"": [ { ""type"": ""StatusEffectEx"", ""fields"": { ""name"": ""Guard"", ""lifecycle"": ""Forever"",
                ""statusFX"": {}, ""statusAudio"": {}, ""accumulatedTagFX"": {}, ""classifiedFXs"": [] } } ] } ] }";

        [Fact]
        public void J26_LuaCreatesRegistersAndDestroysCharactersAndUiAvatars()
        {
            StartResourceManager();
            WriteCharacterBundle("hero", "Hero", HeroPrefab, "Shadow", "{ \"name\": \"Shadow\" }");
            var level = new GameObject("Level");
            SceneManager.curObject = level;
            var uiRoot = new GameObject("AvatarRoot");
            // The avatar is expected to take this layer.
            uiRoot.layer = 5;

            var added = new List<string>();
            Callback<string> onAdded = n => added.Add(n);
            Messenger.AddListener<string>("OnCharacterAdded", onAdded);
            try
            {
                ((LuaFunction)mgr.DoString("return function(root) uiRoot = root end")[0]).Call(uiRoot.transform);
                mgr.DoString(@"
                    made = {}
                    local function register(go) SceneManager.AddToScene(go, true); table.insert(made, go) end
                    CharacterHelper.CreateCharacter('hero', register)
                    CharacterHelper.CreateCharacter('hero', register)
                    CharacterHelper.CreateUIAvatar(uiRoot, 'hero', false, function(go) avatar = go end)");
                // Loads finish over several frames. Up to 100 are run until both characters are
                // registered and the avatar is made.
                Assert.True(StandInDriver.RunUntil(() => (bool)mgr.DoString("return #made == 2 and avatar ~= nil")[0], 100));
            }
            finally
            {
                Messenger.RemoveListener<string>("OnCharacterAdded", onAdded);
            }

            // Two instances under the level, registered under unique names as players.
            Assert.Equal(2, added.Count);
            // Two loads of the same prefab are registered under different names.
            Assert.NotEqual(added[0], added[1]);
            Assert.Equal(2, CharacterManager.players.Count);
            Player first = CharacterManager.players[0];
            Assert.Same(level.transform, first.transform.parent);
            Assert.Same(first.gameObject, CharacterManager.GetCharacter(added[0]));
            // Its shadow is made from the bundle's prefab, scaled by the controller radius 0.5.
            Assert.Equal("Shadow(Clone)", first.shadow.name);
            Assert.Same(first.transform, first.shadow.transform.parent);
            Assert.Equal(2f * 5f * (0.5f - 0.125f / 1.125f), first.shadow.transform.localScale.x, 4);
            // Its status-effect repository holds the character's own templates.
            Assert.NotNull(first.AddStatusEffect("Guard", first.gameObject));
            Assert.True(first.ContainsStatusEffect("Guard"));

            // The UI avatar sits on the root's layer and does not move by itself.
            GameObject avatar = (GameObject)mgr.DoString("return avatar")[0];
            Assert.Same(uiRoot.transform, avatar.transform.parent);
            Assert.Equal(5, avatar.layer);
            Assert.False(avatar.GetComponent<CharacterMoveAgent>().enabled);
            // The avatar is not added as a player, so there are still two.
            Assert.Equal(2, CharacterManager.players.Count);

            // Destroyed by its registered name. The frame lets Unity carry out the destruction,
            // after which first compares equal to null.
            mgr.DoString("CharacterHelper.DestroyCharacter('" + added[0] + "')");
            StandInDriver.Frame();
            Assert.Null(CharacterManager.GetCharacter(added[0]));
            Assert.Single(CharacterManager.players);
            Assert.True(first == null);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J31_JoystickDragMovesSelfPlayerAlongCameraForward()
        {
            // The game camera looks along +x, so pushing the stick up walks the player along +x.
            var gameCam = new GameObject("GameCamera").AddComponent<Camera>();
            // Pitch 30 and yaw 90 put the camera's forward along +x.
            gameCam.transform.rotation = Quaternion.Euler(30, 90, 0);
            Singleton<GameMainCamera>.Instance.SetCamera(gameCam);

            // The battle UI: a UI camera and, under the controller, the joystick with its base and thumb.
            var uiCam = new GameObject("UICamera");
            // An orthographic UI camera 10 units back, used to turn the stick's world positions
            // into screen points.
            uiCam.transform.position = new Vector3(0, 0, -10);
            uiCam.AddComponent<Camera>().orthographic = true;
            uiCam.AddComponent<UICamera>();
            var controls = new GameObject("Controls");
            // Inactive until the joystick's transforms are set, so its components start with them.
            controls.SetActive(false);
            var area = new GameObject("JoystickArea");
            area.transform.parent = controls.transform;
            var joy = new GameObject("Joystick");
            joy.transform.parent = area.transform;
            var thumb = new GameObject("Thumb");
            thumb.transform.parent = joy.transform;
            var stick = area.AddComponent<UIJoystick>();
            stick.joystick = joy.transform;
            stick.thumb = thumb.transform;
            controls.AddComponent<PlayerController>();
            controls.SetActive(true);
            // A second widget, selected later to release the stick.
            var otherButton = new GameObject("Shop");

            Player hero = Init(MakePlayer("hero", null, null, (go, states) =>
            {
                // Idle --Move key down--> Run --Move key up--> Idle, the run state letting the player move.
                var run = State<RunState>(states, "Run", go.GetComponent<Animation>(), "run", 0.8f, true);
                var down = states.AddComponent<BattleKeyStateTrigger>();
                down.battleKeyType = BattleKeyType.Move;
                down.transitionState = run;
                var up = states.AddComponent<BattleKeyStateTrigger>();
                up.battleKeyType = BattleKeyType.Move;
                up.battleKeyState = BattleKeyState.KeyUp;
                var idle = states.GetComponent<PlaceholderState>();
                up.transitionState = idle;
                // Idle goes to Run when the Move key goes down, and Run goes back to Idle when it
                // goes up.
                idle.triggers = new BaseTrigger[] { down };
                run.triggers = new BaseTrigger[] { up };
            }), "{ playerID = 1, level = 1, maxHP = 100, moveSpeed = 5 }");
            StandInDriver.RunFrames(2);

            // A finger touches the stick's centre, then drags a full radius up.
            Camera ui = uiCam.GetComponent<Camera>();
            UICamera.currentTouch = new UICamera.MouseOrTouch { pos = ui.WorldToScreenPoint(area.transform.position) };
            UICamera.Notify(area, "OnPress", true);
            UICamera.currentTouch.pos = ui.WorldToScreenPoint(area.transform.position + new Vector3(0, 0.1f, 0));
            UICamera.Notify(area, "OnDrag", Vector2.zero);
            // One frame for the key to reach the run state, then 1 s of running at moveSpeed 5:
            // about 5 units along +x.
            StandInDriver.RunFrames(1 + (int)Mathf.Round(1f / StandInDriver.DeltaTime));
            Assert.True(InputManager.Instance.IsBattleKeyDown(BattleKeyType.Move));
            Assert.Equal("Run", hero.GetCurrentStateName());
            Assert.Equal(5f, hero.transform.position.x, 1);
            Assert.Equal(0f, hero.transform.position.z, 3);
            Assert.Equal(90f, hero.transform.eulerAngles.y, 1);

            // Confused, the same push walks the other way.
            hero.AddStatus(CharacterStatusMask.Confusing);
            float x0 = hero.transform.position.x;
            // One frame still walks +5 x dt in the old direction, then 0.4 s walks back at 5
            // units/s, which is 2 units.
            StandInDriver.RunFrames(1 + (int)Mathf.Round(0.4f / StandInDriver.DeltaTime));
            // The stick's new direction takes effect from the next frame on.
            Assert.Equal(x0 - 2f + 5f * StandInDriver.DeltaTime, hero.transform.position.x, 3);
            hero.RemoveStatus(CharacterStatusMask.Confusing);

            // Selecting another widget releases the stick and the player stops.
            UICamera.Notify(otherButton, "OnSelect", true);
            // The Move key is released as soon as the other widget is selected.
            Assert.False(InputManager.Instance.IsBattleKeyDown(BattleKeyType.Move));
            float x = hero.transform.position.x;
            StandInDriver.RunFrames(10);
            // No movement over ten frames, and the machine is back in Idle.
            Assert.Equal(x, hero.transform.position.x);
            Assert.Equal("Idle", hero.GetCurrentStateName());
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // The projectile prefab as Resources holds it: its own machine with one flying state that
        // keeps a hit box open, and its attack controller with the box prefab and the effect table.
        const string FireballPrefab = @"{ ""name"": ""Fireball"", ""components"": [
            { ""type"": ""AIBehaviors"", ""fields"": { ""statesGameObject"": { ""ref"": """" }, ""initialState"": { ""ref"": """", ""component"": ""ProjectileState"" } } },
            { ""type"": ""ProjectileState"", ""fields"": { ""name"": ""Fly"", ""moveMode"": ""MoveForward"", ""speed"": 10, ""duration"": 1,
                ""attackInfos"": [ { ""startTime"": 0, ""endTime"": 1, ""boxSize"": [1, 1, 1], ""effectID"": 7, ""attackEfficiency"": 1.5, ""buffAgainstBonusEffects"": [] } ],
                ""batchProjectiles"": [], ""projectileFXs"": [], ""audioInfos"": [], ""globalMarkActions"": [], ""startGlobalAction"": {}, ""stopGlobalAction"": {} } },
            { ""type"": ""ProjectileController"", ""fields"": { ""attackBoxPrefab"": { ""asset"": ""Projectiles/AttackBox"" }, ""attackEffectsJsonData"": { ""asset"": ""Projectiles/Effects"" } } } ] }";

        // The engine's trigger test: the two volumes' world boxes overlap.
        static bool Overlap(Bounds a, Bounds b)
        {
            // The comparison is inclusive on every axis, so boxes that only touch count as
            // overlapping.
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y
                && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }

        [Fact]
        public void J34_CastStateLaunchesProjectileThatFliesAndHitsOnce()
        {
            // Resources are read from a temp dataPath holding the projectile, its attack box, and
            // Effects.json with the EFFECTS table. Dispose deletes the folder.
            oldDataPath = Application.dataPath;
            assets = Path.Combine(Path.GetTempPath(), "CombatTests-" + Guid.NewGuid().ToString("N"));
            string dir = Path.Combine(assets, "Resources", "Projectiles");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Fireball.prefab.json"), FireballPrefab);
            File.WriteAllText(Path.Combine(dir, "AttackBox.prefab.json"),
                "{ \"name\": \"AttackBox\", \"components\": [ { \"type\": \"BoxCollider\", \"fields\": { \"isTrigger\": true } }, { \"type\": \"CharacterAttackBox\" } ] }");
            File.WriteAllText(Path.Combine(dir, "Effects.json"), EFFECTS);
            Application.dataPath = assets;
            // Loaded after dataPath is set, so it comes from the temp folder.
            var fireball = Resources.Load<GameObject>("Projectiles/Fireball");

            Player hero = Init(MakePlayer("hero", EFFECTS, null, (go, states) =>
            {
                var cast = State<AttackStateEx>(states, "Cast", go.GetComponent<Animation>(), "cast", 0.3f, false);
                var info = new ProjectileInfo();
                info.placePointInfo = new PlacePointInfo();
                info.placePointInfo.pointObjectNames = new string[0];
                info.projectile = fireball;
                // Launched at frame 2 of the 0.3 s cast clip.
                info.startFrame = 2;
                cast.projectiles = new ProjectileInfo[] { info };
            }), "{ playerID = 1, level = 10, maxHP = 500, attack = 100 }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 10, maxHP = 1000 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            foe.transform.position = new Vector3(0, 0.1f, 6);
            StandInDriver.RunFrames(2);

            mgr.DoString("CharacterHelper.ChangeStateByName('hero', 'Cast')");
            ProjectileController shot = null;
            float launchedAt = 0f;
            Collider foeBody = foe.GetComponent<Collider>();
            // Up to 60 frames, until the foe loses HP. The projectile is looked for each frame,
            // and its launch time is noted when it is first seen.
            for (int i = 0; i < 60 && foe.curHP == 1000f; ++i)
            {
                StandInDriver.Frame();
                if (shot == null && (shot = UnityEngine.Object.FindObjectOfType<ProjectileController>()) != null)
                    launchedAt = Time.time;
                // The engine's physics reports the foe once the projectile's open hit box overlaps it.
                CharacterAttackBox box = shot != null ? shot.GetComponentInChildren<CharacterAttackBox>() : null;
                // Only an active box that overlaps the foe's bounds gets the contact, as physics
                // would report it.
                if (box != null && box.gameObject.activeInHierarchy && Overlap(box.collider.bounds, foeBody.bounds))
                    box.SendMessage("OnTriggerEnter", foeBody);
            }
            Assert.NotNull(shot);
            Assert.Same(hero, shot.owner);
            // Flying forward at 10 units/s, it reached the foe 6 units ahead about half a second after launch.
            Assert.InRange(Time.time - launchedAt, 0.4f, 0.6f);
            // 100 x 1.5 = 150, taken once.
            Assert.Equal(850f, (float)foe.curHP, 3);
            // One hit per open window, however long the overlap lasts.
            for (int i = 0; i < 10; ++i)
            {
                StandInDriver.Frame();
                CharacterAttackBox box = shot.GetComponentInChildren<CharacterAttackBox>();
                if (box != null && box.gameObject.activeInHierarchy)
                    box.SendMessage("OnTriggerEnter", foeBody);
            }
            Assert.Equal(850f, (float)foe.curHP, 3);
            // It flew on past the foe.
            Assert.True(shot.transform.position.z > 6f);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        /// <summary>
        /// The wolf needs a Dead state, since the test expects it there once its owner dies.
        /// </summary>
        const string WolfPrefab = @"{ ""name"": ""Wolf"", ""components"": [
            { ""type"": ""CharacterController"", ""fields"": { ""center"": [0, 1, 0] } },
            { ""type"": ""CharacterMoveAgent"" },
            { ""type"": ""AIBehaviors"", ""fields"": { ""statesGameObject"": { ""ref"": ""States"" }, ""initialState"": { ""ref"": ""States"", ""component"": ""PlaceholderState"" } } },
            { ""type"": ""StatusController"" },
            { ""type"": ""Damage"", ""fields"": { ""parry"": {} } },
            { ""type"": ""Puppet"" } ],
          ""children"": [ { ""name"": ""States"", ""components"": [ { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""Idle"" } },
            { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""Dead"" } } ] } ] }";

        [Fact]
        public void J35_SummonStateSpawnsLuaTunedPuppetThatDiesWithItsOwner()
        {
            StartResourceManager();
            WriteCharacterBundle("wolf", "Wolf", WolfPrefab);
            // A spawn pool under the name PoolKey gives for puppets.
            var pool = new GameObject(PoolKey.MakePoolName("Puppet"));
            pool.AddComponent<PathologicalGames.SpawnPool>();
            // hpOfOwner 0.5 and attackOfOwner 0.2, taken from the owner's 500 HP and 100 attack,
            // give 250 and 20.
            mgr.DoString("PuppetDataManager.Init({ { puppetType = 'CombatWolf', prefab = 'wolf', name = 'Wolf', hpOfOwner = 0.5, attackOfOwner = 0.2, weight = 'Med' } })");

            Player hero = Init(MakePlayer("hero", null, null, (go, states) =>
            {
                var summon = State<AttackStateEx>(states, "Summon", go.GetComponent<Animation>(), "summon", 0.3f, false);
                var info = new PuppetInfo();
                info.placePointInfo = new PlacePointInfo();
                info.placePointInfo.pointObjectNames = new string[0];
                info.puppetType = "CombatWolf";
                info.startFrame = 2;
                // Min and max both 2 fix the distance.
                info.distanceMin = info.distanceMax = 2f;
                info.dieWithOwner = true;
                summon.puppets = new PuppetInfo[] { info };
            }), "{ playerID = 1, level = 7, maxHP = 500, attack = 100 }");
            // The team the wolf must take on.
            hero.characterTeam = 3;
            StandInDriver.RunFrames(2);

            mgr.DoString("CharacterHelper.ChangeStateByName('hero', 'Summon')");
            Puppet wolf = null;
            // Up to 100 frames for the bundle load and the spawn.
            Assert.True(StandInDriver.RunUntil(() => (wolf = UnityEngine.Object.FindObjectOfType<Puppet>()) != null, 100));
            // Registered as a character on its owner's side, its stats a share of the owner's.
            Assert.Same(hero, wolf.owner);
            Assert.Contains(wolf, CharacterManager.fightableCharacters);
            Assert.Equal(3, wolf.characterTeam);
            Assert.Equal(7, (int)wolf.level);
            Assert.Equal(250f, (float)wolf.maxHP);
            Assert.Equal(250f, (float)wolf.curHP);
            Assert.Equal(20f, (float)wolf.attack);
            Assert.Equal(1f, (float)wolf.flinchFactor);
            // Placed 2 units ahead of the owner, on the ground.
            Assert.Equal(new Vector3(0, 0.1f, 2), wolf.transform.position);

            hero.Kill();
            // The wolf dies in the same call as its owner, with no frame in between.
            Assert.True(wolf.isDead);
            Assert.Equal("Dead", wolf.GetCurrentStateName());
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J38_MonsterSeesPlayerChasesAndBitesWithLuaTunedAttack()
        {
            // The level3 columns give 400 HP and 20 attack at level 3, the level InitLocally is
            // given below.
            mgr.DoString(@"
                MonsterDataManager.InitMonsterData({ { monsterType = 'CombatWolf', tag = 'cwolf', prefab = 'wolf', name = 'Wolf' } })
                MonsterDataManager.InitMonsterDataHP({ { tag = 'cwolf', level3 = 400 } })
                MonsterDataManager.InitMonsterDataAttack({ { tag = 'cwolf', level3 = 20 } })");
            Player hero = Init(MakePlayer("hero"), "{ playerID = 1, level = 3, maxHP = 500, attack = 100 }");

            // The level, with the group the AI movers keep their targets in.
            var level = new GameObject("Level");
            new GameObject("RichAITargetGroup").transform.parent = level.transform;
            SceneManager.curObject = level;

            // The monster: Idle --player within 10--> Chase --within 2--> Bite --bite over--> Chase.
            var go = new GameObject("Wolf");
            go.SetActive(false);
            // 8 units from the hero, within the 10 that start the chase.
            go.transform.position = new Vector3(0, 0.1f, 8);
            go.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
            go.AddComponent<MoveAgentAI>();
            var animation = go.AddComponent<Animation>();
            var states = new GameObject("States");
            states.transform.parent = go.transform;
            var idle = states.AddComponent<PlaceholderState>();
            idle.name = "Idle";
            states.AddComponent<PlaceholderState>().name = "Dead";
            // Chases at 4 units/s, turning up to 720 degrees a second.
            var chase = State<FollowStateEx>(states, "Chase", animation, "run", 0.8f, true);
            chase.movementSpeed = 4f;
            chase.rotationSpeed = 720f;
            var bite = State<AttackStateAI>(states, "Bite", animation, "bite", 0.4f, false);
            // The bite faces the target once as it starts, and its box is open on frames 3 to 6 of
            // the 0.4 s clip.
            bite.facingMode = AttackStateAI.FacingMode.LookAtTargetOnceImmediately;
            bite.attackInfos = new AttackInfo[] { new AttackInfo() };
            bite.attackInfos[0].startFrame = 3;
            bite.attackInfos[0].endFrame = 6;
            bite.attackInfos[0].boxSize = new Vector3(2, 2, 3);
            bite.attackInfos[0].effectID = 7;
            idle.triggers = new BaseTrigger[] { Closer(states, 10f, chase) };
            chase.triggers = new BaseTrigger[] { Closer(states, 2f, bite) };
            var biteOver = states.AddComponent<StateEndTrigger>();
            biteOver.transitionState = chase;
            bite.triggers = new BaseTrigger[] { biteOver };
            var fsm = go.AddComponent<AIBehaviors>();
            fsm.statesGameObject = states;
            fsm.initialState = idle;
            go.AddComponent<LegacyAnimationCallback>();
            go.AddComponent<StatusController>();
            go.AddComponent<Damage>();
            var attackController = go.AddComponent<CharacterAttackController>();
            var box = new GameObject("AttackBox");
            box.SetActive(false);
            box.AddComponent<BoxCollider>().isTrigger = true;
            box.AddComponent<CharacterAttackBox>();
            attackController.attackBoxPrefab = box;
            attackController.attackEffectsJsonData = new TextAsset(EFFECTS);
            var wolf = go.AddComponent<Monster>();
            go.SetActive(true);
            wolf.InitLocally(MonsterDataManager.GetMonsterData("CombatWolf", 3), 3);
            SceneManager.AddToScene(go);
            Assert.Equal(400f, (float)wolf.maxHP);

            float startedAt = Time.time;
            Collider heroBody = hero.GetComponent<Collider>();
            // Up to 150 frames, until the hero is hit. The bite box is reported only once it
            // overlaps the hero.
            for (int i = 0; i < 150 && hero.curHP == 500f; ++i)
            {
                StandInDriver.Frame();
                // The engine's physics reports the player once the open bite box overlaps it.
                CharacterAttackBox open = wolf.GetComponentInChildren<CharacterAttackBox>();
                if (open != null && Overlap(open.collider.bounds, heroBody.bounds))
                    open.SendMessage("OnTriggerEnter", heroBody);
            }
            // Chased the 6 units at 4 units/s, then bit for its Lua attack of 20.
            Assert.InRange(Time.time - startedAt, 1.5f, 2.2f);
            Assert.Equal(480f, (float)hero.curHP, 3);
            Assert.Equal("Bite", wolf.GetCurrentStateName());
            // The chase hands over to the bite at 2 units, so the wolf ends up about that far
            // away.
            Assert.InRange(Vector3.Distance(wolf.transform.position, hero.transform.position), 1.5f, 2.05f);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        const string CatPrefab = @"{ ""name"": ""Cat"", ""components"": [
            { ""type"": ""CharacterController"", ""fields"": { ""center"": [0, 1, 0] } },
            { ""type"": ""CharacterMoveAgent"" },
            { ""type"": ""AIBehaviors"", ""fields"": { ""statesGameObject"": { ""ref"": ""States"" }, ""initialState"": { ""ref"": ""States"", ""component"": ""PlaceholderState"" } } },
            { ""type"": ""StatusController"" },
            { ""type"": ""Damage"", ""fields"": { ""parry"": {} } },
            { ""type"": ""Pet"", ""fields"": { ""bornPoint"": { ""distanceMin"": 1, ""distanceMax"": 2 } } } ],
          ""children"": [ { ""name"": ""States"", ""components"": [ { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""Idle"" } } ] } ] }";

        [Fact]
        public void J41_PlayerFromLuaGetsItsPetLoadedBesideItWithPetStats()
        {
            StartResourceManager();
            WriteCharacterBundle("cat", "Cat", CatPrefab);
            var level = new GameObject("Level");
            SceneManager.curObject = level;
            // Pet 31 loads the 'cat' bundle. The hook returns the row's pet table, so the pet's
            // stats come from Lua.
            mgr.DoString(@"
                PetDataManager.InitPetLocalData({ { petID = 31, prefab = 'cat', rarity = 'A', name = 'Cat' } })
                LuaFunctionHelper.GetCurrentPetInfo = function(playerInfo) return playerInfo.pet end");

            Player hero = MakePlayer("hero", null, null, (go, states) =>
            {
                go.transform.parent = level.transform;
                go.AddComponent<CharacterCustomization>();
            });
            Init(hero, "{ playerID = 1, level = 5, maxHP = 500, pet = { petID = 31, level = 4, maxHP = 300, attack = 40 } }");
            // Set after Init, yet the pet loaded later still takes team 2.
            hero.characterTeam = 2;
            Pet cat = null;
            // Up to 100 frames for the bundle load.
            Assert.True(StandInDriver.RunUntil(() => (cat = hero.GetPet()) != null, 100));

            // The pet stands 1 to 2 units from its owner, beside it in the level, on its side.
            Assert.Same(hero, cat.owner);
            Assert.Same(level.transform, cat.transform.parent);
            float dist = Vector3.Distance(cat.transform.position, hero.transform.position);
            Assert.InRange(dist, 0.99f, 2.01f);
            Assert.Equal(Faction.Player, cat.faction);
            Assert.Equal(2, cat.characterTeam);
            // Its stats are the Lua pet row's, at full HP, and it is registered under its owner's ID.
            Assert.Equal(300f, (float)cat.maxHP);
            Assert.Equal(300f, (float)cat.curHP);
            Assert.Equal(40f, (float)cat.attack);
            Assert.Contains(cat, CharacterManager.fightableCharacters);
            // The pet's name ends with its owner's playerID, 1.
            Assert.EndsWith("1", cat.name);

            // Without a current pet the old one is removed.
            mgr.DoString("LuaFunctionHelper.GetCurrentPetInfo = function(playerInfo) return nil end");
            hero.OnCurrentPetChanged();
            StandInDriver.Frame();
            Assert.True(cat == null);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        const string DragonPrefab = @"{ ""name"": ""Dragon"", ""components"": [
            { ""type"": ""CharacterController"", ""fields"": { ""center"": [0, 1, 0] } },
            { ""type"": ""CharacterMoveAgent"" },
            { ""type"": ""AIBehaviors"", ""fields"": { ""statesGameObject"": { ""ref"": ""States"" }, ""initialState"": { ""ref"": ""States"", ""component"": ""PlaceholderState"" } } },
            { ""type"": ""StatusController"" },
            { ""type"": ""GuardianPet"", ""fields"": { ""bornPoint"": {}, ""commandSetting"": { ""fxOnCommand"": {}, ""audioOnCommand"": {} }, ""buffSetting"": { ""fxOnBuffAvailable"": {} } } } ],
          ""children"": [ { ""name"": ""States"", ""components"": [ { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""Idle"" } },
            { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""Attack"" } } ] } ] }";

        [Fact]
        public void J42_GuardianPetJoinsFromLuaAndAttacksAfterOwnersSkillHits()
        {
            StartResourceManager();
            WriteCharacterBundle("dragon", "Dragon", DragonPrefab);
            var level = new GameObject("Level");
            SceneManager.curObject = level;
            // Guardian pet 51 loads 'dragon' and looks for targets within 10 every 0.5 s.
            mgr.DoString("GuardianPetDataManager.InitPetLocalData({ { petID = 51, prefab = 'dragon', attRadius = 10, attDetectInterval = 0.5 } })");

            Player hero = MakePlayer("hero", EFFECTS, null, (go, states) =>
            {
                go.transform.parent = level.transform;
                go.AddComponent<CharacterCustomization>();
            });
            // The gpet table gives the pet 800 HP, 60 attack and attOnOwnerAttTimes 2.
            Init(hero, "{ playerID = 1, level = 5, maxHP = 500, attack = 100, gpet = { petID = 51, maxHP = 800, attack = 60, attOnOwnerAttTimes = 2 } }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 5, maxHP = 1000 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;

            // Lua gives the player its guardian pet; the pet is loaded and set beside it.
            mgr.DoString(@"
                LuaFunctionHelper.GetCurrentGuardianPetInfo = function(playerInfo) return playerInfo.gpet end
                CharacterHelper.OnCurrentGuardianPetChanged('hero')");
            GuardianPet dragon = null;
            Assert.True(StandInDriver.RunUntil(() => (dragon = hero.GetGuardianPet()) != null, 100));
            Assert.Same(hero, dragon.owner);
            Assert.Equal(800f, (float)dragon.maxHP);
            Assert.Equal(800f, (float)dragon.curHP);
            Assert.Equal(60f, (float)dragon.attack);
            Assert.Equal(1, dragon.characterTeam);
            Assert.InRange(Vector3.Distance(dragon.transform.position, hero.transform.position), 1f, 2f * 1.5f);

            // Plain attacks don't count; skill hits count once per 0.5 s, and the second one sends it in.
            Hit(hero, foe, 1f, 7, AttackType.PhysicalAttack);
            StandInDriver.RunFrames(20);
            Hit(hero, foe, 1f, 7, AttackType.SkillAttack);
            StandInDriver.RunFrames(20);
            Assert.Equal("Idle", dragon.GetCurrentStateName());
            Hit(hero, foe, 1f, 7, AttackType.SkillAttack);
            StandInDriver.RunFrames(2);
            Assert.Equal("Attack", dragon.GetCurrentStateName());

            // On a network slave the pet's single-target attack comes synced with its target's network ID, and runs.
            var bite = State<AttackStateGPet>(dragon.GetStateByName("Idle").gameObject, "GuardBite", dragon.gameObject.AddComponent<Animation>(), "guard_bite", 0.5f, false);
            // Syncing on and off without a replication client (switching it off through the setter calls the client).
            FieldInfo syncOn = typeof(CharacterSyncManager).GetField("_isEnabled", BindingFlags.NonPublic | BindingFlags.Instance);
            syncOn.SetValue(CharacterSyncManager.Instance, true);
            try
            {
                // As a slave, the pet runs a synced state change that carries the foe's network ID
                // as its target.
                dragon.syncAgent.role = CharacterSyncAgent.Role.Slave;
                dragon.ForceChangeState(bite, new BaseState.InitParam { intParam = foe.networkID });
                StandInDriver.RunFrames(5);
                Assert.Same(bite, dragon.GetCurrentState());
            }
            finally
            {
                // The private field is reset directly as well, because the setter would call the
                // client.
                syncOn.SetValue(CharacterSyncManager.Instance, false);
            }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void J39_AiPlayerAttacksOnlyWhenAnOpponentIsInItsSkillRange()
        {
            // The attack skill, its AI row (range 3) and the hook naming the player's attack skill, from Lua.
            mgr.DoString(@"
                SkillDataManager.InitBasicData({ { skillID = 9201, stateName = 'AutoSlash' } })
                SkillDataManager.InitInitiativeData({ { skillID = 9201, level = 1, efficiencies = '1', effectIDs = '7' } })
                SkillDataManager.InitAIData({ { skillID = 9201, maxDistance = 3 } })
                SkillDataManager.getAttackSkillInfo = function(strategy, playerInfo) return { skillID = 9201, level = 1 } end
                LuaFunctionHelper.GetSkillLevel = function(skillID, weaponSlot, playerInfo) return 1 end");
            var cam = new GameObject("GameCamera").AddComponent<Camera>();
            Singleton<GameMainCamera>.Instance.SetCamera(cam);

            AttackStateEx slash = null;
            SkillTrigger skill = null;
            Player hero = Init(MakePlayer("hero", EFFECTS, null, (go, states) =>
            {
                slash = State<AttackStateEx>(states, "AutoSlash", go.GetComponent<Animation>(), "slash", 0.4f, false);
                slash.attackInfos = new AttackInfo[] { new AttackInfo() };
                slash.attackInfos[0].startFrame = 2;
                slash.attackInfos[0].endFrame = 5;
                slash.attackInfos[0].boxSize = new Vector3(2, 2, 3);
                // Idle holds the player's skill trigger and the AI's, with an attack-only strategy.
                skill = states.AddComponent<SkillTrigger>();
                var ai = states.AddComponent<SkillTriggerAI>();
                // Attack probability 1 and the others 0, so the AI only ever picks the attack
                // skill.
                ai.strategies = new SkillTriggerAI.Strategy[] { new SkillTriggerAI.Strategy { attackProbability = 1f, skillProbability = 0f, dodgeProbability = 0f } };
                var back = states.AddComponent<StateEndTrigger>();
                back.transitionState = states.GetComponent<PlaceholderState>();
                slash.triggers = new BaseTrigger[] { back };
                // Idle holds both triggers, and the slash goes back to Idle when it ends.
                states.GetComponent<PlaceholderState>().triggers = new BaseTrigger[] { skill, ai };
            }), "{ playerID = 1, level = 5, maxHP = 500, maxSP = 100, attack = 100, aiEnabled = true }");
            Player foe = Init(MakePlayer("foe"), "{ playerID = 2, level = 5, maxHP = 1000 }");
            hero.characterTeam = 1;
            foe.characterTeam = 2;
            foe.transform.position = new Vector3(0, 0.1f, 6);
            // aiEnabled from the Lua row turns the AI on.
            Assert.True(hero.aiEnabled);

            // Out of range the AI keeps idle.
            StandInDriver.RunFrames(20);
            Assert.Equal("Idle", hero.GetCurrentStateName());

            // Within range it attacks by itself, with the skill's Lua efficiency.
            foe.transform.position = new Vector3(0, 0.1f, 2);
            Collider foeBody = foe.GetComponent<Collider>();
            bool attacked = false;
            // Up to 30 frames; attacked records whether the slash ever ran.
            for (int i = 0; i < 30 && foe.curHP == 1000f; ++i)
            {
                StandInDriver.Frame();
                attacked |= hero.GetCurrentState() == slash;
                CharacterAttackBox box = hero.GetComponentInChildren<CharacterAttackBox>();
                if (box != null && Overlap(box.collider.bounds, foeBody.bounds))
                    box.SendMessage("OnTriggerEnter", foeBody);
            }
            Assert.True(attacked);
            // 100 x 1 = 100 on a foe without defence.
            Assert.Equal(900f, (float)foe.curHP, 3);

            // A skill costing 20 SP plus a tenth of max SP needs both at once: 30 of 100, not 25.
            mgr.DoString(@"
                SkillDataManager.InitInitiativeData({ { skillID = 9202, level = 1, spRequirement = 20, spRequirementBonus = 0.1 } })
                SkillDataManager.getDodgeSkillInfo = function(playerInfo) return { skillID = 9202, level = 1 } end
                CharacterHelper.SetPlayerSP(25)");
            // Given the hero, the requirement is worked out from its max SP of 100.
            SkillInitiativeData costly = SkillDataManager.GetSkillInitiativeData(9202, 1, hero);
            Assert.False(skill.CheckSkillRequirement(costly));
            // The battle UI's dodge button stays locked as long.
            Assert.True(BattleUI.NeedLockDodge(hero));
            mgr.DoString("CharacterHelper.SetPlayerSP(30)");
            Assert.True(skill.CheckSkillRequirement(costly));
            Assert.False(BattleUI.NeedLockDodge(hero));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // A weapon (equipment bundle) and its weapon AI (weaponAI bundle): an inactive holder of a
        // machine whose states, triggers and clips the character takes over.
        const string SwordPrefab = @"{ ""name"": ""Sword01"", ""components"": [ { ""type"": ""Weapon"", ""fields"": { ""weaponType"": ""Sword1H"", ""animOverrideInfos"": [] } } ] }";
        /// <summary>
        /// The ProbabilityTrigger with probability 1 moves SwordIdle on to SwordSlash. The
        /// Animation lists the clips sword_idle and sword_slash, which the character takes over.
        /// </summary>
        const string SwordAIPrefab = @"{ ""name"": ""SwordAI"", ""components"": [
            { ""type"": ""Animation"", ""fields"": { ""m_Animations"": [ ""sword_idle"", ""sword_slash"" ] } },
            { ""type"": ""AIBehaviors"", ""fields"": { ""statesGameObject"": { ""ref"": """" }, ""initialState"": { ""ref"": """", ""component"": ""PlaceholderState"" } } },
            { ""type"": ""PlaceholderState"", ""fields"": { ""name"": ""SwordIdle"", ""animationStates"": [ { ""ref"": ""IdleAnim"", ""component"": ""AIAnimationState"" } ],
                ""triggers"": [ { ""ref"": """", ""component"": ""ProbabilityTrigger"" } ] } },
            { ""type"": ""ProbabilityTrigger"", ""fields"": { ""probability"": 1, ""transitionState"": { ""ref"": """", ""component"": ""BlankState"" } } },
            { ""type"": ""BlankState"", ""fields"": { ""name"": ""SwordSlash"", ""animationStates"": [ { ""ref"": ""SlashAnim"", ""component"": ""AIAnimationState"" } ] } } ],
          ""children"": [ { ""name"": ""IdleAnim"", ""components"": [ { ""type"": ""AIAnimationState"", ""fields"": { ""name"": ""sword_idle"" } } ] },
            { ""name"": ""SlashAnim"", ""components"": [ { ""type"": ""AIAnimationState"", ""fields"": { ""name"": ""sword_slash"" } } ] } ] }";

        [Fact]
        public void J28_LuaEquipsWeaponWhoseAiStatesAndClipsJoinTheCharacter()
        {
            StartResourceManager();
            WriteCharacterBundle("sword01", "Sword01", SwordPrefab);
            WriteCharacterBundle("swordai", "SwordAI", SwordAIPrefab);
            // Maps weapon type Sword1H to the 'swordai' bundle, the AI the character takes when
            // the sword is equipped.
            var options = GameGlobalSettings.Instance.weaponAIOptions.battleAI;
            options.mainAIs = new[] { new GameGlobalSettings.WeaponAIOptions.AIInfo { weaponType = WeaponType.Sword1H, aiName = "swordai" } };

            Player hero = MakePlayer("hero", null, null, (go, states) =>
            {
                var hand = new GameObject("RightHand");
                hand.transform.parent = go.transform;
                var custom = go.AddComponent<CharacterCustomization>();
                // The weapon instance is expected as the first child of this hand.
                custom.mainWeaponRoot = hand.transform;
                // The body's skinned parts (the head and body carry no skin here).
                custom.headNode = new GameObject("Head");
                custom.headNode.transform.parent = go.transform;
                custom.bodyNode = new GameObject("Body");
                custom.bodyNode.transform.parent = go.transform;
                go.AddComponent<AIBehaviorManager>();
            });
            Init(hero, "{ playerID = 1, level = 5, maxHP = 500 }");
            StandInDriver.RunFrames(2);

            // The callback sets built once the customization is done.
            mgr.DoString("built = false; CharacterHelper.SetupCustomization('hero', { weapons = { 'sword01' } }, function() built = true end)");
            Assert.True(StandInDriver.RunUntil(() => (bool)mgr.DoString("return built")[0], 100));

            // The weapon hangs in the hand; the character now runs the weapon AI's states.
            Transform weapon = hero.GetComponent<CharacterCustomization>().mainWeaponRoot.GetChild(0);
            Assert.Equal(WeaponType.Sword1H, weapon.GetComponent<Weapon>().weaponType);
            Assert.NotNull(hero.GetStateByName("SwordSlash"));
            // The character's own Idle is gone: its machine now runs the weapon AI's states.
            Assert.Null(hero.GetStateByName("Idle"));
            Assert.NotNull(hero.GetComponent<Animation>()["sword_slash"]);
            // Its triggers came along: the idle's trigger moves on to the slash.
            Assert.True(StandInDriver.RunUntil(() => hero.GetCurrentStateName() == "SwordSlash", 10));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
    }
}
