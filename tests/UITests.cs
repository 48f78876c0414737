/*
 * Exercises UI components from C# and Lua: the battle HUD, UILuaHelper, close masks, the tutorial
 * mask, screen fitting, skill drag and drop, tween helpers, the world map, the lobby, login and
 * character creation. Each test builds its GameObject hierarchy by hand, in the names and shape
 * the components look up. Objects are often kept inactive until their inspector fields are filled,
 * so Awake and OnEnable see them. Lua() and StartResourceManager set the mgr and persistent
 * fields. Dispose uses those fields to destroy the Lua state and remove the temp folder, and it
 * also clears the statics the tests touch and resets StandInDriver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J50-J56: the battle HUD, Lua's UI helpers, close masks, tutorials, screen fitting, widget behaviours and scenes.
    public class UITests : IDisposable
    {
        /// <summary>
        /// Set by Lua() only, and null in tests that never call it.
        /// </summary>
        LuaScriptMgr mgr;
        /// <summary>
        /// The temp folder from StartResourceManager, and null when that was not called.
        /// </summary>
        string persistent;
        /// <summary>
        /// The persistentDataPath in force before StartResourceManager changed it.
        /// </summary>
        string oldPersistent;

        public UITests()
        {
            // No Lua state starts here, and tests that need one call Lua().
            StandInDriver.Reset();
        }

        public void Dispose()
        {
            // J52 sets these from Lua, and they are cleared before that Lua state is destroyed.
            LuaFunctionHelper.CloseUI = null;
            LuaFunctionHelper.OpenRuleUI = null;
            UICamera.onClick = null;
            if (mgr != null)
                mgr.Destroy();
            if (persistent != null)
            {
                // Back to the usual folder, so later loads look there again.
                Application.persistentDataPath = oldPersistent;
                new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>();
                // Deletes recursively, removing the bundles and their src folders.
                Directory.Delete(persistent, true);
            }
            StandInDriver.Reset();
            // Battle keys live on the InputManager singleton and would otherwise carry into the
            // next test.
            InputManager.Instance.ClearBattleKeys();
        }

        // ResourceManager over a downloaded-files folder in a temp dir, where the test writes bundles.
        void StartResourceManager()
        {
            oldPersistent = Application.persistentDataPath;
            // A new GUID in N format per call gives every test its own empty folder.
            persistent = Path.Combine(Path.GetTempPath(), "UITests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = persistent;
            // The field is set after AddComponent returns, so only code that reads it later sees
            // false.
            new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>().streamingVersionNewer = false;
            // Its path tables are static and filled once a process; a second instance works on the first one's.
            new GameObject("ResourceManager").AddComponent<ResourceManager>();
        }

        // A bundle (android/<folder>/<name>.assetbundle) holding one prefab.
        void WriteBundle(string folder, string name, string prefabJson)
        {
            // Sources go under src/<folder>/<name>, and the packed bundle goes to
            // android/<folder>/<name>.assetbundle under the same root.
            string dir = Path.Combine(persistent, "src", folder, name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name + ".prefab.json"), prefabJson);
            Example.BundlePacker.PackFolder(dir, Path.Combine(persistent, "android", folder, name + ".assetbundle"));
        }

        LuaScriptMgr Lua()
        {
            // Stored in mgr so Dispose can destroy it. A second call in one test would replace it
            // without destroying the first.
            mgr = new LuaScriptMgr();
            mgr.Start();
            return mgr;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            // Setting transform.parent re-parents the object, which is how every hierarchy in
            // these tests is built.
            go.transform.parent = parent.transform;
            return go;
        }

        [Fact]
        public void J50_BattleHudShowsDamageNumbersTipsAndDrivesBattleKeys()
        {
            // HUDRoot.go is the parent that receives the floating texts and tips checked below.
            new GameObject("HUD").AddComponent<HUDRoot>();
            GameObject textPrefab = new GameObject("FloatingText");
            textPrefab.AddComponent<HUDText>();
            GameObject tipPrefab = new GameObject("Tip");
            // The tip prefab's text lives on its Label child.
            Child(tipPrefab, "Label").AddComponent<UILabel>();

            // The battle panel as its prefab holds it: buttons under Frame/Buttons, inspector values set before Awake.
            GameObject ui = new GameObject("UIBattle");
            // Kept inactive so BattleUI's Awake runs at SetActive(true), after the fields below
            // are filled.
            ui.SetActive(false);
            GameObject frame = Child(ui, "Frame");
            Child(frame, "RidingRoot");
            // Skill1 is the button the press below ties to BattleKeyType.Skill1.
            GameObject skill1 = Child(Child(frame, "Buttons"), "Skill1");
            BattleUI battleUI = ui.AddComponent<BattleUI>();
            // Only the crit symbol colour is set; the other settings keep their defaults.
            battleUI.hpChangeUIConifg = new HPChangeUIConfig
            {
                fontSize = new HPChangeUIConfig.FontSize(),
                colorCodeSymbol = new HPChangeUIConfig.SymbolColorCode { crit = "FF8800" },
                colorCodeText = new HPChangeUIConfig.TextColorCode(),
            };
            battleUI.colorInfo = new BattleUI.ColorInfo();
            battleUI.floatingTextPrefab = textPrefab;
            battleUI.tipTextPrefab = tipPrefab;
            ui.SetActive(true);

            // A character registers its floating text, then is hit critically for 12.3.
            GameObject monster = new GameObject("Monster");
            // The monster's floating text is registered before any HP change is sent for it.
            Messenger.Broadcast<GameObject, Transform>("OnAddFloatingText", monster, monster.transform);
            Messenger.Broadcast<GameObject, HPChangeArgs>("OnChangeHPFloatingText", monster,
                HPChangeArgs.Make(HPChangeEffect.Crit, HPChangeValueType.PlayerCrit, -12.3f));
            // The floating text is the first child added under HUDRoot.go.
            GameObject shown = HUDRoot.go.transform.GetChild(0).gameObject;
            UILabel number = shown.GetComponentInChildren<UILabel>();
            // A crit of -12.3 shows the symbol cri in the configured FF8800, then a new line and
            // -13 in FFFF00, so the value is shown as -13.
            Assert.Equal("[FF8800]cri[-][FFFF00]\n-13[-]", number.text);
            Assert.Equal(90, number.fontSize);
            // Four seconds' worth of frames, for example 200 frames at a DeltaTime of 0.02.
            StandInDriver.RunFrames((int)(4f / StandInDriver.DeltaTime));
            Assert.Null(shown.GetComponentInChildren<UILabel>());   // faded out, back in the pool

            // A tip over a treasure box appears with its text and hides again.
            GameObject box = new GameObject("Box");
            Messenger.Broadcast<GameObject, Transform>("OnAddTipText", box, box.transform);
            Messenger.Broadcast<GameObject, bool, string>("OnShowTipText", box, true, "Open");
            // The tip is the second child, after the floating text.
            GameObject tip = HUDRoot.go.transform.GetChild(1).gameObject;
            Assert.True(tip.activeSelf);
            Assert.Equal("Open", tip.GetComponentInChildren<UILabel>().text);
            Messenger.Broadcast<GameObject, bool, string>("OnShowTipText", box, false, string.Empty);
            Assert.False(tip.activeSelf);

            // Pressing a skill button holds its key; hiding the battle UI mid-press releases it.
            UICamera.Notify(skill1, "OnPress", true);
            Assert.True(InputManager.Instance.IsBattleKeyDown(BattleKeyType.Skill1));
            Messenger.Broadcast<bool>("OnShowBattleUI", false);
            Assert.False(ui.activeSelf);
            Assert.False(InputManager.Instance.IsBattleKeyDown(BattleKeyType.Skill1));
        }

        [Fact]
        public void J51_LuaFindsChildrenByPrefixAttachesInfoAndHearsTweenFinish()
        {
            LuaScriptMgr lua = Lua();
            GameObject root = new GameObject("Grid");
            Child(root, "Item1");
            GameObject other = Child(root, "Other");
            Child(other, "Item2");
            // Item3 matches, so its child ItemNested is not searched. Other does not match, so its
            // children are searched and Item2 is found.
            Child(Child(root, "Item3"), "ItemNested");
            // ItemHidden matches the prefix but is inactive.
            Child(root, "ItemHidden").SetActive(false);
            TweenAlpha tween = Child(root, "Fade").AddComponent<TweenAlpha>();
            // Disabled so it does not play before PlayForward.
            tween.enabled = false;
            tween.duration = 0.5f;

            // Each match is appended and gets a table holding its position in found, so indices
            // show the order of discovery.
            lua.DoString(@"
                function setup(root, tween)
                    found = {}
                    UILuaHelper.GetChildrenByNamePrefix(root, 'Item', function(t)
                        found[#found + 1] = t
                        UILuaHelper.AttachExtraInfo(t, { index = #found })
                    end)
                    finished = 0
                    UILuaHelper.OnTweenFinished(tween, function(tw) finished = finished + 1 end)
                end");
            lua.GetLuaFunction("setup").Call(root.transform, tween);
            // One second of frames passes the 0.5 second duration, so each play runs to its end.
            tween.PlayForward();
            StandInDriver.RunFrames((int)(1f / StandInDriver.DeltaTime));
            // The tween is replayed to prove the finish handler does not run a second time.
            tween.ResetToBeginning();
            tween.PlayForward();
            StandInDriver.RunFrames((int)(1f / StandInDriver.DeltaTime));

            // Matches stop at a matching child and skip inactive ones; the one-shot finish fired once.
            object[] r = lua.DoString("return #found, finished");
            Assert.Equal(3.0, (double)r[0]);
            Assert.Equal(1.0, (double)r[1]);
            // Indices 1 to 3 follow this order: Item1, then Item2 inside Other, then Item3.
            string[] names = { "Item1", "Other/Item2", "Item3" };
            for (int i = 0; i < names.Length; i++)
            {
                LuaTable info = (LuaTable)UILuaHelper.GetExtraInfo(root.transform.Find(names[i]));
                // The Lua number may arrive as another numeric type, so it is converted before
                // comparing.
                Assert.Equal(i + 1.0, Convert.ToDouble(info["index"]));
            }
            Assert.Null(UILuaHelper.GetExtraInfo(root.transform.Find("Item3/ItemNested")));
            Assert.Null(UILuaHelper.GetExtraInfo(root.transform.Find("ItemHidden")));
        }

        [Fact]
        public void J52_CloseMaskClosesWindowThroughLuaAfterDelayAndRuleButtonOpensRule()
        {
            // Must come first, since WriteBundle writes under persistent.
            StartResourceManager();
            // A fresh atlas name per run keeps this bundle apart from any loaded earlier in the
            // process.
            string atlas = "maskatlas" + Guid.NewGuid().ToString("N");
            // The bundle holds one object carrying a UIAtlas component.
            WriteBundle("ui", atlas, "{ \"name\": \"" + atlas + "\", \"components\": [ { \"type\": \"UIAtlas\" } ] }");
            GameObject settingsObj = new GameObject("UIGlobalSettings");
            // Kept inactive until both option sets are filled.
            settingsObj.SetActive(false);
            UIGlobalSettings settings = settingsObj.AddComponent<UIGlobalSettings>();
            settings.uiOptions = new UIGlobalSettings.UIOptions
            {
                closeMask = new UIGlobalSettings.UIOptions.CloseMaskOptions { name = "CloseMask", atlas = atlas, sprite = "black" }
            };
            // The mask's sound options are left at their defaults.
            settings.soundOptions = new UIGlobalSettings.SoundOptions { closeMask = new UIGlobalSettings.SoundOptions.CloseMaskOptions() };
            settingsObj.SetActive(true);
            LuaScriptMgr lua = Lua();
            lua.DoString("LuaFunctionHelper.CloseUI = function(name) closed = name end " +
                         "LuaFunctionHelper.OpenRuleUI = function(id) rule = id end");

            // A full window, as Lua instantiates its prefab: the mask closes it through Lua, by name.
            GameObject shop = new GameObject("UIShop(Clone)");
            shop.SetActive(false);
            UICloseMask closeMask = shop.AddComponent<UICloseMask>();
            // UIType.UI closes through LuaFunctionHelper.CloseUI, while the popup below, left at
            // its default type, deactivates itself.
            closeMask.uiType = UICloseMask.UIType.UI;
            // Clicks within the first 0.5 seconds after enabling are ignored.
            closeMask.validationDelay = 0.5f;
            GameObject ruleButton = Child(shop, "RuleButton");
            ruleButton.AddComponent<LoadRuleUIOnClick>().ruleID = "rule_shop";
            shop.SetActive(true);
            // The mask child is created under the window, named from the settings' closeMask name.
            GameObject mask = shop.transform.Find("CloseMask").gameObject;
            Assert.NotNull(mask.GetComponent<BoxCollider>());
            UISprite sprite = mask.GetComponent<UISprite>();
            // The atlas loads over later frames, allowing up to 100 frames.
            Assert.True(StandInDriver.RunUntil(() => sprite.atlas != null, 100));
            Assert.Equal("black", sprite.spriteName);

            // This click falls inside the delay, so closed stays nil.
            UICamera.Notify(mask, "OnClick", null);
            Assert.Null(lua.DoString("return closed")[0]);
            // One frame more than 0.5 seconds, so the delay has surely passed.
            StandInDriver.RunFrames((int)(0.5f / StandInDriver.DeltaTime) + 1);
            UICamera.Notify(mask, "OnClick", null);
            Assert.Equal("UIShop", lua.DoString("return closed")[0]);
            // The button hands its ruleID to LuaFunctionHelper.OpenRuleUI.
            UICamera.Notify(ruleButton, "OnClick", null);
            Assert.Equal("rule_shop", lua.DoString("return rule")[0]);

            // A secondary popup closes itself.
            GameObject popup = new GameObject("UITip");
            // The object is active, so the mask is built during AddComponent.
            popup.AddComponent<UICloseMask>();
            UICamera.Notify(popup.transform.Find("CloseMask").gameObject, "OnClick", null);
            Assert.False(popup.activeSelf);
        }

        [Fact]
        public void J53_TutorialMaskForwardsTheTargetsClickToLuaAndClosesWithIt()
        {
            LuaScriptMgr lua = Lua();
            GameObject gui = new GameObject("GUI");
            gui.AddComponent<UIRoot>();
            gui.AddComponent<UIPanel>();
            // UIMain/BtnBag is the panel and button pair that AddEvent names below.
            GameObject button = Child(Child(gui, "UIMain"), "BtnBag");
            UIWidget target = button.AddComponent<UIWidget>();
            target.width = 100;
            target.height = 40;
            // The 100 by 40 button sits at x 200, so it spans x 150 to 250.
            button.transform.localPosition = new Vector3(200f, -100f, 0f);

            // The tutorial layer as the GUI prefab holds it: Tutorials/Mask with its block, trigger and tip.
            GameObject tutObj = Child(gui, "UITutorial");
            // Kept inactive until the Mask, Block, Trigger and Tip children exist.
            tutObj.SetActive(false);
            GameObject maskObj = Child(Child(tutObj, "Tutorials"), "Mask");
            maskObj.AddComponent<TutorialMask>();
            UITexture block = Child(maskObj, "Block").AddComponent<UITexture>();
            // The mask shader takes the hole's edges as _left and _right.
            block.material = new Material(Shader.Find("Tutorial/Mask"));
            block.width = 1280;
            block.height = 720;
            GameObject trigger = Child(maskObj, "Trigger");
            trigger.AddComponent<UIWidget>();
            trigger.AddComponent<TutorialMaskTrigger>();
            GameObject tip = Child(maskObj, "Tip");
            tip.AddComponent<UILabel>();
            Child(tip, "Box").AddComponent<UISprite>();
            UITutorial tutorial = tutObj.AddComponent<UITutorial>();
            tutObj.SetActive(true);
            // UITutorial starts with its mask hidden.
            Assert.False(maskObj.activeSelf);

            // The listener is registered for TutorialEvent with one argument, the event id.
            lua.DoString(@"
                function onTutorialEvent(id) got = id end
                MessengerLuaHelper.AddListener('TutorialEvent', 1, onTutorialEvent)
                function show(tut, btn)
                    tut:AddEvent('UIMain', 'BtnBag', 'OnClick', 'tuto_bag')
                    tut:ShowMask(btn, 'Open your bag', true)
                end");
            try
            {
                // ShowMask with true also pauses the game.
                lua.GetLuaFunction("show").Call(tutorial, button.transform);
                Assert.True(maskObj.activeSelf);
                Assert.True(SceneManager.isGamePaused);
                Assert.Equal("Open your bag", tip.GetComponent<UILabel>().text);
                // The trigger is moved onto the target so taps on the hole land on it.
                Assert.Equal(button.transform.position, trigger.transform.position);
                Material hole = block.material;
                // Edges are fractions of the 1280 wide block with its centre at 0. The left edge
                // is (150 + 640) / 1280 ≈ 0.6172 and the right edge is (250 + 640) / 1280 ≈
                // 0.6953.
                Assert.Equal((200f - 50f + 640f) / 1280f, hole.GetFloat("_left"), 4);
                Assert.Equal((200f + 50f + 640f) / 1280f, hole.GetFloat("_right"), 4);

                // A tap on the hole reaches the button, whose trigger tells Lua.
                UICamera.Notify(trigger, "OnClick", null);
                Assert.Equal("tuto_bag", lua.DoString("return got")[0]);

                // The window with the target closes: the mask closes with it.
                button.transform.parent.gameObject.SetActive(false);
                // The mask notices its target is gone on the next frame, then hides and unpauses
                // the game.
                StandInDriver.Frame();
                Assert.False(maskObj.activeSelf);
                Assert.False(SceneManager.isGamePaused);
            }
            finally
            {
                // Messenger is static, so the listener is removed even when an assertion fails.
                lua.DoString("MessengerLuaHelper.RemoveListener('TutorialEvent', onTutorialEvent)");
            }
        }

        [Fact]
        public void J54_RootWidensForWideScreensAndFrameAnchorsShiftByDeviceConfig()
        {
            int oldWidth = Screen.width, oldHeight = Screen.height;
            // Reset before as well as after, since UIAutoFit's statics may hold another test's
            // row.
            ResetAutoFit();
            try
            {
                Screen.width = 2340;
                Screen.height = 1080;
                GameObject rootObj = new GameObject("UIRoot");
                UIRoot root = rootObj.AddComponent<UIRoot>();
                UIPanel rootPanel = rootObj.AddComponent<UIPanel>();
                // At 2340 by 1080 the root keeps a height of 720 and widens to 720 * 2340 / 1080 =
                // 1560.
                Child(rootObj, "UILauncher").AddComponent<UIAutoScale>();
                Assert.Equal(1560, root.manualWidth);
                Assert.Equal(720, root.manualHeight);

                // The device table: the first row whose regex matches SystemInfo.deviceModel wins.
                Lua();
                StartResourceManager();
                string configDir = Path.Combine(persistent, "src", "config");
                Directory.CreateDirectory(configDir);
                // Rows are tried in order. ^iPhone10 is not expected to match the device model,
                // and StandIn comes before the catch-all .*, so its offsets are the ones applied.
                File.WriteAllText(Path.Combine(configDir, "uiFrameFit.csv"),
                    "matchRegex,leftOffset,rightOffset,topOffset,bottomOffset\n" +
                    "^iPhone10,0.1,-0.1,0,0\n" +
                    "StandIn,0.05,-0.05,-0.02,0\n" +
                    ".*,0.2,-0.2,0,0\n");
                // The whole config folder goes into one config.assetbundle.
                Example.BundlePacker.PackConfig(configDir, Path.Combine(persistent, "android", "config.assetbundle"));
                new GameObject("ConfigLoader").AddComponent<ConfigLoader>();
                bool loaded = false;
                // Loading completes on later frames and sets loaded through the callback.
                ConfigLoader.Init(() => loaded = true);
                Assert.True(StandInDriver.RunUntil(() => loaded, 100));

                // Panels as PanelManager adds them; the Frame is anchored to the root panel, its top to a clipped one.
                GameObject clipped = Child(rootObj, "Clip");
                clipped.AddComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
                UIWidget[] frames = new UIWidget[2];
                for (int i = 0; i < frames.Length; i++)
                {
                    GameObject panel = Child(rootObj, "UIPanel" + i);
                    frames[i] = Child(panel, "Frame").AddComponent<UIWidget>();
                    frames[i].leftAnchor.target = rootPanel.transform;
                    frames[i].rightAnchor.target = rootPanel.transform;
                    // The top is anchored to the clipped panel, not to the root panel.
                    frames[i].topAnchor.target = clipped.transform;
                    // Added after Frame exists, so the fitter finds it.
                    panel.AddComponent<UIAutoFit>();
                }
                // Two frames let UIAutoFit apply the loaded row.
                StandInDriver.RunFrames(2);
                foreach (UIWidget frame in frames)
                {
                    // Left moves from 0 by 0.05 to 0.05, and right moves from 1 by -0.05 to 0.95.
                    Assert.Equal(0.05f, frame.leftAnchor.relative, 4);
                    Assert.Equal(0.95f, frame.rightAnchor.relative, 4);
                    // The top stays at 1 despite the row's -0.02, because that anchor targets the
                    // clipped panel.
                    Assert.Equal(1f, frame.topAnchor.relative, 4);
                }
            }
            finally
            {
                // Restored in finally, so later tests see the old screen size.
                Screen.width = oldWidth;
                Screen.height = oldHeight;
                ResetAutoFit();
            }
        }

        // UIAutoFit keeps the device's config row in private statics, loaded once a process; reset by reflection.
        static void ResetAutoFit()
        {
            Type t = typeof(UIAutoFit);
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            // Marks the row as not loaded, so the next UIAutoFit reads the config again.
            t.GetField("initedFrameConfig", flags).SetValue(null, false);
            t.GetField("frameConfig", flags).SetValue(null, null);
            ((List<UIAutoFit>)t.GetField("fitList", flags).GetValue(null)).Clear();
        }

        [Fact]
        public void J55_DraggingAnUnlockedSkillOntoASlotEquipsItThroughLua()
        {
            LuaScriptMgr lua = Lua();
            GameObject list = new GameObject("SkillList");
            GameObject cell = Child(list, "Cell");
            Child(cell, "Lock");
            GameObject icon = Child(cell, "Icon");
            icon.AddComponent<UISprite>();
            icon.AddComponent<UISkillDragDropItem>();
            UISkillItem item = icon.AddComponent<UISkillItem>();
            GameObject slotObj = new GameObject("Slot1");
            Child(slotObj, "Icon").AddComponent<UISprite>().spriteName = "old";
            UISkillSlotItem slot = slotObj.AddComponent<UISkillSlotItem>();
            // An unlocked item hides its Lock child.
            Assert.False(cell.transform.Find("Lock").gameObject.activeSelf);

            // setup gives the item skill 101 and its sprite, and registers the slot's onSetItem
            // hook.
            lua.DoString(@"
                function setup(item, slot)
                    item.skillID = 101
                    UISkillItem.SetSprite(item, 'skill_101')
                    slot.onSetItem = function(it) equipped = it.skillID end
                end
                function lock(item) item.locked = true end");
            lua.GetLuaFunction("setup").Call(item, slot);
            Assert.Equal("skill_101", icon.GetComponent<UISprite>().spriteName);

            // The player drags a copy of the icon and drops it on the slot; the list keeps its icon.
            UICamera.Notify(icon, "OnDragStart", null);
            UICamera.Notify(icon, "OnDrag", new Vector2(30f, 0f));
            // The drop target is read from hoveredObject during OnDragEnd, then cleared.
            UICamera.hoveredObject = slotObj;
            UICamera.Notify(icon, "OnDragEnd", null);
            UICamera.hoveredObject = null;
            // The copy is destroyed by the next frame.
            StandInDriver.Frame();
            Assert.Equal(101, slot.skillID);
            Assert.Equal(101.0, (double)lua.DoString("return equipped")[0]);
            // Only Lock and Icon remain under the cell.
            Assert.Equal(2, cell.transform.childCount);   // Lock and Icon: the dragged copy is gone

            // A locked skill shows its lock and cannot be dragged; clearing the slot blanks its icons.
            lua.GetLuaFunction("lock").Call(item);
            Assert.True(cell.transform.Find("Lock").gameObject.activeSelf);
            // Clearing the slot sets skillID to 0 and blanks its icon sprite.
            slot.SetSkillItem(null);
            UICamera.Notify(icon, "OnDragStart", null);
            UICamera.hoveredObject = slotObj;
            UICamera.Notify(icon, "OnDragEnd", null);
            UICamera.hoveredObject = null;
            // The locked item's drop leaves the slot empty.
            Assert.Equal(0, slot.skillID);
            Assert.Equal(string.Empty, slotObj.transform.Find("Icon").GetComponent<UISprite>().spriteName);
        }

        [Fact]
        public void J55_EnableTweenSetEndsAtAuthoredPoseOnEveryShowAndFiresItsEvent()
        {
            int shown = 0;
            Callback onShown = () => shown++;
            // Registered on the static Messenger, so it is removed in finally.
            Messenger.AddListener("OnPanelShown", onShown);
            try
            {
                GameObject panel = new GameObject("UIReward");
                panel.SetActive(false);
                panel.AddComponent<UIWidget>();
                // The authored pose the tween must return to.
                panel.transform.localPosition = new Vector3(100f, 20f, 0f);
                UITweenerEx tweens = panel.AddComponent<UITweenerEx>();
                // Relative x 50 starts each show at 100 - 50 = 50 and ends at the authored 100.
                tweens.position = new UITweenerEx.Position { enable = true, relative = true, x = "50", duration = 0.3f };
                tweens.alpha = new UITweenerEx.Alpha { enable = true, from = 0f, to = 1f, duration = 0.3f };
                tweens.eventAction = new UITweenerEx.EventAction { enable = true, eventName = "OnPanelShown" };
                // Two shows prove the second also starts from the offset, not from where the first
                // ended.
                for (int show = 1; show <= 2; show++)
                {
                    panel.SetActive(true);
                    Assert.Equal(50f, panel.transform.localPosition.x, 3);
                    // Half a second passes the 0.3 second tweens.
                    StandInDriver.RunFrames((int)(0.5f / StandInDriver.DeltaTime));
                    Assert.Equal(new Vector3(100f, 20f, 0f), panel.transform.localPosition);
                    Assert.Equal(1f, panel.GetComponent<UIWidget>().alpha, 3);
                    // The event fires once per show.
                    Assert.Equal(show, shown);
                    panel.SetActive(false);
                }

                // A reverse play-on-enable set runs from the tween's end back to its start.
                GameObject fade = new GameObject("UIFade");
                fade.SetActive(false);
                fade.AddComponent<UIWidget>();
                TweenAlpha alpha = fade.AddComponent<TweenAlpha>();
                alpha.from = 0f;
                alpha.to = 1f;
                alpha.duration = 0.3f;
                alpha.enabled = false;
                // Reverse plays alpha from its to value of 1 back to its from value of 0.
                fade.AddComponent<UIPlayTweenEx>().direction = UIPlayTweenEx.Direction.Reverse;
                fade.SetActive(true);
                // After one frame the alpha is still near 1.
                StandInDriver.RunFrames(1);
                Assert.True(fade.GetComponent<UIWidget>().alpha > 0.5f);
                StandInDriver.RunFrames((int)(0.5f / StandInDriver.DeltaTime));
                Assert.Equal(0f, fade.GetComponent<UIWidget>().alpha, 3);
            }
            finally
            {
                Messenger.RemoveListener("OnPanelShown", onShown);
            }
        }

        [Fact]
        public void J55_PanelClosedWhileItsTweensRunGivesUIClicksBack()
        {
            // The GUI's UI camera, cached by GameManager as the game's start does.
            GameObject gui = new GameObject("GUI");
            UICamera uiCam = Child(gui, "Camera").AddComponent<UICamera>();
            // Instance is set by reflection, and the old value is put back in finally.
            System.Reflection.PropertyInfo gmInstance = typeof(ZENVOVIO.GameManager).GetProperty("Instance");
            object oldGm = gmInstance.GetValue(null);
            GameObject gmGo = new GameObject("GameManagerStandIn");
            // The GameObject stays inactive, so GameManager's own Awake does not run.
            gmGo.SetActive(false);
            gmInstance.SetValue(null, gmGo.AddComponent<ZENVOVIO.GameManager>());
            // InitGui caches the UI camera under GUI.
            ZENVOVIO.GameManager.Instance.InitGui();
            try
            {
                GameObject panel = new GameObject("UIReward");
                panel.SetActive(false);
                panel.AddComponent<UIWidget>();
                UITweenerEx tweens = panel.AddComponent<UITweenerEx>();
                // With this flag, the UI camera is disabled while the tweens run.
                tweens.disableCollidersInTweening = true;
                tweens.alpha = new UITweenerEx.Alpha { enable = true, from = 0f, to = 1f, duration = 0.3f };
                // The same for a tween sequence.
                GameObject steps = new GameObject("UISteps");
                steps.SetActive(false);
                steps.AddComponent<UIWidget>();
                UITweenerSequence sequence = steps.AddComponent<UITweenerSequence>();
                sequence.disableCollidersInTweening = true;
                // The sequence reuses the same 0.3 second alpha step.
                sequence.tweens = new[] { new UITweenerSequence.Tween { alpha = tweens.alpha } };
                foreach (GameObject shown in new[] { panel, steps })
                {
                    // Clicks stop while the tweens run and come back when the panel closes before they end.
                    shown.SetActive(true);
                    // One frame in, the tween is still running.
                    StandInDriver.Frame();
                    Assert.False(uiCam.enabled);
                    // Closing early must turn the camera back on at once, without waiting for the
                    // tween's end.
                    shown.SetActive(false);
                    Assert.True(uiCam.enabled);
                }
            }
            finally
            {
                gmInstance.SetValue(null, oldGm);
            }
        }

        [Fact]
        public void J56_WorldMapShowsTheChosenMapAndGlidesItsCameraToAStageForLua()
        {
            LuaScriptMgr lua = Lua();
            GameObject mapObj = new GameObject("WorldMap");
            // Kept inactive until mapRoot, edges and camera are set.
            mapObj.SetActive(false);
            WorldMap map = mapObj.AddComponent<WorldMap>();
            map.mapRoot = Child(mapObj, "Maps").transform;
            GameObject stages = Child(Child(map.mapRoot.gameObject, "map1"), "StageRoot");
            Child(map.mapRoot.gameObject, "map2");
            Child(stages, "Stage1").transform.position = new Vector3(0f, 0f, 100f);
            GameObject stage2 = Child(stages, "Stage2");
            stage2.transform.position = new Vector3(50f, 0f, 75f);
            // The collider lets PickStage find Stage2.
            stage2.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            map.edgeTopLeft = Child(mapObj, "EdgeTopLeft").transform;
            map.edgeTopLeft.position = new Vector3(0f, 0f, 100f);
            map.edgeBottomRight = Child(mapObj, "EdgeBottomRight").transform;
            // The edges span x from 0 to 200 and z from 0 to 100.
            map.edgeBottomRight.position = new Vector3(200f, 0f, 0f);
            map.cameraRoot = Child(mapObj, "CameraRoot").transform;
            GameObject camObj = Child(map.cameraRoot.gameObject, "Camera");
            camObj.transform.localPosition = new Vector3(0f, 30f, -20f);
            // A 56.31 degree pitch from 30 up and 20 back aims at the root, since tan 56.31° ≈ 1.5
            // = 30 / 20.
            camObj.transform.localRotation = Quaternion.Euler(56.31f, 0f, 0f);
            Camera cam = camObj.AddComponent<Camera>();
            Transform hBar = new GameObject("HBar").AddComponent<UIScrollBar>().transform;
            Transform vBar = new GameObject("VBar").AddComponent<UIScrollBar>().transform;
            mapObj.SetActive(true);

            // On arriving, Lua sends the camera on to the next stage with a callback of its own.
            lua.DoString(@"
                function show(h, v, stage, nextStage)
                    local map = WorldMap.Instance
                    map:InitMap('map1', h, v)
                    return map:SetCameraRootPos(stage, function()
                        arrived = true
                        map:SetCameraRootPos(nextStage, function() back = true end)
                    end)
                end
                function pick() return WorldMap.Instance:PickStage() end");
            // show returns what the first SetCameraRootPos returned.
            object[] r = lua.GetLuaFunction("show").Call(hBar, vBar, stage2.transform, stages.transform.Find("Stage1"));
            Assert.Equal(true, r[0]);
            // InitMap shows the chosen map and hides the other one.
            Assert.True(map.mapRoot.Find("map1").gameObject.activeSelf);
            Assert.False(map.mapRoot.Find("map2").gameObject.activeSelf);
            // The camera glides over frames, allowing up to 100.
            Assert.True(StandInDriver.RunUntil(() => lua.DoString("return arrived")[0] != null, 100));
            Assert.Equal(new Vector3(50f, 0f, 75f), map.cameraRoot.position);
            Assert.True(StandInDriver.RunUntil(() => lua.DoString("return back")[0] != null, 100));
            // The second move, started inside the first callback, also completes.
            Assert.Equal(new Vector3(0f, 0f, 100f), map.cameraRoot.position);

            // A tap on the stage picks it.
            UICamera.currentTouch = new UICamera.MouseOrTouch { pos = cam.WorldToScreenPoint(stage2.transform.position) };
            try
            {
                Assert.Same(stage2.transform, lua.GetLuaFunction("pick").Call()[0]);
            }
            finally
            {
                // Cleared so later tests see no touch.
                UICamera.currentTouch = null;
            }
        }

        [Fact]
        public void J56_LobbyLabelsItsBuildingsAndTheScrollTurnsItsCamera()
        {
            LuaScriptMgr lua = Lua();
            // The building labels are parented under HUDRoot.go.
            new GameObject("HUD").AddComponent<HUDRoot>();
            // Lobby state is cleared in finally.
            lua.DoString("LobbyManager.Init()");
            try
            {
                // The lobby scene: buildings announce themselves on Awake, the lobby UI labels them on Start.
                GameObject smithy = new GameObject("Smithy");
                smithy.SetActive(false);
                Child(smithy, "HudTextPivot");
                smithy.AddComponent<LobbyBuilding>().buildingName = "Blacksmith";
                // Activating runs Awake, and the building announces itself.
                smithy.SetActive(true);
                GameObject labelPrefab = new GameObject("BuildingHud");
                Child(labelPrefab, "BuildingName").AddComponent<UILabel>();
                GameObject uiObj = new GameObject("UILobby");
                uiObj.SetActive(false);
                uiObj.AddComponent<UILobby>().hudTextPrefab = labelPrefab;
                uiObj.SetActive(true);
                // UILobby's Start runs on this frame and makes the labels.
                StandInDriver.Frame();
                // The label is named after the building's GameObject, not its buildingName.
                Transform label = HUDRoot.go.transform.Find("Smithy");
                Assert.Equal("Blacksmith", label.Find("BuildingName").GetComponent<UILabel>().text);
                Assert.Same(smithy.transform.Find("HudTextPivot"), label.GetComponent<UIFollowTarget>().target);

                // Dragging the lobby's scroll view turns the lobby camera with its scroll bar.
                GameObject scroll = new GameObject("Scroll");
                UIScrollView view = Child(scroll, "View").AddComponent<UIScrollView>();
                UIScrollBar bar = Child(scroll, "Bar").AddComponent<UIScrollBar>();
                GameObject camObj = new GameObject("LobbyCamera");
                camObj.AddComponent<Camera>();
                // RotateLobbyCamera runs before ScrollLobby, and the camera reads 140 degrees
                // afterwards.
                lua.DoString("function bind(s, c) LobbyManager.RotateLobbyCamera(c) LobbyManager.ScrollLobby(s, c) end");
                lua.GetLuaFunction("bind").Call(scroll.transform, camObj.transform);
                Assert.Equal(140f, camObj.transform.eulerAngles.y, 3);
                UICamera.Notify(view.gameObject, "OnPress", true);
                UICamera.Notify(view.gameObject, "OnDrag", new Vector2(-40f, 0f));
                bar.value = 0.5f;
                StandInDriver.Frame();
                // Halfway along the bar while pressed, the camera reads 175 degrees.
                Assert.Equal(175f, camObj.transform.eulerAngles.y, 3);
                UICamera.Notify(view.gameObject, "OnPress", false);
                bar.value = 1f;
                StandInDriver.Frame();
                // After release, moving the bar no longer turns the camera.
                Assert.Equal(175f, camObj.transform.eulerAngles.y, 3);
            }
            finally
            {
                lua.DoString("LobbyManager.Clear()");
            }
        }

        [Fact]
        public void J56_LoginRunsOnLuaActionAndCharacterCreationFliesTheCameraToTheChosenModel()
        {
            LuaScriptMgr lua = Lua();
            GameObject loginObj = new GameObject("Login");
            loginObj.SetActive(false);
            Animation hero = new GameObject("Hero").AddComponent<Animation>();
            // Each clip is one second long.
            hero.AddClip(new AnimationClip { length = 1f }, "idle");
            hero.AddClip(new AnimationClip { length = 1f }, "run");
            Animation camAnim = new GameObject("LoginCamera").AddComponent<Animation>();
            camAnim.AddClip(new AnimationClip { length = 1f }, "run");
            Login login = loginObj.AddComponent<Login>();
            login.characterAnimation = new CharacterAnimation { animation = hero, idle = "idle", run = "run" };
            login.cameraAnimation = new CameraAnimation { animation = camAnim, run = "run" };
            loginObj.SetActive(true);
            // One frame in, the hero is idle.
            StandInDriver.Frame();
            Assert.True(hero.IsPlaying("idle"));
            lua.DoString("MessengerLuaHelper.Broadcast('OnLoginAction', 'jump')");
            // The unknown action jump changes nothing.
            Assert.True(hero.IsPlaying("idle"));
            lua.DoString("MessengerLuaHelper.Broadcast('OnLoginAction', 'run')");
            Assert.True(hero.IsPlaying("run"));
            // The run action starts both the hero's and the camera's run.
            Assert.True(camAnim.IsPlaying("run"));

            GameObject creationObj = new GameObject("CharacterCreation");
            creationObj.SetActive(false);
            GameObject warrior = Child(creationObj, "Warrior");
            warrior.transform.position = new Vector3(6f, 1f, 2f);
            warrior.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            CharacterCreation creation = creationObj.AddComponent<CharacterCreation>();
            // The camera root starts at the origin.
            creation.cameraRoot = new GameObject("CameraRoot").transform;
            creationObj.SetActive(true);
            lua.DoString("MessengerLuaHelper.Broadcast('OnCharacterCreationLookPos', 'Nobody')");
            StandInDriver.RunFrames(5);
            // An unknown model name leaves the camera where it was.
            Assert.Equal(Vector3.zero, creation.cameraRoot.position);
            lua.DoString("MessengerLuaHelper.Broadcast('OnCharacterCreationLookPos', 'Warrior')");
            StandInDriver.RunFrames((int)(0.5f / StandInDriver.DeltaTime));
            float midway = creation.cameraRoot.position.x;
            // Half a second into the glide from x 0 to x 6, the camera is somewhere between 0.5
            // and 5.5.
            Assert.InRange(midway, 0.5f, 5.5f);
            StandInDriver.RunFrames((int)(0.6f / StandInDriver.DeltaTime));
            Assert.Equal(warrior.transform.position, creation.cameraRoot.position);
            // At the end the root matches the warrior's position and its 90 degree yaw.
            Assert.Equal(90f, creation.cameraRoot.eulerAngles.y, 2);
        }
    }
}
