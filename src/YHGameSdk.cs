/*
 * Static wrappers that forward game calls to one Java SDK class through Unity's Android bridge.
 * Calls take one of two paths: callSdkApi creates a new Java instance and calls an instance
 * method, while callStaticSdkApi calls a static method on the class. Both log the API name and
 * dispose of the bridge object when the call ends. The getters bypass these helpers and return the
 * Java result directly. The three role events send the same seventeen RoleData fields in one fixed
 * order.
 */
using UnityEngine;

// 该类提供可供 Unity 使用的 SDK 接口封装
// YHSdk 接口中的 sdk 实例可通过调用 YHSdk.getInstance() 方法获取
// Unity 的 Context 可通过调用 UnityPlayer.currentActivity.getApplication() 方法获取
// 该类在后续版本可能会弃用, 推荐使用 YeHuoSdk.cs 中的接口.

public class YHGameSdk
{
    /// <summary>
    /// Fully qualified name of the Java class that every wrapper here targets, for both instance
    /// and static calls.
    /// </summary>
    private const string SDK_JAVA_CLASS = "com.ixnedex.zenvovio.YHSdk";

    // 0. 登录
    public static void login()
    {
        // Instance call: a new Java object is created for this single call and disposed of
        // afterwards.
        callSdkApi("login");
    }

    //QQ or WeChat login
    public static void loginWithPlatform(string platform)
    {
        DebugEx.LogFormatted("[ThirdParty] YHGameSDK loginWithPlatform platform:{0}", platform);

        // Platforms other than the two ThirdPartyManager constants are logged and otherwise
        // ignored.
        if (platform == ThirdPartyManager.LOGIN_PLATFROM_QQ)
        {
            callSdkApi("loginQQ");
        }
        else if (platform == ThirdPartyManager.LOGIN_PLATFROM_WECHAT)
        {
            callSdkApi("loginWechat");
        }
    }

    // 1. 退出登录
    public static void logout()
    {
        callSdkApi("logout");
    }

    // 2. 退出SDK
    public static void exitSDK()
    {
        callSdkApi("destroy");
    }

    // 3. 支付
    public static void pay(PayParams payParams)
    {
        DebugEx.LogFormatted("[ThirdParty] YHGameSDK pay orderId:{0}, buyCount:{1}, totalPrice:{2}, productName:{3}, productDesc:{4}, gameServerId:{5}, payCallbackUrl:{6}, extraInfo:{7}",
            payParams.orderId, payParams.buyCount, payParams.totalPrice, payParams.productName, payParams.productDesc, payParams.gseId, payParams.payCallbackUrl, payParams.extraInfo);


        // Arguments are positional and must follow the Java method's parameter order. The bridge
        // chooses the Java method from the runtime types of these boxed values, so changing a
        // PayParams field's type changes the signature it looks up.
        callStaticSdkApi("pay", new object[] { 
            payParams.roleId,
            payParams.orderId, 
            payParams.buyCount,
            payParams.totalPrice,
            payParams.productName,
            payParams.productDesc,
            payParams.gseId, 
            payParams.payCallbackUrl, 
            payParams.extraInfo });
    }

    // 4. 接口action统计神策
    // onRoleCreate(String roleId, String roleName, 
    //              String roleLevel, String rolePartyId, String roleParty, String partyRoleId, String partyRoleName, 
    //              String friendList, String currency, String creationTime, String levelUpTime, 
    //              String zoneId, String zoneName, String roleClass, String accountId, String gseId, String page);
    public static void onRoleCreate(RoleData roleData)
    {
        DebugEx.LogFormatted("[ThirdParty] onRoleCreate", roleData.roleId);
        // The seventeen fields follow the Java signature in the comment above; onRoleLogin and
        // onRoleUpgrade send the same list in the same order.
        callStaticSdkApi("onRoleCreate", new object[] {
            roleData.roleId,
            roleData.roleName,
            roleData.roleLevel,
            roleData.rolePartyId,
            roleData.roleParty,
            roleData.partyRoleId,
            roleData.partyRoleName,
            roleData.friendList,
            roleData.currency,
            roleData.creationTime,
            roleData.levelUpTime,
            roleData.zoneId,
            roleData.zoneName,
            roleData.roleClass,
            roleData.accountId,
            roleData.gseId,
            roleData.page
        });
    }

    public static void onRoleLogin(RoleData roleData)
    {
        callStaticSdkApi("onRoleLogin", new object[] {
            roleData.roleId,
            roleData.roleName,
            roleData.roleLevel,
            roleData.rolePartyId,
            roleData.roleParty,
            roleData.partyRoleId,
            roleData.partyRoleName,
            roleData.friendList,
            roleData.currency,
            roleData.creationTime,
            roleData.levelUpTime,
            roleData.zoneId,
            roleData.zoneName,
            roleData.roleClass,
            roleData.accountId,
            roleData.gseId,
            roleData.page
        });
    }

    public static void onRoleUpgrade(RoleData roleData)
    {
        callStaticSdkApi("onRoleUpgrade", new object[] {
            roleData.roleId,
            roleData.roleName,
            roleData.roleLevel,
            roleData.rolePartyId,
            roleData.roleParty,
            roleData.partyRoleId,
            roleData.partyRoleName,
            roleData.friendList,
            roleData.currency,
            roleData.creationTime,
            roleData.levelUpTime,
            roleData.zoneId,
            roleData.zoneName,
            roleData.roleClass,
            roleData.accountId,
            roleData.gseId,
            roleData.page
        });
    }

    /*********************** 以下为活动功能相关接口 ***********************/
    /* 开发者自定义的活动功能的总的开关位于 AndroidManifest.xml 中，是否开启了活动功能开发者可根据情况自行决定向玩家开放哪些具体的活动 */

    // 5. 获取活动配置信息
    // 在有活动页的地方调用该方法获取当天和未来7天的活动（不推荐使用此方法，推荐使用获取H5活动列表的方法）
    // - onGetActivityList(): 获取到活动数据之后回调
    public static void getActivityList()
    {
    }

    // 6. 分享H5活动
    // 当活动接口中有参数需要分享时调用该方法触发活动的分享操作
    // 参数:
    //  identify        活动的唯一标识符
    // - onShareActivity(): 分享操作完成之后回调
    public static void shareActivity(string identify)
    {
    }

    // 7. 获取H5活动数据列表
    // 游戏实现活动入口时调用该接口获取当前可用的活动列表（含未来7天），获取到信息之后可根据游戏具体需求生成读取每个活动数据的活动界面
    // - onGetH5ActivityList(): 获取到活动数据之后回调
    public static void getH5ActivityList()
    {
        // Passing no extra arguments gives an empty params array, so the no-argument static Java
        // method is called.
        callStaticSdkApi("getH5ActivityList");
    }

    // 8. 弹出H5活动数据界面
    // 由 SDK 直接基于 WebView 显示 H5 的界面，完整实现活动功能 【游戏可直接使用推荐】
    // 游戏直接打开改活动界面，游戏无需管理或弹出活动领取界面
    // 参数:
    //  identify        活动的唯一标识符
    //  callbackUrl     可选参数，领取活动成功后SDK会向玩家游戏帐号推送该活动记录 如果V领域后台已可正确获取参数可留空
    //  extraInfo       可选参数，服务器额外信息（其他自定义单机信息）
    // - onJoinH5Activity(): 领取活动结果回调 
    public static void showH5ActivityView(string identify, string callbackUrl, string extraInfo)
    {
        // All three strings are passed in order, including the optional ones, so the Java method
        // receives three arguments even when some are null.
        callStaticSdkApi("showH5ActivityView", identify, callbackUrl, extraInfo);
    }

    // 获取群APP_ID，TENCENT专属
    public static string getTroopsAppId()
    {
        // Unlike the void wrappers, this creates the object directly so that it can read a return
        // value, and it skips the call log.
        using (AndroidJavaObject ajc = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            string ret = ajc.Call<string>("getTroopsAppId");
            return ret;
        }
    }

    // 获取YV_IM_SDK_APP_ID，TENCENT专属
    public static string getYvImSdkAppId()
    {
        using (AndroidJavaObject ajc = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            string ret = ajc.Call<string>("getYvImSdkAppId");
            return ret;
        }
    }

    public static void sharePictureByWechat(byte[] picData)
    {
        // picData becomes the single element of the params array rather than the array itself,
        // because byte[] is not an object[].
        callStaticSdkApi("sharePictureByWechat", picData);
    }

    public static string getSharePlatformName()
    {
        // Static getter; the class handle is disposed of when the using block ends.
        using (AndroidJavaClass ajc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            string ret = ajc.CallStatic<string>("getSharePlatformName");
            return ret;
        }
    }

    public static int queryIdentityStatus()
    {
        using (AndroidJavaObject ajc = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            int ret = ajc.CallStatic<int>("queryIdentityStatus");
            return ret;
        }
    }

    public static bool isNeedShowIDAuthentication()
    {
        using (AndroidJavaObject ajc = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            bool ret = ajc.CallStatic<bool>("isNeedShowIDAuthentication");
            return ret;
        }
    }

    public static void showIDAuthentication(string url, string extra)
    {
        callStaticSdkApi("showIDAuthentication", url, extra);
    }

    /// <summary>
    /// The params array is handed to the Java call as its argument list; an empty array calls a
    /// no-argument method.
    /// </summary>
    private static void callSdkApi(string apiName, params object[] args)
    {
        log("[YHGameSdk] Calling YeHuo SDK: {0}", apiName);
        using (AndroidJavaObject ajc = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            ajc.Call(apiName, args);
        }
    }

    /// <summary>
    /// Same as callSdkApi, but calls a static Java method through a class handle, without creating
    /// an instance.
    /// </summary>
    private static void callStaticSdkApi(string apiName, params object[] args)
    {
        log("[YHGameSdk] Calling YeHuo SDK: {0}", apiName);

        using (AndroidJavaClass ajc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            ajc.CallStatic(apiName, args);
        }
    }

    /// <summary>
    /// With no args the message is logged verbatim rather than formatted.
    /// </summary>
    private static void log(string msg, params object[] args)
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
