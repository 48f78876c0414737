/*
 * Holds process-wide settings and name constants as static members. UCConfig carries mutable
 * configuration and status flags, WDConstants names callback types as strings, and WDStatusCode
 * gives the success status value. No logic runs here: any code that reads or writes these values
 * shares one copy for the whole process.
 */
using UnityEngine;
/// <summary>
/// Every field is public, static and mutable, so a write from any caller is seen by all readers;
/// fields with no initializer start at 0 or false.
/// </summary>
public static class UCConfig
{
    public static int cpid = 0;
    public static int gameid = 0;
    public static int serverid;
    public static string servername = string.Empty;
    public static bool debugMode;
    public static int orientation = 1;
    public static int logLevel;
    public static int loginUISwitch = 1;
    public static bool enablePayHistory;
    public static bool enableLogout;
    public static bool inited;
    public static int initRetryTimes = 0;
    public static bool logined;
}

/// <summary>
/// These are const strings, so their values are compiled into calling code, and changing one means
/// rebuilding the callers.
/// </summary>
public class WDConstants
{
    public const string CALLBACKTYPE_SDKLOG = "SdkLog";
    public const string CALLBACKTYPE_Init = "Init";
    public const string CALLBACKTYPE_Login = "Login";
    public const string CALLBACKTYPE_Logout = "Logout";
    public const string CALLBACKTYPE_Pay = "Pay";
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
    public const string CALLBACKTYPE_GetProductInfo = "GetProductInfo";
    public const string CALLBACKTYPE_RateUs = "RateUs";
    public const string CALLBACKTYPE_Translate = "Translate";
    public const string CALLBACKTYPE_AgentChargeSupport = "AgentChargeSupport";
    public const string CALLBACKTYPE_SharePicture = "SharePicture";
}

public class WDStatusCode
{
    /// <summary>
    /// Zero is the only value this class names as success.
    /// </summary>
    public const int SUCCESS = 0;
}
