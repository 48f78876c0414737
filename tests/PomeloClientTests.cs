/*
 * These tests have Lua drive PomeloClientManager, through the global pomelo handed to it in the
 * constructor, against a local PomeloTestServer or a port where nothing listens. The constructor
 * gives a fresh Lua state a GameObject carrying Dispatcher and DispatcherEx, plus the manager
 * registered through AppFacade. Lua callbacks write their results into the global log table. The
 * tests poll log with Lua(...) while RealTime.RunUntil pumps frames, since answers reach Lua
 * functions only as frames run. InitShippedProtos must fill ProtoManager before the server is
 * built, because the server takes its dictionary and proto tables from there.
 */
using System;
using System.IO;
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
        /// <summary>
        /// These routes are spliced into the Lua text and compared with the route the server
        /// records for the notice.
        /// </summary>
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
            // The manager is registered under this name with AppFacade, then passed into Lua as
            // pomelo.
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
            // The entry request and its answer go as protobuf, the notice as JSON.
            InitShippedProtos();

            // The server is built from ProtoManager.dict, so InitShippedProtos has to run before
            // this line.
            using (PomeloTestServer server = new PomeloTestServer(ProtoManager.dict))
            {
                // The server is given the same client and server proto tables the client uses, so
                // it can decode the protobuf request and encode the protobuf answer.
                server.ClientProtos = ProtoManager.clientProtos;
                server.ServerProtos = ProtoManager.serverProtos;
                string token = null;
                // The handler records the token, so the test can confirm the non-ASCII text
                // arrived unchanged. Its answer holds code 200 and a nested player object for Lua
                // to read.
                server.RequestHandler = (route, body) =>
                {
                    token = (string)body["token"];
                    return new JsonObject { { "code", 200 }, { "player", new JsonObject { { "uid", 7 }, { "name", "Zoë" } } } };
                };
                ((LuaFunction)mgr.DoString("return function(port, body) _G.port = port; _G.body = body end")[0])
                    .Call(server.Port, new JsonObject());

                // Text that is not ASCII crosses the bridge both ways unchanged.
                mgr.DoString(@"
                    body.token = '张三'
                    client = pomelo:NewClient('127.0.0.1:' .. port, true, function(code)
                        log.newClient = code
                        pomelo:SetMainClient(client)
                        pomelo:InitProtos(client, true)
                        pomelo:Connect(client, function(answer)
                            log.handshake = answer
                            pomelo:RegisterNetEvent(client, 'onChat', function(msg) log.push = msg end)
                            pomelo:Request('" + Entry + @"', body, function(resp)
                                log.response, log.code, log.name = resp, resp.code, resp.player.name
                                log.nameIsZoe = resp.player.name == 'Zoë'
                            end)
                            pomelo:Notify(client, '" + Notice + @"', body)
                        end)
                    end)");

                // The Lua chain runs NewClient, then Connect, then Request, each inside the
                // previous callback. The wait therefore ends only once the response has reached
                // Lua and the server counts one ready client.
                Assert.True(RealTime.RunUntil(() => Lua("log.response") != null && server.ReadyClients == 1));
                // Numbers read back from Lua are doubles, so 200 shows as 200.0. The handshake
                // answer is a JsonObject whose code reads as 200L.
                Assert.Equal(200.0, Lua("log.newClient"));
                Assert.Equal(200L, ((JsonObject)Lua("log.handshake"))["code"]);
                Assert.Equal("张三", token);
                // Lua reads the answer's fields, nested ones too.
                Assert.Equal(200.0, Lua("log.code"));
                Assert.Equal(true, Lua("log.nameIsZoe"));
                Assert.Equal("Zoë", Lua("log.name"));
                // A notice has no answer to wait for in Lua, so the test thread spins on the
                // server's record for up to 5 s instead of running frames.
                Assert.True(SpinWait.SpinUntil(() => server.Notifies.Count == 1, 5000));
                Assert.Equal(Notice, server.Notifies[0].Key);
                Assert.Equal("张三", server.Notifies[0].Value["token"]);

                // The push goes to every connected client and reaches Lua through the onChat
                // handler registered after the handshake.
                server.PushToAll("onChat", new JsonObject { { "from", "Ann" }, { "content", "hello" } });
                Assert.True(RealTime.RunUntil(() => Lua("log.push") != null));
                Assert.Equal("hello", ((JsonObject)Lua("log.push"))["content"]);

                mgr.DoString("pomelo:Disconnect(client)");
                // The client reports the socket closed as soon as Disconnect returns. The server
                // notices later, so it is polled.
                Assert.False(pomelo.pomeloClient.IsSocketConnected);
                Assert.True(SpinWait.SpinUntil(() => server.ReadyClients == 0, 5000));
            }
        }

        [Fact]
        public void J15_NewClientAnswers400WhenNothingListens()
        {
            // Binding port 0 and then stopping yields a port with nothing listening, used as the
            // dead address.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // Two clients made in a row, to a live port and then to the dead one: each gets its own answer.
            TcpListener live = new TcpListener(IPAddress.Loopback, 0);
            live.Start();
            int livePort = ((IPEndPoint)live.LocalEndpoint).Port;
            try
            {
                // Both clients are created in one Lua chunk, the live one first. Each callback
                // writes its own log field, so the two answers can't overwrite each other.
                mgr.DoString("pomelo:NewClient('127.0.0.1:" + livePort + "', true, function(code) log.live = code end) " +
                    "pomelo:NewClient('127.0.0.1:" + port + "', true, function(code) log.newClient = code end)");
                Assert.True(RealTime.RunUntil(() => Lua("log.newClient") != null && Lua("log.live") != null));
                Assert.Equal(200.0, Lua("log.live"));
                // 400 is the answer NewClient gives when the connection can't be made.
                Assert.Equal(400.0, Lua("log.newClient"));
            }
            finally
            {
                live.Stop();
            }
        }

        // The shipped protos, as ResourceManager.LoadProtos hands them over.
        internal static void InitShippedProtos()
        {
            // The three files are clientProtos, serverProtos and dictionary, each a .json file
            // under Config/proto in the data path.
            string dir = Path.Combine(Application.dataPath, "Config", "proto");
            Func<string, object> read = name => SimpleJson.SimpleJson.DeserializeObject(File.ReadAllText(Path.Combine(dir, name + ".json")));
            ProtoManager.InitOrignalProtos((JsonObject)read("clientProtos"), (JsonObject)read("serverProtos"), (JsonArray)read("dictionary"));
        }

        object Lua(string expression)
        {
            // Prefixing "return" makes the expression's first value come back. An unset field
            // returns null, which the polling conditions test for.
            return mgr.DoString("return " + expression)[0];
        }
    }
}
