/*
 * Pluggable SignalR authentication: a provider reports success or failure through events, states
 * whether pre-authentication is required, starts authentication, and prepares each outgoing
 * request by request type.
 */
namespace BestHTTP.SignalR.Authentication
{
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
    /// <summary>
    /// Failure carries a reason string, while success carries only the provider.
    /// </summary>
    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    public interface IAuthenticationProvider
    {
        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        bool IsPreAuthRequired { get; }

        void StartAuthentication();
        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }
}
