using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start, run once for the class as the example runs it: it can run only once a process
    // (ResourceManager.Init fills static maps with Add, and AppFacade drops its StartUp command
    // after the first start).
    public class StartFixture : IDisposable
    {
        public readonly bool started;

        public StartFixture()
        {
            StandInDriver.Reset();
            Example.BundlePacker.PackAll(Application.dataPath);
            GameObject first = new GameObject("GlobalGenerator");
            first.AddComponent<SimpleFramework.GlobalGenerator>();
            started = StandInDriver.RunUntil(Example.Program.LuaStarted, 600);
        }

        public void Dispose()
        {
            StandInDriver.Reset();
            LuaStatic.Load = null;
        }
    }

    // J1 (game start-up: GlobalGenerator -> GameManager.Awake -> Init -> resources -> Lua start) with
    // J6-J8 on its way, and J9 (per-frame Lua ticking) once it has started.
    public class StartTests : IClassFixture<StartFixture>
    {
        readonly StartFixture start;

        public StartTests(StartFixture start)
        {
            this.start = start;
        }

        [Fact]
        public void J1_StartsFromGlobalGeneratorToLuaOnInitOK()
        {
            Assert.True(start.started);
            Assert.False(Application.quitRequested);
            Assert.True(ZENVOVIO.GameManager.Instance != null);
            Assert.True(LuaBehaviour.initialize);
            Assert.Equal(true, LuaScriptMgr.Instance.DoString("return GameManager.initOK")[0]);
            // The config bundle (XOR 88) gave the locale; the Lua bundle gave gameMain and its globals.
            Assert.Equal("OK", Localization.Get("ButtonConfirm"));
            Assert.NotNull(LuaLoader.LoadFile("gameMain.lua"));
            Assert.Equal("{\"a\":[1,2],\"b\":\"x\"}", "{\"b\":\"x\",\"a\":[1,2]}".ToLuaTable().DeepCopy().ToJson());
        }

        [Fact]
        public void J9_GameManagerTicksLuaEveryFrame()
        {
            Assert.True(start.started);
            LuaScriptMgr.Instance.DoString(@"
                ticks = { update = 0, late = 0, fixed = 0 }
                function Update() ticks.update = ticks.update + 1 end
                function LateUpdate() ticks.late = ticks.late + 1 end
                function FixedUpdate() ticks.fixed = ticks.fixed + 1 end");
            StandInDriver.RunFrames(3);
            object[] r = LuaScriptMgr.Instance.DoString("return ticks.update, ticks.late, ticks.fixed");
            Assert.Equal(new object[] { 3.0, 3.0, 3.0 }, r);
        }
    }

    public class StartSettingsTests : IDisposable
    {
        public StartSettingsTests()
        {
            StandInDriver.Reset();
        }

        public void Dispose()
        {
            StandInDriver.Reset();
        }

        [Fact]
        public void J1_PlayerSettingsOfAnotherVersionQuit()
        {
            string dataPath = Application.dataPath;
            string assets = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(assets, "Resources"));
            File.WriteAllText(Path.Combine(assets, "Resources", "playerSettingsInfo.txt"), "bundleVersionCode: 1\nbundleVersion: 0.9.0\n");
            try
            {
                Application.dataPath = assets;
                // The check is the first thing GameManager.Awake does, before any manager is asked for.
                new GameObject("GameManager").AddComponent<ZENVOVIO.GameManager>();

                Assert.True(Application.quitRequested);
                Assert.True(ZENVOVIO.GameManager.Instance == null);
            }
            finally
            {
                Application.dataPath = dataPath;
                Directory.Delete(assets, true);
            }
        }
    }
}
