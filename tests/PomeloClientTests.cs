using System.Net.Sockets;
using System.Threading;
using Pomelo.DotNetClient;
using SimpleJson;
using Xunit;

namespace Game.Tests
{
    // The Pomelo client against the stand-in server on 127.0.0.1: connect and handshake, a request
    // answered by the server's handler, and a push delivered to the handler registered for its route.
    public class PomeloClientTests
    {
        [Fact]
        public void ConnectRequestAndPush()
        {
            var dict = new JsonObject { { "connector.entryHandler.entry", 1 } };
            using (var server = new PomeloTestServer(1, dict))
            {
                server.RequestHandler = (route, body) => new JsonObject { { "code", 200 }, { "route", route }, { "echo", body } };

                var connected = new ManualResetEventSlim();
                var client = new PomeloClient("127.0.0.1", server.Port, ProtocolType.Tcp, ir => connected.Set());
                Assert.True(connected.Wait(5000));
                Assert.True(client.IsSocketConnected);

                client.initProtos(new JsonObject(), new JsonObject(), new JsonObject());
                var handshaken = new ManualResetEventSlim();
                JsonObject handshake = null;
                client.connect((answer, msgID) => { handshake = answer; handshaken.Set(); });
                Assert.True(handshaken.Wait(5000));
                Assert.Equal(200, System.Convert.ToInt32(handshake["code"]));
                Assert.Equal("unity-socket", ((JsonObject)server.LastHandshake["sys"])["type"]);

                var answered = new ManualResetEventSlim();
                JsonObject response = null;
                client.request("connector.entryHandler.entry", new JsonObject { { "name", "Ann \"A\" é" }, { "level", 7 } },
                    (data, msgID) => { response = data; answered.Set(); });
                Assert.True(answered.Wait(5000));
                Assert.Equal(200L, response["code"]);
                Assert.Equal("connector.entryHandler.entry", response["route"]);
                JsonObject echo = (JsonObject)response["echo"];
                Assert.Equal("Ann \"A\" é", echo["name"]);
                Assert.Equal(7L, echo["level"]);
                // The route went out as its dictionary code.
                Assert.Equal(1, server.CompressedRoutesReceived);

                var pushed = new ManualResetEventSlim();
                JsonObject push = null;
                uint pushId = 0;
                client.on("onChat", 1, (data, msgID) => { push = data; pushId = msgID; pushed.Set(); });
                Assert.True(SpinWait.SpinUntil(() => server.ReadyClients == 1, 5000));
                server.PushToAll("onChat", new JsonObject { { "text", "hello" }, { "msgID", 42 } });
                Assert.True(pushed.Wait(5000));
                Assert.Equal("hello", push["text"]);
                Assert.Equal(42u, pushId);

                client.disconnect();
                Assert.False(client.IsSocketConnected);
            }
        }
    }
}
