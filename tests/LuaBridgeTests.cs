using System;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J10 (Lua calls C# through the Wraps) and J11 (C# calls Lua), on the bridge over KeraLua.
    public class LuaBridgeTests : IDisposable
    {
        readonly LuaScriptMgr mgr;

        public LuaBridgeTests()
        {
            StandInDriver.Reset();
            mgr = new LuaScriptMgr();
            mgr.Start();
        }

        public void Dispose()
        {
            LuaFunctionHelper.GetSelfPlayerID = null;
            LuaFunctionHelper.GetWeaponClassType = null;
            mgr.Destroy();
            StandInDriver.Reset();
        }

        [Fact]
        public void J10_LuaCallsWrappedStaticMethodsAndFields()
        {
            GameObject go = new GameObject("fx");
            AutoDeactive ad = go.AddComponent<AutoDeactive>();
            ((LuaFunction)mgr.DoString("return function(v) ad = v end")[0]).Call(ad);

            object[] r = mgr.DoString(@"
                local parts = LuaTimeHelper.TimeSpanLua(90061)        -- static method
                local before = ad.delay                                -- field read
                ad.delay = 2.5                                         -- field write
                local q = QueueHelper.Create(2)
                QueueHelper.Enqueue(q, 'a'); QueueHelper.Enqueue(q, 'b'); QueueHelper.Enqueue(q, 'c')
                LuaFunctionHelper.GetSelfPlayerID = function() return 'p' .. QueueHelper.Dequeue(q) end
                return table.concat(parts, ':'), before, ad.delay, LuaFunctionHelper.GetSelfPlayerID ~= nil");

            Assert.Equal("01:01:01:01", r[0]);
            Assert.Equal(1.0, (double)r[1]);
            Assert.Equal(2.5, (double)r[2]);
            Assert.Equal(true, r[3]);
            Assert.Equal(2.5f, ad.delay);
            // The Lua function stored in the wrapped field is a C# delegate now; the queue kept the last two.
            Assert.Equal("pb", LuaFunctionHelper.GetSelfPlayerID());
            // The same object comes back as the same userdata, and the enum table reads values.
            object[] same = mgr.DoString("return ad == _G.ad, GamePage.PAGE_MAIN == GamePage.IntToEnum(1)");
            Assert.Equal(true, same[0]);
            Assert.Equal(true, same[1]);
        }

        [Fact]
        public void J11_GameCallsLuaHookWithArgumentsAndResults()
        {
            // Lua sets the hook; PlayerData asks it for a slot's weapon class, handing over the player's table.
            mgr.DoString("LuaFunctionHelper.GetWeaponClassType = function(slot, info) return info['slot' .. slot] end");
            LuaTable t = mgr.lua.NewTable(0, 1);
            t["slot2"] = 3;
            PlayerData data = new PlayerData();
            data.SetLuaData(t);

            IntPtr L = mgr.lua.L;
            int top = LuaDLL.lua_gettop(L);
            Assert.Equal(3, data.GetWeaponClassType(2));
            // A nil answer is the game's 0.
            Assert.Equal(0, data.GetWeaponClassType(1));
            Assert.Equal(top, LuaDLL.lua_gettop(L));
        }

        [Fact]
        public void WrongArgumentTypeRaisesLuaErrorThatReachesCSharp()
        {
            // Inside Lua the error is catchable with its message.
            object[] r = mgr.DoString("local ok, err = pcall(LuaTimeHelper.TimeSpanLua, 'abc') return ok, err");
            Assert.Equal(false, r[0]);
            Assert.Contains("number expected, got string", (string)r[1]);

            // Uncaught, it reaches C# as a LuaScriptException with the message and a traceback.
            LuaScriptException e = Assert.Throws<LuaScriptException>(() => mgr.DoString("QueueHelper.Enqueue('not a queue', 1)"));
            Assert.Contains("CustomQueue expected, got string", e.Message);
            Assert.Contains("stack traceback", e.Message);

            // A C# exception inside a binding (a bad cast on self) becomes a Lua error too.
            e = Assert.Throws<LuaScriptException>(() => mgr.DoString("AutoDeactive.Reset(QueueHelper.Create(1), 2)"));
            Assert.Contains("InvalidCastException", e.Message);
        }

        [Fact]
        public void ObjectsWithoutAWrapAreReachedByReflectionAndWrappedOnesAreNot()
        {
            GameObject go = new GameObject("door");
            SimpleJson.JsonObject answer = new SimpleJson.JsonObject { { "code", 200 } };
            ((LuaFunction)mgr.DoString("return function(g, a, d) go, answer, ad = g, a, d end")[0])
                .Call(go, answer, go.AddComponent<AutoDeactive>());

            // Properties, methods (the overload by its arguments) and a dictionary's entries, read and written.
            object[] r = mgr.DoString(@"
                go.name = go.name .. '2'
                go:SetActive(false)
                answer.code = answer.code + 1
                return go.activeSelf, go:CompareTag('Untagged'), answer.missing");
            Assert.Equal(new object[] { false, true, null }, r);
            Assert.Equal("door2", go.name);
            Assert.Equal(201.0, answer["code"]);

            // Unknown members are errors to write; a wrapped type shows only what its Wrap binds.
            LuaScriptException e = Assert.Throws<LuaScriptException>(() => mgr.DoString("go.nothing = 1"));
            Assert.Contains("does not exist", e.Message);
            e = Assert.Throws<LuaScriptException>(() => mgr.DoString("go:SetActive('yes')"));
            Assert.Contains("no overload of GameObject.SetActive", e.Message);
            Assert.Null(mgr.DoString("return ad.gameObject")[0]);
        }
    }
}
