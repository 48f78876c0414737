using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using LuaInterface;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J15: Lua drives PomeloClientManager (the facade's manager on "GameManager") through its Wrap;
    // answers come back to Lua functions through Dispatcher / DispatcherEx in frames.
    public class PomeloClientTests : IDisposable
    {
        const string Entry = "connector.entryHandler.entry";
        const string Notice = "connector.entryHandler.notice";

        readonly LuaScriptMgr mgr;
        readonly PomeloClientManager pomelo;

        public PomeloClientTests()
        {
            StandInDriver.Reset();
            mgr = new LuaScriptMgr();
            mgr.Start();
            GameObject go = new GameObject("GameManager");
            go.AddComponent<Dispatcher>();
            go.AddComponent<DispatcherEx>();
            pomelo = AppFacade.Instance.AddManager<PomeloClientManager>("PomeloClientManager");
            ((LuaFunction)mgr.DoString("return function(m) pomelo = m; log = {} end")[0]).Call(pomelo);
        }

        public void Dispose()
        {
            mgr.Destroy();
            StandInDriver.Reset();
        }

        [Fact]
        public void J15_LuaConnectsRequestsNotifiesGetsPushAndDisconnects()
        {
            // As ResourceManager.LoadProtos does: no protos, so bodies are JSON; the dictionary numbers
            // the two routes 1 and 2.
            ProtoManager.InitOrignalProtos(new JsonObject(), new JsonObject(), new JsonArray { Entry, Notice });
            JsonObject dict = ProtoManager.dict;

            using (PomeloTestServer server = new PomeloTestServer(dict))
            {
                server.RequestHandler = (route, body) => new JsonObject { { "code", 200 }, { "route", route }, { "echo", body } };
                ((LuaFunction)mgr.DoString("return function(port, body) _G.port = port; _G.body = body end")[0])
                    .Call(server.Port, new JsonObject { { "name", "Ann" } });

                mgr.DoString(@"
                    client = pomelo:NewClient('127.0.0.1:' .. port, true, function(code)
                        log.newClient = code
                        pomelo:SetMainClient(client)
                        pomelo:InitProtos(client, true)
                        pomelo:Connect(client, function(answer)
                            log.handshake = answer
                            pomelo:RegisterNetEvent(client, 'onChat', function(msg) log.push = msg end)
                            pomelo:Request('" + Entry + @"', body, function(resp)
                                log.response, log.code, log.echoName = resp, resp.code, resp.echo.name
                            end)
                            pomelo:Notify(client, '" + Notice + @"', body)
                        end)
                    end)");

                Assert.True(RealTime.RunUntil(() => Lua("log.response") != null && server.ReadyClients == 1));
                Assert.Equal(200.0, Lua("log.newClient"));
                Assert.Equal(200L, ((JsonObject)Lua("log.handshake"))["code"]);
                // Lua reads the answer's fields, nested ones too.
                Assert.Equal(200.0, Lua("log.code"));
                Assert.Equal("Ann", Lua("log.echoName"));
                Assert.Equal(Entry, ((JsonObject)Lua("log.response"))["route"]);
                Assert.True(SpinWait.SpinUntil(() => server.Notifies.Count == 1, 5000));
                Assert.Equal(Notice, server.Notifies[0].Key);
                // Both routes went out as codes from ProtoManager's dictionary (the handshake sends none).
                Assert.Equal(2, server.CompressedRoutesReceived);

                server.PushToAll("onChat", new JsonObject { { "text", "hello" } });
                Assert.True(RealTime.RunUntil(() => Lua("log.push") != null));
                Assert.Equal("hello", ((JsonObject)Lua("log.push"))["text"]);

                mgr.DoString("pomelo:Disconnect(client)");
                Assert.False(pomelo.pomeloClient.IsSocketConnected);
                Assert.True(SpinWait.SpinUntil(() => server.ReadyClients == 0, 5000));
            }
        }

        [Fact]
        public void J15_NewClientAnswers400WhenNothingListens()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            mgr.DoString("pomelo:NewClient('127.0.0.1:" + port + "', true, function(code) log.newClient = code end)");
            Assert.True(RealTime.RunUntil(() => Lua("log.newClient") != null));
            Assert.Equal(400.0, Lua("log.newClient"));
        }

        object Lua(string expression)
        {
            return mgr.DoString("return " + expression)[0];
        }
    }
}
