/*
 * Contract for a SignalR hub bound to a Connection: it sends client messages, tracks the message
 * ids it sent, receives server method calls and messages, and closes. The file also declares
 * callback signatures for calls, failures, progress and results.
 */
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
    public interface IHub
    {
        Connection Connection { get; set; }

        bool Call(ClientMessage msg);
        /// <summary>
        /// Takes a ulong id, the same type as IHubMessage.InvocationId.
        /// </summary>
        bool HasSentMessageId(ulong id);
        void Close();
        void OnMethod(MethodCallMessage msg);
        void OnMessage(IServerMessage msg);
    }

    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);
    /// <summary>
    /// Receives the method name and a params argument array, unlike the callback form above that
    /// gets the whole MethodCallMessage.
    /// </summary>
    public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);
    public delegate void OnMethodFailedDelegate(Hub hub, ClientMessage originalMessage, FailureMessage error);
    public delegate void OnMethodProgressDelegate(Hub hub, ClientMessage originialMessage, ProgressMessage progress);
    public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);
}
