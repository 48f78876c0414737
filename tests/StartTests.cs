using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J1 (game start-up: GlobalGenerator -> GameManager.Awake -> Init -> resources -> Lua start) with
    // J6-J8 on its way. The start runs once a process: ResourceManager.Init fills static maps with
    // Add, and AppFacade drops its StartUp command after the first start.
    public class StartTests : IDisposable
    {
        public StartTests()
        {
            StandInDriver.Reset();
        }

        public void Dispose()
        {
            StandInDriver.Reset();
            LuaStatic.Load = null;
        }

        [Fact]
        public void J1_StartsFromGlobalGeneratorToLuaOnInitOK()
        {
            Example.BundlePacker.PackAll(Application.dataPath);

            GameObject first = new GameObject("GlobalGenerator");
            first.AddComponent<SimpleFramework.GlobalGenerator>();

            Assert.True(StandInDriver.RunUntil(Example.Program.LuaStarted, 600));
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
