/*
 * Defines the contract that each SDK integration implements, so that game logic can drive login,
 * payment, quitting and analytics without knowing which SDK is in use. Init, Uninit, Login, Quit
 * and Pay are abstract and must be provided. Every other member is virtual, with a default that
 * does nothing, returns an empty string, or returns a fixed answer. Results come back through the
 * callback arguments, so a subclass that does not override a callback-taking method never invokes
 * that callback.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

// LogicSystem to handle with sdk
public abstract class ThirdPartyBase
{
    // game login
    public abstract void Init(ThirdPartyInitCallback callback);

    // game destroy
    public abstract void Uninit();

    // sdk account system login
    public abstract void Login(ThirdPartyLoginCallback callback);

    /// <summary>
    /// The default ignores the platform and never calls back; Login is the only abstract sign-in
    /// path.
    /// </summary>
    public virtual void LoginWithPlatform(string platform, ThirdPartyLoginCallback callback) { }

    // sdk account sysyem logout
    public virtual void Logout(ThirdPartyLogoutCallback callback) { }

    // game quit
    public abstract void Quit(ThirdPartyQuitCallback callback);

    // pay
    public abstract void Pay(PayParams payParams, ThirdPartyPayCallback callback);

    /// <summary>
    /// Returns an empty string by default, for SDKs without this id; JapanGameSdk has matching
    /// getters that a subclass can return instead.
    /// </summary>
    public virtual string GetYvImSdkAppId() { return string.Empty;  }

    public virtual string GetTroopsAppId() { return string.Empty; }

    /// <summary>
    /// This hook and the role and analytics hooks below default to no-ops, so a subclass overrides
    /// only the events its SDK reports.
    /// </summary>
    public virtual void SetGameRoleData(RoleData roleData) { }

    public virtual void OnRoleCreate(RoleData roleData) { }

    public virtual void OnRoleLogin(RoleData roleData) { }

    public virtual void OnRoleUpgrade(RoleData roleData) { }
    public virtual void OnEnterGameZone(string accountId, string gseId, string page) { }


    public virtual void OnNormalClick(string accountId, string gseId, string page, GameEvent eventType, string roleId) { }


    public virtual void OnGetMission(string missionId, string missionName, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnMissionFinish(string missionId, string missionName, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnClickStage(string gameStageId, string gameStageName, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnStageFinsh(string gameStageId, string gameStageName, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnSkillUpdateClick(int beforeLevel, int afterLevel, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnGiftClick(string giftId, string giftName, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnRewardClick(string rewardId, string rewardSource, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnLogout(string taskId, string lastGameLevel, string accountId, string gseId, string page, string roleId) { }


    public virtual void OnClickGuide(string roleId, string guideId, string accountId, string gseId, string page) { }


    public virtual void OnGuideFinish(string roleId, string accountId, string gseId, string page) { }


    public virtual void OnGamePageStart(string accountId, string gseId, GamePage pageType, string roleId) { }


    public virtual void OnGamePageStop(string accountId, string gseId, GamePage pageType, string roleId) { }


    public virtual void OnGetActivityList(ThirdPartyActivityCallback callback) { }
    public virtual void OnShareActivity(string identify, ThirdPartyActivityCallback callback) { }
    /// <summary>
    /// Takes two callbacks, one for the basic list and one for completion data, matching the
    /// separate GetH5ActivityList and GetH5ActivityCompletion callback types.
    /// </summary>
    public virtual void OnGetH5ActivityList(ThirdPartyActivityCallback basicCallback, ThirdPartyActivityCallback completionCallback) { }

    public virtual void OnJoinH5Activity(string identify, string callbackUrl, string extraInfo, ThirdPartyActivityCallback callback) { }

    /// <summary>
    /// Receives raw image bytes; the default discards them and never calls back.
    /// </summary>
    public virtual void SharePictureByWechat(byte[] picData,System.Action<bool> callback) { }

    public virtual string GetSharePlatformName() { return string.Empty; }
    
    /// <summary>
    /// Without an override, every player counts as adult and ID authentication is never shown.
    /// </summary>
    public virtual int QueryIdentityStatus() { return (int)IDENTITY_STATUS.IDENTITY_TYPE_ADULT;}
    public virtual bool IsNeedShowIDAuthentication() { return false; }

    public virtual void ShowIDAuthentication(string callbackUrl, string extraInfo, System.Action<bool> action) { }
    public virtual void ShowAccountManager() { }

    public virtual void GetProductInfo(string[] productIds, ThirdPartyProductInfoCallback callback) { }
    public virtual void RateUs(System.Action<bool, bool> callback) { }

    public virtual void Translate(string srcText, int transID, System.Action<bool, int, string> callback) { }

    public virtual void CheckAgentChargeSupport(System.Action<bool> callback) { }

    public virtual void SharePicture(byte[] data, System.Action<bool> callback) { }
    /// <summary>
    /// Receives a metric name and a data string, the same pair that JapanGameSdk.sdkDataTracking
    /// forwards to Java.
    /// </summary>
    public virtual void SdkDataTracking(string metric, string data) { }
}
