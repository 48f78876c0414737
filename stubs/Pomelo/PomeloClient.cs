// Stand-in for Pomelo.DotNetClient's PomeloClient (pomelo-unityclient, with the game's TCP/UDP constructor and callback ids): a real Pomelo client over System.Net.Sockets.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SimpleJson;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// Connects at once (TCP, or a connected UDP socket) and calls the connect callback when done,
    /// successful or not. Response, push and handshake callbacks run on the receive thread (the
    /// callers queue them for the main thread). Their uint is the body's msgID when it has one,
    /// else the request id (responses) or 0.
    /// </summary>
    public class PomeloClient : IDisposable
    {
        private readonly object _lock = new object();
        private readonly Socket _socket;
        private readonly Protocol _protocol;
        private readonly Task<bool> _connected;
        private readonly Dictionary<uint, Action<JsonObject, uint>> _callbacks = new Dictionary<uint, Action<JsonObject, uint>>();
        private readonly Dictionary<uint, string> _routes = new Dictionary<uint, string>();
        private readonly Dictionary<string, List<KeyValuePair<int, Action<JsonObject, uint>>>> _events = new Dictionary<string, List<KeyValuePair<int, Action<JsonObject, uint>>>>();
        private JsonObject _clientProtos;
        private JsonObject _serverProtos;
        private JsonObject _dict;
        private uint _reqId = 1;
        private volatile bool _open;

        public PomeloClient(string host, int port, ProtocolType protocolType, AsyncCallback callback)
        {
            SocketType socketType = protocolType == ProtocolType.Udp ? SocketType.Dgram : SocketType.Stream;
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                _socket = new Socket(address.AddressFamily, socketType, protocolType);
            }
            else
            {
                // A host name may resolve to either family; without IPv6 only IPv4 is tried.
                if (Socket.OSSupportsIPv6)
                {
                    _socket = new Socket(AddressFamily.InterNetworkV6, socketType, protocolType);
                    _socket.DualMode = true;
                }
                else
                {
                    _socket = new Socket(AddressFamily.InterNetwork, socketType, protocolType);
                }
            }
            if (socketType == SocketType.Stream)
            {
                _socket.NoDelay = true;
            }
            _protocol = new Protocol(this, _socket);
            _connected = ConnectAsync(host, port, callback);
        }

        private async Task<bool> ConnectAsync(string host, int port, AsyncCallback callback)
        {
            // The callback never runs inside the constructor, even when the connect completes at once.
            await Task.Yield();
            bool ok;
            try
            {
                await _socket.ConnectAsync(host, port).ConfigureAwait(false);
                _open = true;
                _protocol.Start();
                ok = true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("[Pomelo]connect to " + host + ":" + port + " failed: " + e.Message);
                ok = false;
            }
            if (callback != null)
            {
                try
                {
                    callback(Task.FromResult(ok));
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
            return ok;
        }

        /// <summary>
        /// True while the socket is connected and not closed.
        /// </summary>
        public bool IsSocketConnected
        {
            get { return _open && (_socket.SocketType == SocketType.Dgram || _socket.Connected); }
        }

        public Protocol getProtocol()
        {
            return _protocol;
        }

        /// <summary>
        /// The parsed proto tables (route to proto) and the route dictionary (route to code). A
        /// handshake that brings its own dict or protos replaces them.
        /// </summary>
        public void initProtos(JsonObject clientProtos, JsonObject serverProtos, JsonObject dict)
        {
            _clientProtos = clientProtos;
            _serverProtos = serverProtos;
            _dict = dict;
            _protocol.SetMessageProtocol(new MessageProtocol(dict, serverProtos, clientProtos));
        }

        /// <summary>
        /// Handshakes (once the socket is connected); handshakeCallback gets the server's answer.
        /// </summary>
        public bool connect(Action<JsonObject, uint> handshakeCallback)
        {
            return connect(null, handshakeCallback);
        }

        public bool connect(JsonObject user, Action<JsonObject, uint> handshakeCallback)
        {
            _connected.ContinueWith(t =>
            {
                if (!t.Result)
                {
                    return;
                }
                _protocol.Handshake(user, answer =>
                {
                    if (handshakeCallback != null)
                    {
                        Invoke(handshakeCallback, answer, 0);
                    }
                });
            });
            return true;
        }

        public void request(string route, JsonObject msg, Action<JsonObject, uint> action)
        {
            uint id;
            lock (_lock)
            {
                id = _reqId++;
                _callbacks[id] = action;
                _routes[id] = route;
            }
            _protocol.Send(route, id, MessageType.MSG_REQUEST, msg);
        }

        public void notify(string route, JsonObject msg)
        {
            _protocol.Send(route, 0, MessageType.MSG_NOTIFY, msg);
        }

        /// <summary>
        /// Adds a push handler for the route; callbackId lets cancel remove exactly this one.
        /// </summary>
        public void on(string eventName, int callbackId, Action<JsonObject, uint> action)
        {
            lock (_lock)
            {
                List<KeyValuePair<int, Action<JsonObject, uint>>> handlers;
                if (!_events.TryGetValue(eventName, out handlers))
                {
                    handlers = new List<KeyValuePair<int, Action<JsonObject, uint>>>();
                    _events[eventName] = handlers;
                }
                handlers.Add(new KeyValuePair<int, Action<JsonObject, uint>>(callbackId, action));
            }
        }

        public void cancel(string eventName, int callbackId)
        {
            lock (_lock)
            {
                List<KeyValuePair<int, Action<JsonObject, uint>>> handlers;
                if (_events.TryGetValue(eventName, out handlers))
                {
                    handlers.RemoveAll(h => h.Key == callbackId);
                    if (handlers.Count == 0)
                    {
                        _events.Remove(eventName);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every push handler of src to this client.
        /// </summary>
        public void copyEventManager(PomeloClient src)
        {
            if (src == null || src == this)
            {
                return;
            }
            List<KeyValuePair<string, KeyValuePair<int, Action<JsonObject, uint>>>> copied = new List<KeyValuePair<string, KeyValuePair<int, Action<JsonObject, uint>>>>();
            lock (src._lock)
            {
                foreach (KeyValuePair<string, List<KeyValuePair<int, Action<JsonObject, uint>>>> pair in src._events)
                {
                    foreach (KeyValuePair<int, Action<JsonObject, uint>> handler in pair.Value)
                    {
                        copied.Add(new KeyValuePair<string, KeyValuePair<int, Action<JsonObject, uint>>>(pair.Key, handler));
                    }
                }
            }
            foreach (KeyValuePair<string, KeyValuePair<int, Action<JsonObject, uint>>> entry in copied)
            {
                on(entry.Key, entry.Value.Key, entry.Value.Value);
            }
        }

        public void disconnect()
        {
            _protocol.Close();
        }

        public void Dispose()
        {
            disconnect();
        }

        internal string routeOfRequest(uint id)
        {
            lock (_lock)
            {
                string route;
                return _routes.TryGetValue(id, out route) ? route : null;
            }
        }

        internal void applyHandshakeSys(JsonObject sys)
        {
            JsonObject dict;
            JsonObject protos;
            bool hasDict = sys.TryGetValue<JsonObject>("dict", out dict);
            bool hasProtos = sys.TryGetValue<JsonObject>("protos", out protos);
            if (!hasDict && !hasProtos)
            {
                return;
            }
            JsonObject serverProtos = _serverProtos;
            JsonObject clientProtos = _clientProtos;
            if (hasProtos)
            {
                protos.TryGetValue<JsonObject>("server", out serverProtos);
                protos.TryGetValue<JsonObject>("client", out clientProtos);
            }
            _protocol.SetMessageProtocol(new MessageProtocol(hasDict ? dict : _dict, serverProtos, clientProtos));
        }

        internal void processMessage(Message msg)
        {
            if (msg.type == MessageType.MSG_RESPONSE)
            {
                Action<JsonObject, uint> action;
                lock (_lock)
                {
                    if (!_callbacks.TryGetValue(msg.id, out action))
                    {
                        return;
                    }
                    _callbacks.Remove(msg.id);
                    _routes.Remove(msg.id);
                }
                if (action != null)
                {
                    Invoke(action, msg.data, MessageId(msg.data, msg.id));
                }
            }
            else if (msg.type == MessageType.MSG_PUSH)
            {
                List<KeyValuePair<int, Action<JsonObject, uint>>> handlers;
                lock (_lock)
                {
                    if (msg.route == null || !_events.TryGetValue(msg.route, out handlers))
                    {
                        return;
                    }
                    handlers = new List<KeyValuePair<int, Action<JsonObject, uint>>>(handlers);
                }
                uint msgId = MessageId(msg.data, 0);
                foreach (KeyValuePair<int, Action<JsonObject, uint>> handler in handlers)
                {
                    Invoke(handler.Value, msg.data, msgId);
                }
            }
        }

        internal void onClosed()
        {
            _open = false;
            lock (_lock)
            {
                _callbacks.Clear();
                _routes.Clear();
            }
        }

        private static uint MessageId(JsonObject data, uint fallback)
        {
            object value;
            if (data != null && data.TryGetValue("msgID", out value) && value != null)
            {
                return Convert.ToUInt32(value);
            }
            return fallback;
        }

        private static void Invoke(Action<JsonObject, uint> action, JsonObject data, uint msgId)
        {
            try
            {
                action(data, msgId);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
