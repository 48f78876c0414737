/// <summary>
/// The MZ SDK's success status code, zero, the same value as JapanStatusCode.SUCCESS.
/// </summary>
public class MZStatusCode
{
    public const int SUCCESS = 0;
}
