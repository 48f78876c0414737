// Stand-in for the game server, built into the tests only: a plain Pomelo game server on 127.0.0.1 (handshake, heartbeat, JSON requests answered by a handler, notifies, pushes), its own encoding written apart from the client's; bodies of routes with a client or server proto are read or written through the Pomelo stand-in's Protobuf.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;

namespace Game.Tests
{
    /// <summary>
    /// Listens over TCP on 127.0.0.1 at a free port. Bodies are JSON unless the route has a proto;
    /// routes may come as codes from Dict, which the client must already hold (the handshake sends
    /// no dict and asks for no heartbeat). Request answers come from RequestHandler (route, body)
    /// and echo the body when it is null.
    /// </summary>
    public sealed class PomeloTestServer : IDisposable
    {
        private const int Handshake = 1, HandshakeAck = 2, Heartbeat = 3, Data = 4;
        private const int Request = 0, Notify = 1, Response = 2, Push = 3;

        private readonly TcpListener _listener;
        private readonly List<Client> _clients = new List<Client>();
        private readonly Thread _acceptThread;
        private volatile bool _stopped;

        public PomeloTestServer(JsonObject dict)
        {
            Dict = dict ?? new JsonObject();
            Notifies = new List<KeyValuePair<string, JsonObject>>();
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "PomeloTestServer accept" };
            _acceptThread.Start();
        }

        public int Port { get; private set; }

        /// <summary>
        /// Route to code, for routes that come compressed.
        /// </summary>
        public JsonObject Dict { get; private set; }

        public Func<string, JsonObject, JsonObject> RequestHandler { get; set; }

        /// <summary>
        /// The server protos as ProtoManager parses them: an answer or push whose route has one is
        /// encoded by it, as a Pomelo server with protobuf on sends it.
        /// </summary>
        public JsonObject ServerProtos { get; set; }

        /// <summary>
        /// The client protos as ProtoManager parses them: a request or notify whose route has one
        /// is decoded by it.
        /// </summary>
        public JsonObject ClientProtos { get; set; }

        /// <summary>
        /// Clients that finished the handshake (sent the ack).
        /// </summary>
        public int ReadyClients
        {
            get { lock (_clients) { return _clients.FindAll(c => c.Ready).Count; } }
        }

        /// <summary>
        /// Routes that came with compressed codes.
        /// </summary>
        public int CompressedRoutesReceived { get; private set; }

        public List<KeyValuePair<string, JsonObject>> Notifies { get; private set; }

        /// <summary>
        /// Sends a push to every client that finished the handshake.
        /// </summary>
        public void PushToAll(string route, JsonObject msg)
        {
            List<Client> ready;
            lock (_clients)
            {
                ready = _clients.FindAll(c => c.Ready);
            }
            foreach (Client client in ready)
            {
                client.Send(Data, EncodeMessage(Push, 0, route, msg));
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
            lock (_clients)
            {
                foreach (Client client in _clients)
                {
                    client.Socket.Close();
                }
                _clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                Socket socket;
                try
                {
                    socket = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                Client client = new Client(socket);
                lock (_clients)
                {
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "PomeloTestServer client" }.Start();
            }
        }

        private void Serve(Client client)
        {
            try
            {
                while (!_stopped)
                {
                    byte[] head = ReadExactly(client.Socket, 4);
                    if (head == null)
                    {
                        break;
                    }
                    int length = (head[1] << 16) | (head[2] << 8) | head[3];
                    byte[] body = length == 0 ? new byte[0] : ReadExactly(client.Socket, length);
                    if (body == null)
                    {
                        break;
                    }
                    switch (head[0])
                    {
                        case Handshake:
                            JsonObject sys = new JsonObject();
                            sys["heartbeat"] = 0;
                            JsonObject answer = new JsonObject();
                            answer["code"] = 200;
                            answer["sys"] = sys;
                            answer["user"] = new JsonObject();
                            client.Send(Handshake, Encoding.UTF8.GetBytes(answer.ToString()));
                            break;
                        case HandshakeAck:
                            client.Ready = true;
                            break;
                        case Heartbeat:
                            client.Send(Heartbeat, new byte[0]);
                            break;
                        case Data:
                            HandleMessage(client, body);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Socket.Close();
            lock (_clients)
            {
                _clients.Remove(client);
            }
        }

        private void HandleMessage(Client client, byte[] body)
        {
            int offset = 0;
            int flag = body[offset++];
            int type = (flag >> 1) & 7;
            uint id = 0;
            if (type == Request)
            {
                int shift = 0;
                while (true)
                {
                    byte b = body[offset++];
                    id |= (uint)(b & 0x7F) << shift;
                    if ((b & 0x80) == 0)
                    {
                        break;
                    }
                    shift += 7;
                }
            }
            string route;
            if ((flag & 1) == 1)
            {
                int code = (body[offset] << 8) | body[offset + 1];
                offset += 2;
                route = null;
                foreach (KeyValuePair<string, object> pair in Dict)
                {
                    if (Convert.ToInt32(pair.Value) == code)
                    {
                        route = pair.Key;
                    }
                }
                CompressedRoutesReceived++;
            }
            else
            {
                int length = body[offset++];
                route = Encoding.UTF8.GetString(body, offset, length);
                offset += length;
            }
            object proto = null;
            if (ClientProtos != null && route != null)
            {
                ClientProtos.TryGetValue(route, out proto);
            }
            JsonObject msg;
            try
            {
                msg = proto is JsonObject ? Pomelo.DotNetClient.Protobuf.Decode((JsonObject)proto, body, offset, body.Length - offset)
                    : SimpleJson.SimpleJson.DeserializeObject(Encoding.UTF8.GetString(body, offset, body.Length - offset)) as JsonObject;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PomeloTestServer: cannot read the body of " + route + ": " + e.Message);
                return;
            }
            if (type == Notify)
            {
                lock (Notifies)
                {
                    Notifies.Add(new KeyValuePair<string, JsonObject>(route, msg));
                }
                return;
            }
            Func<string, JsonObject, JsonObject> handler = RequestHandler;
            JsonObject reply = handler != null ? handler(route, msg) : msg;
            client.Send(Data, EncodeMessage(Response, id, route, reply));
        }

        // flag, then the id (responses) or the route as a string (pushes), then the body: by the
        // route's server proto if it has one, else JSON.
        private byte[] EncodeMessage(int type, uint id, string route, JsonObject msg)
        {
            MemoryStream buffer = new MemoryStream();
            buffer.WriteByte((byte)(type << 1));
            if (type == Response)
            {
                uint rest = id;
                do
                {
                    byte b = (byte)(rest % 128);
                    rest /= 128;
                    if (rest != 0)
                    {
                        b += 128;
                    }
                    buffer.WriteByte(b);
                }
                while (rest != 0);
            }
            else
            {
                byte[] routeBytes = Encoding.UTF8.GetBytes(route);
                buffer.WriteByte((byte)routeBytes.Length);
                buffer.Write(routeBytes, 0, routeBytes.Length);
            }
            object proto = null;
            if (ServerProtos != null)
            {
                ServerProtos.TryGetValue(route, out proto);
            }
            byte[] json = proto is JsonObject ? Pomelo.DotNetClient.Protobuf.Encode((JsonObject)proto, msg ?? new JsonObject())
                : Encoding.UTF8.GetBytes((msg ?? new JsonObject()).ToString());
            buffer.Write(json, 0, json.Length);
            return buffer.ToArray();
        }

        private static byte[] ReadExactly(Socket socket, int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = socket.Receive(data, read, count - read, SocketFlags.None);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return data;
        }

        private sealed class Client
        {
            public readonly Socket Socket;
            public volatile bool Ready;

            public Client(Socket socket)
            {
                Socket = socket;
            }

            public void Send(int type, byte[] body)
            {
                byte[] package = new byte[4 + body.Length];
                package[0] = (byte)type;
                package[1] = (byte)((body.Length >> 16) & 0xFF);
                package[2] = (byte)((body.Length >> 8) & 0xFF);
                package[3] = (byte)(body.Length & 0xFF);
                Buffer.BlockCopy(body, 0, package, 4, body.Length);
                lock (this)
                {
                    try
                    {
                        Socket.Send(package);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
