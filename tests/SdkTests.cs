/*
 * Drives the game's platform SDK wrappers from Lua and checks what reaches Lua and the log:
 * third-party init, login, quit and logout, the partner SDK's logout callback, purchases,
 * analytics, local notifications, the web view, voice chat and Game Center. The constructor resets
 * StandInDriver and starts a fresh LuaScriptMgr, and Dispose undoes both. Dispose also clears the
 * static LuaFunctionHelper.Logout that J57 sets from Lua. Tests whose callbacks arrive later
 * advance time with StandInDriver.RunFrames before reading Lua globals.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J57-J63: the platform SDKs over stand-ins that answer failure; the tests assert the game's own handling.
    public class SdkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own Lua state.
        /// </summary>
        readonly LuaScriptMgr lua;

        public SdkTests()
        {
            // Reset comes before the Lua state starts, so nothing left over from an earlier test
            // is seen during start-up.
            StandInDriver.Reset();
            lua = new LuaScriptMgr();
            lua.Start();
        }

        public void Dispose()
        {
            // Cleared before the Lua state is destroyed, so the static does not keep a function
            // from a dead state.
            LuaFunctionHelper.Logout = null;
            lua.Destroy();
            StandInDriver.Reset();
        }

        [Fact]
        public void J57_EditorSdkInitSucceedsLoginAndQuitFailAndSdkLogoutReachesLua()
        {
            // Each callback turns its arguments into a string in got, so the return shows what
            // already arrived. Lua's .. raises an error on nil, so the login line also proves that
            // sid and token came back as strings. got.logout stays nil because that callback never
            // runs.
            object[] r = lua.DoString(@"
                local got = {}
                ThirdPartyManager.OnGameBegin(function(ok, channel) got.init = tostring(ok) .. ':' .. tostring(channel) end)
                ThirdPartyManager.Login(function(ok, sid, token, sdk) got.login = tostring(ok) .. ':' .. sid .. ':' .. token .. ':' .. sdk end)
                ThirdPartyManager.Quit(function(handled, ok) got.quit = tostring(handled) .. ':' .. tostring(ok) end)
                ThirdPartyManager.Logout(function(ok) got.logout = true end)
                ThirdPartyManager.SetGameRoleData({ roleId = 'r1', roleLevel = 12 })
                LuaFunctionHelper.Logout = function() loggedOut = true end
                return got.init, got.login, got.quit, got.logout");
            // Init reports success with a nil channel.
            Assert.Equal("true:nil", r[0]);
            // Login fails with an empty sid, an empty token and sdk 0, which concatenate to
            // false:::0.
            Assert.Equal("false:::0", r[1]);
            // Quit is neither handled nor successful.
            Assert.Equal("false:false", r[2]);
            Assert.Null(r[3]);

            // The partner SDK's native side reports a logout: the game tells Lua; a failed one is ignored.
            JapanCallbackMessage receiver = new GameObject("Main Camera").AddComponent<JapanCallbackMessage>();
            // Code 1 is not taken as success, so Lua's loggedOut stays nil.
            receiver.OnGameSdkCallback("{\"callbackType\":\"Logout\",\"code\":1}");
            Assert.Null(lua.DoString("return loggedOut")[0]);
            // The constant is concatenated into the JSON, so this message matches whatever value
            // SUCCESS has.
            receiver.OnGameSdkCallback("{\"callbackType\":\"Logout\",\"code\":" + JapanStatusCode.SUCCESS + "}");
            Assert.Equal(true, lua.DoString("return loggedOut")[0]);
        }

        [Fact]
        public void J58_LuaPurchaseIsReportedUnpaid()
        {
            PaymentManager payment = new GameObject("PaymentManager").AddComponent<PaymentManager>();
            lua.DoString(@"
                function buy(pm)
                    PaymentManager.BuyProduct(pm, { orderId = 'o-1', buyCount = 1, totalPrice = '6.00', productName = 'gems' },
                        function(ok, sn, price, extra) result = { ok = ok, sn = sn, n = select('#', ok, sn, price, extra) } end)
                end");
            // The result is read straight after Call, so the callback has to run before BuyProduct
            // returns.
            lua.GetLuaFunction("buy").Call(payment);
            object[] r = lua.DoString("return result.ok, result.sn");
            Assert.Equal(false, r[0]);
            // No serial number comes back for an unpaid order.
            Assert.Null(r[1]);
        }

        [Fact]
        public void J59_AnalyticsCallsFromLuaAreLoggedWithWhatTheyWereGiven()
        {
            List<string> logs = new List<string>();
            // Only lines that start with [DataTrack] are kept, so other log output cannot change
            // the list.
            Application.LogCallback onLog = (condition, stack, type) => { if (condition.StartsWith("[DataTrack]")) logs.Add(condition); };
            Application.logMessageReceived += onLog;
            try
            {
                lua.DoString("DataTrackHelper.ProfileSignIn('acc-1') DataTrackHelper.SetUserLevel(12) DataTrackHelper.EventBegin('boss')");
                lua.DoString("DataTrackHelper.EventEnd('boss', 'k-1') DataTrackHelper.Pay(6.5, 60, 0) DataTrackHelper.Event('shop', 'gems') DataTrackHelper.ProfileSignOff()");
            }
            finally
            {
                // Removed in finally, so the handler does not outlive the test if a Lua call
                // throws.
                Application.logMessageReceived -= onLog;
            }
            // Entries keep call order across both DoString calls, and numbers print as they were
            // passed: 12, 6.5, 60, 0.
            Assert.Equal(new[] {
                "[DataTrack] ProfileSignIn(acc-1)", "[DataTrack] SetUserLevel(12)", "[DataTrack] EventBegin(boss)",
                "[DataTrack] EventEnd(boss, k-1)", "[DataTrack] Pay(6.5, 60, 0)",
                "[DataTrack] Event(shop, gems)", "[DataTrack] ProfileSignOff()" }, logs);
        }

        [Fact]
        public void J60_StoredNotificationsAreScheduledWhenTheGamePausesAndDroppedOnReturn()
        {
            PushNotificationManager push = new GameObject("PushNotificationManager").AddComponent<PushNotificationManager>();
            DateTime daily = DateTime.Now.AddHours(1);
            DateTime weekly = DateTime.Now.AddDays(2).AddHours(1);
            // The method name is used with the spelling the component declares.
            lua.DoString("function add(pm, row) pm:AddLocalNotificatoin(row) end");
            LuaFunction add = lua.GetLuaFunction("add");
            // Row 1 repeats daily with weekday -1. Row 2 does not repeat and carries its date's
            // weekday.
            add.Call(push, Row(1, daily, true, -1));
            add.Call(push, Row(2, weekly, false, (int)weekly.DayOfWeek));

            long delay, repeat;
            // Adding a row only stores it, and nothing is scheduled until the game pauses.
            Assert.False(LocalNotification.GetScheduled(1, out delay, out repeat));
            StandInDriver.SendApplicationPause(true);
            Assert.True(LocalNotification.GetScheduled(1, out delay, out repeat));
            // 3600 seconds is the one hour set above. The ±2 covers the clock moving on, since Row
            // passes only whole hour, minute and second.
            Assert.InRange(delay, 3600 - 2, 3600 + 2);
            // A repeating row repeats every 86400 seconds, one day.
            Assert.Equal(86400, repeat);
            Assert.True(LocalNotification.GetScheduled(2, out delay, out repeat));
            // Two days and one hour is 2 * 86400 + 3600 = 176400 seconds. The repeat is 0 because
            // isRepeat is false, even though a weekday is set.
            Assert.InRange(delay, 2 * 86400 + 3600 - 2, 2 * 86400 + 3600 + 2);
            Assert.Equal(0, repeat);

            StandInDriver.SendApplicationPause(false);
            // Resuming cancels what the pause scheduled, while the rows stay stored.
            Assert.False(LocalNotification.GetScheduled(1, out delay, out repeat));
            Assert.False(LocalNotification.GetScheduled(2, out delay, out repeat));
            lua.DoString("function clear(pm) pm:ClearLocalNotificatoins() end");
            lua.GetLuaFunction("clear").Call(push);
            // After ClearLocalNotificatoins, a new pause schedules nothing, which shows the stored
            // rows are gone.
            StandInDriver.SendApplicationPause(true);
            Assert.False(LocalNotification.GetScheduled(1, out delay, out repeat));
        }

        /// <summary>
        /// Only the time of day and a weekday go into the table, with no date. Its eight fields
        /// match the hash size given to NewTable.
        /// </summary>
        LuaTable Row(int id, DateTime at, bool repeat, int weekday)
        {
            LuaTable t = lua.lua.NewTable(0, 8);
            t["id"] = id;
            t["title"] = "Stamina";
            t["message"] = "Your stamina is full";
            t["hour"] = at.Hour;
            t["minute"] = at.Minute;
            t["second"] = at.Second;
            t["isRepeat"] = repeat;
            t["weekday"] = weekday;
            return t;
        }

        [Fact]
        public void J61_WebViewLoadFailureReachesLuaAndHidingDropsTheCallback()
        {
            // No UniWebView object exists after the reset, so Init creates one and attaches the
            // manager's handlers. Instance is set by Awake during AddComponent.
            new GameObject("UniWebViewManager").AddComponent<UniWebViewManager>().Init();
            // The page is opened hidden with a callback. The load is expected to fail, so
            // OnLoadComplete does not show the view but still calls Lua.
            lua.DoString(@"
                calls = 0
                local web = UniWebViewManager.Instance
                web:OpenWebView('http://127.0.0.1:1/notice.html', false, function(ok, err) calls = calls + 1; okay = ok; reason = err end)");
            StandInDriver.RunFrames(2);
            object[] r = lua.DoString("return calls, okay, reason");
            // Lua numbers come back to C# as double.
            Assert.Equal(1.0, (double)r[0]);
            Assert.Equal(false, r[1]);
            Assert.False(string.IsNullOrEmpty((string)r[2]));

            // Reopening without a callback keeps the earlier one; hiding drops it.
            lua.DoString("UniWebViewManager.Instance:OpenWebView('http://127.0.0.1:1/a.html', true)");
            StandInDriver.RunFrames(2);
            // No callback is passed, so the first one stays registered and counts this load too.
            Assert.Equal(2.0, (double)lua.DoString("return calls")[0]);
            // HideWebView clears the stored callback before the next load, so that load reaches no
            // Lua function.
            lua.DoString("UniWebViewManager.Instance:HideWebView() UniWebViewManager.Instance:OpenWebView('http://127.0.0.1:1/b.html', true)");
            StandInDriver.RunFrames(2);
            Assert.Equal(2.0, (double)lua.DoString("return calls")[0]);

            // After the page closes the view (the plugin asks the manager), a second Init serves it again.
            UniWebView view = GameObject.Find("UniWebView").GetComponent<UniWebView>();
            // OnWebViewShouldClose is private, so it is reached by reflection. It returns true
            // only for the managed view and then sets _webView to null.
            System.Reflection.MethodInfo shouldClose = typeof(UniWebViewManager).GetMethod("OnWebViewShouldClose", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True((bool)shouldClose.Invoke(UniWebViewManager.Instance, new object[] { view }));
            // Init finds the existing UniWebView component and does not add handlers again, so the
            // ones from the first Init still deliver events.
            UniWebViewManager.Instance.Init();
            // The callback ignores its arguments, so reaching 3 shows only that load completion
            // still reaches the manager after the re-Init.
            lua.DoString("UniWebViewManager.Instance:OpenWebView('http://127.0.0.1:1/c.html', true, function() calls = calls + 1 end)");
            StandInDriver.RunFrames(2);
            Assert.Equal(3.0, (double)lua.DoString("return calls")[0]);
        }

        [Fact]
        public void J62_VoiceRequestsReachLuaAsFailedReplies()
        {
            RealTimeVoiceManager voice = new GameObject("RealTimeVoiceManager").AddComponent<RealTimeVoiceManager>();
            lua.DoString(@"
                function run(vm)
                    vm:Init(0, function() inited = true end)
                    vm:Login('seq-1', function(reply) login = reply.result end)
                    vm:ChatMic(true, 'team', function(reply) mic = reply.result end)
                    vm:SetPausePlayRealAudio(true)
                    return vm:IsPausePlayRealAudio()
                end");
            // IsPausePlayRealAudio returns the value just set by SetPausePlayRealAudio(true).
            object[] r = lua.GetLuaFunction("run").Call(voice);
            Assert.Equal(true, r[0]);
            // The Init callback still runs.
            Assert.Equal(true, lua.DoString("return inited")[0]);
            // Lua reads each reply's result: not 0, a failure.
            Assert.All(lua.DoString("return login, mic"), result => Assert.NotEqual(0.0, Assert.IsType<double>(result)));
        }

        [Fact]
        public void J63_GameCenterAuthenticationFailureReachesLua()
        {
            GameCenterManager gameCenter = new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
            lua.DoString(@"
                function auth(gc)
                    gc:Authenticate(function(ok, user) authed = ok; gotUser = user ~= nil end)
                end");
            lua.GetLuaFunction("auth").Call(gameCenter);
            // Authentication answers on a later frame, so two frames are run before Lua's globals
            // are read.
            StandInDriver.RunFrames(2);
            Assert.Equal(false, lua.DoString("return authed")[0]);
            // Authentication fails, yet a user object is still passed to Lua.
            Assert.Equal(true, lua.DoString("return gotUser")[0]);
        }
    }
}
