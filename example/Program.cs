// The start, doing the engine's part only: packs the bundles, creates the first scene's object
// (SimpleFramework.GlobalGenerator) and runs frames until the Lua entry GameManager.OnInitOK has run.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        const int MaxFrames = 600;

        public static int Main()
        {
            BundlePacker.PackAll(Application.dataPath);

            GameObject first = new GameObject("GlobalGenerator");
            first.AddComponent<SimpleFramework.GlobalGenerator>();

            bool started = StandInDriver.RunUntil(LuaStarted, MaxFrames);
            if (started)
            {
                Console.WriteLine("Started: GameManager.OnInitOK ran after " + Time.frameCount + " frames.");
                return 0;
            }
            Console.WriteLine("Not started: " + (Application.quitRequested ? "the game quit" : "GameManager.OnInitOK did not run within " + MaxFrames + " frames") + ".");
            return 1;
        }

        // Lua has started and its GameManager.OnInitOK has recorded that it ran.
        public static bool LuaStarted()
        {
            if (!LuaBehaviour.initialize || LuaScriptMgr.Instance == null)
                return false;
            object[] r = LuaScriptMgr.Instance.DoString("return GameManager ~= nil and GameManager.initOK == true");
            return r != null && r.Length > 0 && r[0] is bool && (bool)r[0];
        }
    }
}
