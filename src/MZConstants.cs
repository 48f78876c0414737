/*
 * Callback type names for the MZ SDK's login, logout, pay and exit callbacks.
 */
using LitJson;

public class MZConstants
{
    public const string CALLBACKTYPE_Login = "Login";
    public const string CALLBACKTYPE_Logout = "Logout";
    public const string CALLBACKTYPE_Pay = "Pay";
    public const string CALLBACKTYPE_ExitSDK = "ExitSDK";
}
