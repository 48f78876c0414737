/*
 * Connects the game to JapanGameSdk for payment and data tracking. Init creates a GameObject
 * carrying a JapanCallbackMessage receiver, and Pay routes the receiver's onPayed result back to
 * the caller. Login, platform login and quit report failure immediately.
 */
using UnityEngine;

public class JapanWrapper : ThirdPartyBase
{
    private JapanCallbackMessage receiver;

    public JapanWrapper()
    {

    }

    public override void Init(ThirdPartyInitCallback callback)
    {
        GameObject obj = new GameObject("Main Camera");
        receiver = obj.AddComponent<JapanCallbackMessage>();

        callback(true, null);
    }

    public override void Uninit()
    {
        // do nothing...
    }

    public override void Login(ThirdPartyLoginCallback callback)
    {
        callback(false, string.Empty, string.Empty, 0);
    }

    public override void LoginWithPlatform(string platform, ThirdPartyLoginCallback callback)
    {
        callback(false, string.Empty, string.Empty, 0);
    }

    public override void Quit(ThirdPartyQuitCallback callback)
    {
        callback(false, false);
    }

    public override void Pay(PayParams payParams, ThirdPartyPayCallback callback)
    {
        // The handler is set before pay starts so the result has a place to go. Each Pay replaces
        // it, so only the latest callback hears results, and a Pay before Init finds receiver
        // null.
        this.receiver.onPayed = (success, orderData) =>
        {
            callback(success, orderData);
        };
        JapanGameSdk.pay(payParams);
    }

    public override void SdkDataTracking(string metric, string data)
    {
        JapanGameSdk.sdkDataTracking(metric, data);
    }
}
