/*
 * Calls into the Android Java SDK class through Unity's JNI bridge. Pay and data tracking invoke
 * static Java methods via callStaticSdkApi, while the app id getters construct a fresh Java
 * instance on each call and read a string from it. Each bridge object is released by its using
 * block. The argument order in each call must match the Java method's parameter list.
 */
using UnityEngine;

public class JapanGameSdk
{
    /// <summary>
    /// Fully qualified name of the Java class that every bridge call here targets.
    /// </summary>
    private const string SDK_JAVA_CLASS = "com.ixnedex.zenvovio.sdk.JapanSdk";

    public static void pay(PayParams payParams)
    {
        DebugEx.LogFormatted("[ThirdParty] JapanGameSDK pay orderId:{0}, buyCount:{1}, totalPrice:{2}, productName:{3}, productDesc:{4}, gameServerId:{5}, payCallbackUrl:{6}, extraInfo:{7}" ,
            payParams.orderId,
            payParams.buyCount,
            payParams.totalPrice,
            payParams.productName,
            payParams.productDesc,
            payParams.gseId,
            payParams.payCallbackUrl,
            payParams.extraInfo);
        // pay passes eight arguments by position, so reordering them changes which Java parameter
        // receives each value.
        callStaticSdkApi("pay",
            payParams.orderId,
            payParams.buyCount,
            payParams.totalPrice,
            payParams.productName,
            payParams.productDesc,
            payParams.gseId,
            payParams.payCallbackUrl,
            payParams.extraInfo);
    }

    public static void onRoleCreate(RoleData roleData)
    {
        DebugEx.LogFormatted("[ThirdParty] onRoleCreate", roleData.roleId);

    }

    public static void onRoleLogin(RoleData roleData)
    {
    }

    public static void onRoleUpgrade(RoleData roleData)
    {
    }

    public static string getTroopsAppId()
    {
        // A new Java object is constructed on every call, so the Java class needs a public
        // no-argument constructor.
        using (AndroidJavaObject jo = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            string appId = jo.Call<string>("getTroopsAppId");
            return appId;
        }
    }

    public static string getYvImSdkAppId()
    {
        using (AndroidJavaObject jo = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            string appKey = jo.Call<string>("getYvImSdkAppId");
            return appKey;
        }
    }

    public static void sdkDataTracking(string metric, string jsonData)
    {
        callStaticSdkApi("sdkDataTracking", metric, jsonData);
    }
    
    #region Helper
    static void callSdkApi(string apiName, params object[] args)
    {
        log("[JapanGameSdk] Calling Japan SDK: {0}", apiName);
        using (AndroidJavaObject jo = new AndroidJavaObject(SDK_JAVA_CLASS))
        {
            jo.Call(apiName, args);
        }
    }

    static void callStaticSdkApi(string apiName, params object[] args)
    {
        log("[JapanGameSdk] Calling static Japan SDK: {0}", apiName);
        // AndroidJavaClass allows static calls without constructing an instance, unlike callSdkApi
        // above.
        using (var jo = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            jo.CallStatic(apiName, args);
        }
    }

    static void log(string msg, params object[] args)
    {
        // As in JapanCallbackMessage.Log, a message without args skips the formatted path.
        if (args.Length == 0)
        {
            DebugEx.Log(msg);
        }
        else
        {
            DebugEx.LogFormatted(msg, args);
        }
    }
    #endregion

}
