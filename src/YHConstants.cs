/*
 * String values of the callbackType field that YHCallbackMessage switches on to route SDK
 * callbacks.
 */
using UnityEngine;

public class YHConstants
{
    //SDK回调的所有 callbackType

    //查看更多回调类型，参考：http://docs.poly.yesapp.cn/#h45

    public const string CALLBACKTYPE_SDKLOG = "SdkLog";
    /// <summary>
    /// Each value must equal the SDK's string exactly, because the switch compares strings
    /// case-sensitively.
    /// </summary>
    public const string CALLBACKTYPE_Init = "Init";
    public const string CALLBACKTYPE_Login = "Login";
    public const string CALLBACKTYPE_Logout = "Logout";
    public const string CALLBACKTYPE_Pay = "Pay";
    public const string CALLBACKTYPE_Pay_Finished = "PayFinished";
    /// <summary>
    /// Pay, PayFinished and PaySuccess all route to the same pay handler.
    /// </summary>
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
