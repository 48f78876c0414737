/*
 * Holds the string tags that name each kind of SDK callback, so the code that sends a callback and
 * the code that handles it compare against one shared set of values.
 */
using UnityEngine;
/// <summary>
/// Easy game login sdk constants.
/// </summary>
public class PELRILIOConstants
{
    public const string CALLBACKTYPE_SDKLOG = "SdkLog";
    public const string CALLBACKTYPE_Init = "Init";
    public const string CALLBACKTYPE_Login = "Login";
    public const string CALLBACKTYPE_Logout = "Logout";
    public const string CALLBACKTYPE_Pay = "Pay";

    /// <summary>
    /// Payment outcome tags, kept apart from the general Pay tag above so a handler can tell the
    /// result of a payment from the payment call itself.
    /// </summary>
    public const string CALLBACKTYPE_Pay_Finished = "PayFinished";
    public const string CALLBACKTYPE_Pay_Success = "PaySuccess";
    public const string CALLBACKTYPE_Pay_Cancel = "PayCancel";
    public const string CALLBACKTYPE_Pay_PayFail = "PayFail"; 


    public const string CALLBACKTYPE_ExitSDK = "ExitSDK";

    public const string CALLBACKTYPE_GetActivityList = "GetActivityList";
    public const string CALLBACKTYPE_ShareActivity = "ShareActivity";

    /// <summary>
    /// The H5 activity tags are separate strings from the plain activity tags above, so each group
    /// needs its own handlers.
    /// </summary>
    public const string CALLBACKTYPE_GetH5ActivityList = "GetH5ActivityList";
    public const string CALLBACKTYPE_GetH5ActivityCompletion = "GetH5ActivityCompletion";
    public const string CALLBACKTYPE_JoinH5Activity = "JoinH5Activity";

    public const string CALLBACKTYPE_SharePictureByWechat = "SharePictureByWechat";
}
