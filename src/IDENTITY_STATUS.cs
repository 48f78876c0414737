/// <summary>
/// The partner SDK's real-name identity check result, returned to Lua as an int by
/// ThirdPartyManager.QueryIdentityStatus.
/// </summary>
public enum IDENTITY_STATUS
{
    IDENTITY_TYPE_ADULT,
}
