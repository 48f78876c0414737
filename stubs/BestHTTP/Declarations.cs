// Stand-in for the BestHTTP classes that src/BestHTTP's enums, delegates and interfaces name (connections, SignalR, Socket.IO, server-sent events, WebSocket): declarations only, the game never creates them.
namespace BestHTTP
{
    /// <summary>
    /// Every class declared here is an empty shell with no members, unlike the BestHTTP types of
    /// the same names.
    /// </summary>
    public abstract class ConnectionBase
    {
    }
}

namespace BestHTTP.SignalR
{
    public sealed class Connection
    {
    }
}

namespace BestHTTP.SignalR.Hubs
{
    public class Hub
    {
    }
}

namespace BestHTTP.SignalR.Messages
{
    public struct ClientMessage
    {
    }

    public sealed class MethodCallMessage
    {
    }

    public sealed class ResultMessage
    {
    }

    public sealed class FailureMessage
    {
    }

    public sealed class ProgressMessage
    {
    }
}

namespace BestHTTP.SignalR.Transports
{
    public enum TransportStates
    {
        Initial,
        Connecting,
        Reconnecting,
        Starting,
        Started,
        Closing,
        Closed
    }

    public abstract class TransportBase
    {
    }
}

namespace BestHTTP.ServerSentEvents
{
    public class EventSource
    {
    }

    public sealed class Message
    {
    }
}

namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
    }

    public sealed class Packet
    {
    }
}

namespace BestHTTP.WebSocket
{
    public sealed class WebSocket
    {
    }
}

namespace BestHTTP.WebSocket.Frames
{
    public class WebSocketFrameReader
    {
    }
}
