/*
 * Receives JSON callback strings from the native game SDK, parses each one with LitJson, and
 * routes it by its callbackType to a handler. Each handler turns the status code and the optional
 * data object into a call on one of the public delegate fields. Game code subscribes by assigning
 * those delegates before the SDK reports back, and the handlers reach them through SafeCall. A
 * code equal to JapanStatusCode.SUCCESS counts as success. Most handlers pass a bool plus the raw
 * data, while init, login and pay first build typed values from named data fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class JapanCallbackMessage : MonoBehaviour
{
    /// <summary>
    /// Login identifiers read from the Login data object; a field stays null if reading it threw.
    /// </summary>
    public struct LoginData
    {
        public string polyUid;
        public string polyToken;
    }

    public System.Action<bool, string> onInited;
    public System.Action<bool, LoginData> onLogined;
    public System.Action<bool> onLogouted;
    public System.Action<bool> onExited;
    /// <summary>
    /// OrderData? is a nullable value type, so failure paths pass null, while success passes an
    /// order even if some of its fields failed to parse.
    /// </summary>
    public System.Action<bool, OrderData?> onPayed;
    /// <summary>
    /// The JSON-carrying callbacks receive the data object unparsed, which is null when the message
    /// had no data key.
    /// </summary>
    public System.Action<bool, JsonData> onGetActivityList;
    public System.Action<bool> onShareActivity;
    public System.Action<bool, JsonData> onGetH5ActivityList;
    public System.Action<bool, JsonData> onGetH5ActivityCompletion;
    public System.Action<bool> onJoinH5Activity;
    public System.Action<bool> onSharedPictureByWechat;
    public System.Action<bool> onIDAuthenticated;

    static Dictionary<string, int> ati;

    /// <summary>
    /// { "callbackType": "Init", "code": 0, "data" : {"channelId": "121312"} }
    /// { "callbackType": "ExitSDK", "code": 0 },
    /// { "callbackType": "Login", "code": 0, "data" : { "polyUid": "123", "polyToken": "123" } },
    /// { "callbackType": "Logout", "code": 0 },
    /// { "callbackType": "Pay", "code": 0 , "data" : {"order_sn": "601609030947046", "order_price": "1", "extra_info":"self"} }
    /// </summary>
    public void OnGameSdkCallback(string jsonstr)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] OnJapanGameSdkCallback message: jsonstr=" + jsonstr);
        // callbackType must be a JSON string and code a JSON integer, because both are read by
        // explicit cast.
        JsonData json = JsonMapper.ToObject(jsonstr);
        string callbackType = (string)json["callbackType"];
        int code = (int)json["code"];
        // data is optional: JsonData implements IDictionary, so Contains checks for the key, and a
        // message such as { "callbackType": "Logout", "code": 0 } yields null here.
        JsonData data = ((IDictionary)json).Contains("data") ? json["data"] : null;
        switch (callbackType)
        {
            case "Init":
                OnInited(code, data);
                break;
            case "ExitSDK":
                OnExitSDK(code, data);
                break;
            case "Login":
                OnLogin(code, data);
                break;
            case "Logout":
                OnLogout(code, data);
                break;
            // The three pay type strings share OnPay, so each reports success or failure by code
            // alone, whereas PayCancel and PayFail below always report failure.
            case "Pay":
            case "PayFinished":
            case "PaySuccess":
                OnPay(code, data);
                break;
            case "PayCancel":
                OnPayCancel(code, data);
                break;
            case "PayFail":
                OnPayFail(code, data);
                break;
            case "GetActivityList":
                OnGetActivityList(code, data);
                break;
            case "ShareActivity":
                OnShareActivity(code, data);
                break;
            case "GetH5ActivityList":
                OnGetH5ActivityList(code, data);
                break;
            case "GetH5ActivityCompletion":
                OnGetH5ActivityCompletion(code, data);
                break;
            case "JoinH5Activity":
                OnJoinH5Activity(code, data);
                break;
            // These two handlers take only the code; any data sent with them is ignored.
            case "SharePictureByWechat":
                OnSharedPictureByWechat(code);
                break;
            case "IDAuthenticate":
                OnIDAuthenticated(code);
                break;
            // Types not listed here are only logged, including the SdkLog value declared in
            // JapanConstants.
            default:
                JapanCallbackMessage.Log("Unknown Japan gmae sdk callback type: {0}", callbackType);
                break;
        }
    }

    void OnInited(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk init result: {0}", code);
        // On success, data must hold a string channelId; on any other code the channel id passed
        // on is null.
        if (code == JapanStatusCode.SUCCESS)
        {
            string channelId = (string)data["channelId"];
            onInited.SafeCall(true, channelId);
        }
        else
        {
            onInited.SafeCall(false, null);
        }
    }

    void OnExitSDK(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk exit result: {0}", code);
        if (code == JapanStatusCode.SUCCESS)
        {
            onExited.SafeCall(true);
        }
        else
        {
            onExited.SafeCall(false);
        }
    }

    void OnLogin(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk login result: {0}", code);
        if (code == JapanStatusCode.SUCCESS)
        {
            // The callback fires with true even if reading a field throws; the exception is only
            // logged, and what was read before it is kept. For example, if reading polyToken
            // throws, polyUid keeps "123" and polyToken stays null.
            LoginData loginData = new LoginData();
            try
            {
                loginData.polyUid = (string)data["polyUid"];
                loginData.polyToken = (string)data["polyToken"];
            }
            catch (System.Exception e)
            {
                JapanCallbackMessage.Log("[JapanGameSdk] Catch error in OnLogin: {0}", e.Message);
            }

            onLogined.SafeCall(true, loginData);
        }
        else
        {
            // A failed login still tries to pass back polyUid, and polyToken always stays null on
            // this path.
            LoginData loginData = new LoginData();
            try
            {
                loginData.polyUid = (string)data["polyUid"];
            }
            catch (System.Exception e)
            {
                JapanCallbackMessage.Log("[JapanGameSdk] Catch error in OnLogin Failed: {0}", e.Message);
            }

            onLogined.SafeCall(false, loginData);
        }

    }

    void OnLogout(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk logout result: {0}", code);
        // Only a successful logout acts, by calling the Lua-side Logout hook when one is set;
        // other codes are just logged.
        if (code == JapanStatusCode.SUCCESS)
        {
            if (LuaFunctionHelper.Logout != null)
                LuaFunctionHelper.Logout();
        }
    }

    void OnPay(int code, JsonData data)
    {
        // The data object is serialised back to JSON for the log, together with the local time.
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk pay result: {0}    data:  {1}  at time:{2}", code, JsonMapper.ToJson(data), System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
        if (code == JapanStatusCode.SUCCESS)
        {
            // As with login, a parse failure is only logged, and the order is still reported as
            // paid with whichever of order_sn, order_price and extra_info were read.
            OrderData orderData = new OrderData();
            try
            {
                orderData.orderSN = (string)data["order_sn"];
                orderData.orderPrice = (string)data["order_price"];
                orderData.extraInfo = (string)data["extra_info"];
            }
            catch (System.Exception e)
            {
                JapanCallbackMessage.Log("[JapanGameSdk] Catch error in OnPay: {0}", e.Message);
            }
            onPayed.SafeCall(true, orderData);
        }
        else
        {
            onPayed.SafeCall(false,null);
        }
    }

    void OnPayCancel(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk OnPayCancel result: {0}", code);
        // Cancellation is reported as a failed payment with no order, whatever the code.
        onPayed.SafeCall(false, null);
    }

    void OnPayFail(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk OnPayFail result: {0}", code);
        onPayed.SafeCall(false, null);
    }

    void OnGetActivityList(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk getActivityList result: {0}", code);
        // The success flag comes from the code alone, and data is passed through even on failure.
        onGetActivityList.SafeCall(code == JapanStatusCode.SUCCESS, data);
    }

    void OnShareActivity(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk shareActivity result: {0}", code);
        onShareActivity.SafeCall(code == JapanStatusCode.SUCCESS);
    }

    void OnGetH5ActivityList(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk getH5ActivityList result: {0}", code);
        onGetH5ActivityList.SafeCall(code == JapanStatusCode.SUCCESS, data);
    }

    void OnGetH5ActivityCompletion(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk getH5ActivityCompletion result: {0}", code);
        onGetH5ActivityCompletion.SafeCall(code == JapanStatusCode.SUCCESS, data);
    }

    void OnJoinH5Activity(int code, JsonData data)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk showH5ActivityView joined activity result: {0}", code);
        onJoinH5Activity.SafeCall(code == JapanStatusCode.SUCCESS);
    }

    void OnSharedPictureByWechat(int code)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk SharedPictureByWechat result: {0}", code);
        onSharedPictureByWechat.SafeCall(code == JapanStatusCode.SUCCESS);
    }

    void OnIDAuthenticated(int code)
    {
        JapanCallbackMessage.Log("[JapanGameSdk] JapanSdk OnIDAuthenticated result: {0}", code);
        onIDAuthenticated.SafeCall(code == JapanStatusCode.SUCCESS);
    }

    static void Log(string msg, params object[] args)
    {
        // A message with no args is logged as is, so the raw JSON built at the top of
        // OnGameSdkCallback, which carries braces but no args, never takes the formatted path.
        if (args.Length == 0)
        {
            DebugEx.Log(msg);
        }
        else
        {
            DebugEx.LogFormatted(msg, args);
        }
    }
}
