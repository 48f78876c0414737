/*
 * Minimal message contracts: hub messages expose an invocation id, and server messages expose
 * their type and parse raw data.
 */
namespace BestHTTP.SignalR.Messages
{
    public interface IHubMessage
    {
        ulong InvocationId { get; }
    }

    public interface IServerMessage
    {
        MessageTypes Type { get; }
        void Parse(object data);
    }
}
