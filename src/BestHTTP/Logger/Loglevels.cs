/*
 * Log severity thresholds ordered from All to None, stored in a byte.
 */
namespace BestHTTP.Logger
{
    public enum Loglevels : byte
    {
        All,
        Information,
        Warning,
        Error,
        Exception,
        None
    }
}
