using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J12: the event bus between C# and Lua.
    public class MessengerTests
    {
        [Fact]
        public void LuaListenerHearsTheGamesBroadcastUntilRemoved()
        {
            StandInDriver.Reset();
            // The Lua state is made per test and destroyed in the finally block, so a failed
            // assert doesn't leave it running.
            LuaScriptMgr lua = new LuaScriptMgr();
            lua.Start();
            try
            {
                // Lua subscribes; PomeloClientManager broadcasts the engine's pause to C# and Lua alike.
                lua.DoString(@"
                    got = {}
                    function onPause(paused) got[#got + 1] = tostring(paused) end
                    MessengerLuaHelper.AddListener('OnApplicationPause', 1, onPause)");
                // The manager is created after Lua has subscribed. Its handling of the engine's
                // pause is what broadcasts the event.
                new GameObject("PomeloClientManager").AddComponent<PomeloClientManager>();
                StandInDriver.SendApplicationPause(true);
                lua.DoString("MessengerLuaHelper.RemoveListener('OnApplicationPause', onPause)");
                // This second pause comes after removal, so got holds only the first value,
                // "true".
                StandInDriver.SendApplicationPause(false);
                Assert.Equal("true", lua.DoString("return table.concat(got, ',')")[0]);
            }
            finally
            {
                lua.Destroy();
                StandInDriver.Reset();
            }
        }

        [Fact]
        public void ObjectBroadcastReachesTypedListenersAndTypedReachesObject()
        {
            // Lua broadcasts object arguments (numbers as double) and listens with object parameters.
            int gotInt = 0;
            object gotObject = null;
            Callback<int> typed = (i) => gotInt = i;
            Callback<object> untyped = (o) => gotObject = o;
            Messenger.AddListener<int>("Test.Mixed", typed);
            Messenger.AddListener<object>("Test.Mixed", untyped);
            // Lua numbers arrive as double, so 3.0 is broadcast as an object. The int listener
            // still receives 3, while the object listener keeps 3.0.
            MessengerLuaHelper.Broadcast("Test.Mixed", (object)3.0);
            Assert.Equal(3, gotInt);
            Assert.Equal(3.0, gotObject);
            Messenger.Broadcast<int>("Test.Mixed", 7);
            Assert.Equal(7, gotInt);
            // The object listener gets the boxed int 7, not a double, when the broadcast is typed.
            Assert.Equal(7, gotObject);
            Messenger.RemoveListener<int>("Test.Mixed", typed);
            Messenger.RemoveListener<object>("Test.Mixed", untyped);
        }

        [Fact]
        public void WrongSignatureIsSkippedWithAnErrorAndNoListenerIsNoError()
        {
            List<string> errors = new List<string>();
            // Only Error-level log lines are counted. Other levels are ignored.
            Application.LogCallback onLog = (condition, stack, type) => { if (type == LogType.Error) errors.Add(condition); };
            Application.logMessageReceived += onLog;
            try
            {
                bool reached = false;
                Callback<GameObject, bool> wrong = (go, b) => { };
                Callback<GameObject> right = (go) => reached = true;
                Messenger.AddListener<GameObject, bool>("Test.Sig", wrong);
                Messenger.AddListener<GameObject>("Test.Sig", right);
                // With one GameObject argument, the two-parameter listener can't match and yields
                // one error, and the one-parameter listener still runs.
                Messenger.Broadcast<GameObject>("Test.Sig", null);
                Assert.True(reached);
                Assert.Single(errors);
                Messenger.RemoveListener<GameObject, bool>("Test.Sig", wrong);
                Messenger.RemoveListener<GameObject>("Test.Sig", right);

                // No listener is registered for this event, so the error count must stay at one.
                Messenger.Broadcast<string>("Test.Nobody", "x");
                Assert.Single(errors);
            }
            finally
            {
                // The log hook is removed in finally so it can't collect errors from later tests.
                Application.logMessageReceived -= onLog;
            }
        }
    }
}
