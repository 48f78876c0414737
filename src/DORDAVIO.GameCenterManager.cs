/*
 * Adapts a Game Center manager to the ThirdPartyBase contract. Init fetches the manager through
 * LuaHelper and reports success, and Login authenticates through it. Quitting, payment and
 * platform login report failure at once.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using SimpleFramework;

public class GameCenterWrapper : ThirdPartyBase
{
    GameCenterManager gameCenterMgr;

    public GameCenterWrapper()
    {

    }

    public override void Init(ThirdPartyInitCallback callback)
    {
        gameCenterMgr = SimpleFramework.LuaHelper.GetGameCenterManager();

        callback(true, null);
    }

    public override void Uninit()
    {
        
    }

    public override void Login(ThirdPartyLoginCallback callback)
    {
        // Init must run first, because gameCenterMgr stays null until then. The callback fires
        // when Authenticate answers, with the user id only on success and always an empty token.
        gameCenterMgr.Authenticate((success, userInfo) => 
        {

            var id = success ? userInfo.id : string.Empty;
            callback(success, id, string.Empty, SDKID.GAME_CENTER);
        });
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
        callback(false, null);
    }

    
}
