/*
 * Callback signatures a WebSocket raises for binary data, closing, errors and incomplete frames.
 */
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    /// <summary>
    /// The close code is a ushort, matching the two-byte close status code of RFC 6455.
    /// </summary>
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, System.Exception ex);
    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
    public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, Frames.WebSocketFrameReader frame);
}
