/*
 * Names the callbackType strings that the native SDK sends in its JSON callbacks. The values match
 * the literals that JapanCallbackMessage switches on, except SdkLog, which has no case there and
 * so is only logged as unknown.
 */
using LitJson;

public class JapanConstants
{
    public const string CALLBACKTYPE_SDKLOG = "SdkLog";
    public const string CALLBACKTYPE_Init = "Init";
    public const string CALLBACKTYPE_Login = "Login";
    public const string CALLBACKTYPE_Logout = "Logout";
    public const string CALLBACKTYPE_Pay = "Pay";
    /// <summary>
    /// The three pay variants Pay, PayFinished and PaySuccess all lead to the same
    /// success-or-failure handler.
    /// </summary>
    public const string CALLBACKTYPE_Pay_Finished = "PayFinished";
    public const string CALLBACKTYPE_Pay_Success = "PaySuccess";
    public const string CALLBACKTYPE_Pay_Cancel = "PayCancel";
    public const string CALLBACKTYPE_Pay_PayFail = "PayFail";
    public const string CALLBACKTYPE_ExitSDK = "ExitSDK";
    public const string CALLBACKTYPE_GetActivityList = "GetActivityList";
    public const string CALLBACKTYPE_ShareActivity = "ShareActivity";
    public const string CALLBACKTYPE_GetH5ActivityList = "GetH5ActivityList";
    public const string CALLBACKTYPE_GetH5ActivityCompletion = "GetH5ActivityCompletion";
    public const string CALLBACKTYPE_JoinH5Activity = "JoinH5Activity";
    public const string CALLBACKTYPE_SharePictureByWechat = "SharePictureByWechat";
    public const string CALLBACKTYPE_ID_AUTHENTICATE = "IDAuthenticate";
}
