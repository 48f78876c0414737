// Stand-in for pomelo-unityclient's Protocol and MessageProtocol: handshake, heartbeat and Pomelo message encoding (flag, varint id, route or route code, JSON or protobuf body).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using SimpleJson;

namespace Pomelo.DotNetClient
{
    public enum MessageType
    {
        MSG_REQUEST = 0,
        MSG_NOTIFY = 1,
        MSG_RESPONSE = 2,
        MSG_PUSH = 3
    }

    /// <summary>
    /// One decoded message: id (requests and responses), route and body.
    /// </summary>
    public class Message
    {
        public MessageType type;
        public uint id;
        public string route;
        public JsonObject data;

        public Message(MessageType type, uint id, string route, JsonObject data)
        {
            this.type = type;
            this.id = id;
            this.route = route;
            this.data = data;
        }
    }

    /// <summary>
    /// Encodes and decodes message bodies: routes found in the dictionary travel as 2-byte codes,
    /// bodies whose route has a proto as pomelo-protobuf, the others as UTF-8 JSON.
    /// </summary>
    public class MessageProtocol
    {
        private readonly Dictionary<string, ushort> _dict = new Dictionary<string, ushort>();
        private readonly Dictionary<ushort, string> _abbrs = new Dictionary<ushort, string>();
        private readonly JsonObject _clientProtos;
        private readonly JsonObject _serverProtos;

        public MessageProtocol(JsonObject dict, JsonObject serverProtos, JsonObject clientProtos)
        {
            if (dict != null)
            {
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    ushort code = Convert.ToUInt16(pair.Value);
                    _dict[pair.Key] = code;
                    _abbrs[code] = pair.Key;
                }
            }
            _clientProtos = clientProtos ?? new JsonObject();
            _serverProtos = serverProtos ?? new JsonObject();
        }

        public byte[] encode(string route, uint id, MessageType type, JsonObject msg)
        {
            byte[] body;
            JsonObject proto;
            if (_clientProtos.TryGetValue<JsonObject>(route, out proto))
            {
                body = Protobuf.Encode(proto, msg ?? new JsonObject());
            }
            else
            {
                body = Encoding.UTF8.GetBytes((msg ?? new JsonObject()).ToString());
            }

            MemoryStream buffer = new MemoryStream();
            ushort code;
            bool compressRoute = _dict.TryGetValue(route, out code);
            buffer.WriteByte((byte)(((int)type << 1) | (compressRoute ? 1 : 0)));
            if (type == MessageType.MSG_REQUEST || type == MessageType.MSG_RESPONSE)
            {
                Protobuf.WriteVarint(buffer, id);
            }
            if (type != MessageType.MSG_RESPONSE)
            {
                if (compressRoute)
                {
                    buffer.WriteByte((byte)(code >> 8));
                    buffer.WriteByte((byte)(code & 0xFF));
                }
                else
                {
                    byte[] routeBytes = Encoding.UTF8.GetBytes(route);
                    if (routeBytes.Length > 255)
                    {
                        throw new ArgumentException("Pomelo route too long: " + route);
                    }
                    buffer.WriteByte((byte)routeBytes.Length);
                    buffer.Write(routeBytes, 0, routeBytes.Length);
                }
            }
            buffer.Write(body, 0, body.Length);
            return buffer.ToArray();
        }

        /// <summary>
        /// routeOfResponse gives the route a response answers (responses carry only the id).
        /// </summary>
        public Message decode(byte[] buffer, Func<uint, string> routeOfResponse)
        {
            int offset = 0;
            byte flag = buffer[offset++];
            MessageType type = (MessageType)((flag >> 1) & 0x07);
            bool compressRoute = (flag & 1) == 1;
            uint id = 0;
            if (type == MessageType.MSG_REQUEST || type == MessageType.MSG_RESPONSE)
            {
                id = (uint)Protobuf.ReadVarint(buffer, ref offset, buffer.Length);
            }
            string route = null;
            if (type == MessageType.MSG_RESPONSE)
            {
                route = routeOfResponse(id);
            }
            else if (compressRoute)
            {
                ushort code = (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
                offset += 2;
                if (!_abbrs.TryGetValue(code, out route))
                {
                    route = string.Empty;
                }
            }
            else
            {
                int length = buffer[offset++];
                route = Encoding.UTF8.GetString(buffer, offset, length);
                offset += length;
            }

            JsonObject data;
            JsonObject proto;
            if (route != null && _serverProtos.TryGetValue<JsonObject>(route, out proto))
            {
                data = Protobuf.Decode(proto, buffer, offset, buffer.Length - offset);
            }
            else
            {
                string text = Encoding.UTF8.GetString(buffer, offset, buffer.Length - offset);
                data = text.Length == 0 ? new JsonObject() : SimpleJson.SimpleJson.DeserializeObject(text) as JsonObject;
            }
            return new Message(type, id, route, data);
        }
    }

    /// <summary>
    /// The connection's protocol state: handshake, heartbeat, and packages to and from messages.
    /// Everything it hands to PomeloClient runs on the receive thread.
    /// </summary>
    public class Protocol
    {
        private readonly PomeloClient _client;
        private readonly Transporter _transporter;
        private MessageProtocol _messageProtocol;
        private Action<JsonObject> _onHandshake;
        private Timer _heartbeatTimer;
        private int _heartbeatInterval;
        private long _lastReceiveTicks;

        internal Protocol(PomeloClient client, System.Net.Sockets.Socket socket)
        {
            _client = client;
            _transporter = new Transporter(socket, ProcessPackage, OnTransportClosed);
        }

        public Transporter getTransporter()
        {
            return _transporter;
        }

        internal void Start()
        {
            _transporter.Start();
        }

        internal void SetMessageProtocol(MessageProtocol messageProtocol)
        {
            _messageProtocol = messageProtocol;
        }

        internal MessageProtocol GetMessageProtocol()
        {
            return _messageProtocol;
        }

        /// <summary>
        /// Sends the handshake {sys: {...}, user: {...}}; onHandshake gets the server's answer.
        /// </summary>
        internal void Handshake(JsonObject user, Action<JsonObject> onHandshake)
        {
            _onHandshake = onHandshake;
            JsonObject sys = new JsonObject();
            sys["type"] = "unity-socket";
            sys["version"] = "0.3.0";
            sys["rsa"] = new JsonObject();
            JsonObject handshake = new JsonObject();
            handshake["sys"] = sys;
            handshake["user"] = user ?? new JsonObject();
            _transporter.Send(PackageType.PKG_HANDSHAKE, Encoding.UTF8.GetBytes(handshake.ToString()));
        }

        internal void Send(string route, uint id, MessageType type, JsonObject msg)
        {
            MessageProtocol messageProtocol = _messageProtocol ?? new MessageProtocol(null, null, null);
            _transporter.Send(PackageType.PKG_DATA, messageProtocol.encode(route, id, type, msg));
        }

        internal void Close()
        {
            StopHeartbeat();
            _transporter.Close();
        }

        private void ProcessPackage(PackageType type, byte[] body)
        {
            Interlocked.Exchange(ref _lastReceiveTicks, DateTime.UtcNow.Ticks);
            switch (type)
            {
                case PackageType.PKG_HANDSHAKE:
                    ProcessHandshake(body);
                    break;
                case PackageType.PKG_HEARTBEAT:
                    // The timer sends ours; the server's only proves the link is alive.
                    break;
                case PackageType.PKG_DATA:
                    if (_messageProtocol == null)
                    {
                        _messageProtocol = new MessageProtocol(null, null, null);
                    }
                    _client.processMessage(_messageProtocol.decode(body, _client.routeOfRequest));
                    break;
                case PackageType.PKG_KICK:
                    UnityEngine.Debug.LogWarning("[Pomelo]kicked by the server: " + Encoding.UTF8.GetString(body));
                    Close();
                    break;
            }
        }

        private void ProcessHandshake(byte[] body)
        {
            JsonObject answer = SimpleJson.SimpleJson.DeserializeObject(Encoding.UTF8.GetString(body)) as JsonObject;
            if (answer == null)
            {
                answer = new JsonObject();
            }
            object code;
            // A failed handshake (no code 200) only logs and still reaches the callback here,
            // unlike pomelo-unityclient, which throws.
            bool ok = answer.TryGetValue("code", out code) && Convert.ToInt32(code) == 200;
            if (ok)
            {
                JsonObject sys;
                if (answer.TryGetValue<JsonObject>("sys", out sys))
                {
                    _client.applyHandshakeSys(sys);
                    object heartbeat;
                    if (sys.TryGetValue("heartbeat", out heartbeat) && heartbeat != null)
                    {
                        _heartbeatInterval = Convert.ToInt32(heartbeat);
                    }
                }
                _transporter.Send(PackageType.PKG_HANDSHAKE_ACK, null);
                StartHeartbeat();
            }
            else
            {
                UnityEngine.Debug.LogWarning("[Pomelo]handshake failed: " + answer);
            }
            Action<JsonObject> onHandshake = _onHandshake;
            _onHandshake = null;
            if (onHandshake != null)
            {
                onHandshake(answer);
            }
        }

        // Sends a heartbeat every interval and closes the link when nothing came back for two.
        private void StartHeartbeat()
        {
            if (_heartbeatInterval <= 0)
            {
                return;
            }
            int periodMs = _heartbeatInterval * 1000;
            long timeoutTicks = TimeSpan.FromMilliseconds(periodMs * 2 + 1000).Ticks;
            _heartbeatTimer = new Timer(state =>
            {
                if (DateTime.UtcNow.Ticks - Interlocked.Read(ref _lastReceiveTicks) > timeoutTicks)
                {
                    UnityEngine.Debug.LogWarning("[Pomelo]heartbeat timed out");
                    Close();
                    return;
                }
                _transporter.Send(PackageType.PKG_HEARTBEAT, null);
            }, null, periodMs, periodMs);
        }

        private void StopHeartbeat()
        {
            Timer timer = _heartbeatTimer;
            _heartbeatTimer = null;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void OnTransportClosed()
        {
            StopHeartbeat();
            _client.onClosed();
        }
    }
}
