/*
 * Receives JSON callback strings from the native SDK, parses them with LitJson, and routes each
 * one by its callbackType field to a handler. Each handler logs the status code and invokes the
 * matching public Action. Callers assign these Action fields. Handlers compare code with
 * YHStatusCode.SUCCESS and pass data on, for login and pay after extracting typed fields. Pay,
 * PayFinished and PaySuccess share one handler, while cancel and failure are reported through the
 * same onPayed callback as a failed payment. A successful logout goes to the Lua-side function in
 * LuaFunctionHelper.
 */
using System;
using System.Collections.Generic;
using LitJson;
using EventHandler;
using UnityEngine;

public class YHCallbackMessage : MonoBehaviour
{
    // ! 下列回调函数返回的 JsonData 中数据的说明请查看：http://docs.poly.yesapp.cn/#h5
    public Action<bool, string> onInited;                       // 初始化回调函数, (参数: 回调执行成功, 返回的渠道ID)
    public Action<bool, LoginData> onLogined;                   // 登录结果回调函数, (参数: 登录成功, 登录结果的数据信息)
    public Action<bool> onLogouted;                             // 退出登录回调函数, (参数: 退出成功)
    public Action<bool> onExited;                               // 退出SDK回调函数, (参数: 退出成功)
    public Action<bool, OrderData?> onPayed;                    // 支付结果回调函数, (参数: 支付发起成功, 订单信息)
    public Action<bool, JsonData> onGetActivityList;            // 获取活动数据回调函数, (参数: 执行成功, 活动数据)
    public Action<bool> onShareActivity;                        // 分享活动回调函数, (参数: 执行成功)
    public Action<bool, JsonData> onGetH5ActivityList;          // 获取H5活动列表回调函数, (参数: 执行成功, 活动数据)
    public Action<bool, JsonData> onGetH5ActivityCompletion;    // 查询游戏玩家领取的H5活动完成情况回调函数, (参数:执行成功, 活动列表)
    public Action<bool> onJoinH5Activity;                       // 游戏玩家领取H5活动回调函数, (参数: 执行成功)
    /// <summary>
    /// This Action and onIDAuthenticated receive only the success flag, with no data.
    /// </summary>
    public Action<bool> onSharedPictureByWechat;
    public Action<bool> onIDAuthenticated;

    private static Dictionary<string, int> atl;

    // ! 以下嵌套类型名、成员名称与 YeHuo 在配置文件说明中定义的名称保持一致，如需修改这里提及的名称请确保同时修改配置文件中定义的相关名称
    public struct LoginData
    {
        public string polyUid;
        public string polyToken;
    }

    // ! 以下为系统约定俗成的接口，需从 YeHuo Android Sdk 的 jar 包中以回调的形式传递进来
    // ! 该函数及相关部分不应随意改动
    // 提供给从 YeHuo Android SDK 的 OnSdkResponse 接口直接获取回调信息的方法
    // @param message 从 mNoticer 的 OnSdkResponse 接口传出的回调信息
    public void OnYHGameSdkCallback(string jsonstr)
    {
        Log("[YHGameSdk] OnYHGameSdkCallback message received");
        // Exceptions from parsing, or from a missing or wrongly typed callbackType, code or data
        // entry, are not caught in this method; the (int) cast needs code to be a JSON integer.
        JsonData jsonMessage = JsonMapper.ToObject(jsonstr);

        string callbackType = (string)jsonMessage["callbackType"];
        int code = (int)jsonMessage["code"];
        JsonData data = jsonMessage["data"];
        // Cases match the YHConstants strings exactly; SdkLog has no case, so it falls to default,
        // which only logs.
        switch (callbackType)
        {
            case YHConstants.CALLBACKTYPE_Init:             // 初始化回调
                OnInited(code, data);
                break;

            case YHConstants.CALLBACKTYPE_ExitSDK:          // SDK 退出回调
                OnExitSDK(code, data);
                break;

            case YHConstants.CALLBACKTYPE_Login:            // 登录回调
                OnLogin(code, data);
                break;

            case YHConstants.CALLBACKTYPE_Logout:           // 退出帐号回调
                OnLogout(code, data);
                break;

            case YHConstants.CALLBACKTYPE_Pay:              // 一个支付流程完成的回调，
            case YHConstants.CALLBACKTYPE_Pay_Finished:     // 支付流程完成（不一定成功）
            case YHConstants.CALLBACKTYPE_Pay_Success:      // 支付已成功, 支付成功之后请及时通知游戏后端服务器发货
                OnPay(code, data);
                break;

            case YHConstants.CALLBACKTYPE_Pay_Cancel:       // 支付中途取消
                OnPayCancel(code, data);
                break;

            case YHConstants.CALLBACKTYPE_Pay_PayFail:      // 支付失败
                OnPayFail(code, data);
                break;

            case YHConstants.CALLBACKTYPE_GetActivityList:  // 获取活动列表
                OnGetActivityList(code, data);
                break;

            case YHConstants.CALLBACKTYPE_ShareActivity:    // 分享活动
                OnShareActivity(code, data);
                break;

            case YHConstants.CALLBACKTYPE_GetH5ActivityList:// 获取H5活动列表回调
                OnGetH5ActivityList(code, data);
                break;
            case YHConstants.CALLBACKTYPE_GetH5ActivityCompletion:// 查询游戏玩家领取的H5活动完成情况回调
                OnGetH5ActivityCompletion(code, data);
                break;
            case YHConstants.CALLBACKTYPE_JoinH5Activity:   // 游戏玩家领取H5活动回调（向用户生成用户帐号对应的活动记录）
                OnJoinH5Activity(code, data);
                break;
            case YHConstants.CALLBACKTYPE_SharePictureByWechat:
                // These two handlers are passed only the code.
                OnSharedPictureByWechat(code);
                break;
            case YHConstants.CALLBACKTYPE_ID_AUTHENTICATE:
                OnIDAuthenticated(code);
                break;
            default:
                Log("Unknown YH gmae sdk callback type: {0}", callbackType);
                break;
        }

    }

    // ! 以下私有方法可自由变更。

    // 初始化回调
    // 该函数会在 SDK AndroidManifest.xml 中关于game初始化的meta数据条目所定义的方法执行完毕之后被回调。SDK 初始化成功之后，会保存SDK内置用户ID并上传到SDK服务器保存
    private void OnInited(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk init result: {0}", code);
        if (code == YHStatusCode.SUCCESS)
        {
            // On success a missing or non-string channelId makes this cast throw, and nothing in
            // this handler catches it.
            string channelId = (string)data["channelId"];
            onInited.SafeCall(true, channelId);
        }
        else
        {
            // On failure the channel ID is passed as null.
            onInited.SafeCall(false, null);
        }
    }

    // 退出回调
    // 开发者在需要退出游戏时显示SDK的退出界面时用这个接口，关闭退出界面后会回调这个方法。
    private void OnExitSDK(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk exit result: {0}", code);
        if (code == YHStatusCode.SUCCESS)
        {
            onExited.SafeCall(true);
        }
        else
        {
            onExited.SafeCall(false);
        }
    }

    // 登录回调
    // 用户登录成功或失败的回调；如果登录成功，游戏通过UserInfo拿到用户ID和token之后需要卸载主页面，
    // 并且调用自己的登录接口或者单机登录接口进入游戏。
    private void OnLogin(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk login result: {0}", code);
        if (code == YHStatusCode.SUCCESS)
        {
            //Handle Login data
            LoginData loginData = new LoginData();
            // A missing or non-string field is logged and skipped. onLogined still fires with
            // true; fields read before the error keep their values, and later ones stay null.
            try
            {
                loginData.polyUid = (string)data["polyUid"];
                loginData.polyToken = (string)data["polyToken"];
            }
            catch (Exception e)
            {
                Log("[YHGameSdk] Catch error in OnLogin: {0}", e.Message);
            }
            onLogined.SafeCall(true, loginData);
        }
        else
        {
            // On failure the uid is still read, so listeners may get a LoginData with only polyUid
            // set, or with nothing set.
            LoginData loginData = new LoginData();
            try
            {
                loginData.polyUid = (string)data["polyUid"];
            }
            catch (Exception e)
            {
                Log("[YHGameSdk] Catch error in OnLogin Failed: {0}", e.Message);
            }
            onLogined.SafeCall(false, loginData);
        }
    }

    private void OnLogout(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk logout result: {0}", code);

        if (code == YHStatusCode.SUCCESS)
        {
            // Only a success code reaches the Lua logout function, and only if one is registered;
            // other codes are only logged.
            if (LuaFunctionHelper.Logout != null)
            {
                LuaFunctionHelper.Logout();
            }
        }
    }

    //充值回调
    //充值完成回调方法
    private void OnPay(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk pay result: {0}    data:  {1}  at time:{2}", code, JsonMapper.ToJson(data), System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

        if (code == YHStatusCode.SUCCESS)
        {
            //Order
            OrderData orderData = new OrderData();
            try
            {
                orderData.orderSN = (string)data["order_sn"];
                orderData.orderPrice = (string)data["order_price"];
                orderData.extraInfo = (string)data["extra_info"];
            }
            catch (Exception e)
            {
                Log("[YHGameSdk] Catch error in OnPay: {0}", e.Message);
            }
            onPayed.SafeCall(true, orderData);
        }
        else
        {
            onPayed.SafeCall(false, null);
        }

    }

    /// <summary>
    /// The code is logged but not checked, so every PayCancel, like every PayFail, reaches onPayed
    /// as (false, null), the same shape as a non-success Pay.
    /// </summary>
    private void OnPayCancel(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk OnPayCancel result: {0}", code);

        //用户取消了订单处理
        onPayed.SafeCall(false, null);
    }

    private void OnPayFail(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk OnPayFail result: {0}", code);

        //失败处理
        onPayed.SafeCall(false, null);
    }

    private void OnGetActivityList(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk getActivityList result: {0}", code);
        // Data is passed on unparsed, even when the code signals failure.
        onGetActivityList.SafeCall(code == YHStatusCode.SUCCESS, data);
        
    }
 
    private void OnShareActivity(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk shareActivity result: {0}", code);
        onShareActivity.SafeCall(code == YHStatusCode.SUCCESS);
    }

    private void OnGetH5ActivityList(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk getH5ActivityList result: {0}", code);
        onGetH5ActivityList.SafeCall(code == YHStatusCode.SUCCESS, data);
    }

    private void OnGetH5ActivityCompletion(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk getH5ActivityCompletion result: {0}", code);
        onGetH5ActivityCompletion.SafeCall(code == YHStatusCode.SUCCESS, data);
    }

    private void OnJoinH5Activity(int code, JsonData data)
    {
        Log("[YHGameSdk] YHSdk showH5ActivityView joined activity result: {0}", code);
        onJoinH5Activity.SafeCall(code == YHStatusCode.SUCCESS);
    }

    private void OnSharedPictureByWechat(int code)
    {
        Log("[YHGameSdk] YHSdk SharedPictureByWechat result: {0}", code);
        onSharedPictureByWechat.SafeCall(code == YHStatusCode.SUCCESS);
    }

    private void OnIDAuthenticated(int code)
    {
        Log("[YHGameSdk] YHSdk OnIDAuthenticated result: {0}", code);
        onIDAuthenticated.SafeCall(code == YHStatusCode.SUCCESS);
    }

    /// <summary>
    /// With no args the message is logged as-is instead of going through the formatted path.
    /// </summary>
    private static void Log(string msg, params object[] args)
    {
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
