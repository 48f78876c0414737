/*
 * Two Socket.IO callback signatures that are identical yet distinct types, so neither can be
 * assigned directly to the other.
 */
namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
