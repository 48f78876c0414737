/*
 * Static facade between game code (much of it Lua) and one ThirdPartyBase backend held in a single
 * static field. OnGameBegin must come first: it picks the backend for the running platform and
 * initializes it, and until then every call reaches the DefaultWrapper stub. Each public method
 * logs its inputs and forwards to the current backend. Result callbacks are wrapped so they log
 * and skip a null caller callback. Lua arguments are converted on the way in: role tables become
 * RoleData through reflection, LuaFunctions become backend callbacks invoked with Call, and Lua
 * arrays become string arrays.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using LuaInterface;

public class ThirdPartyManager 
{
    /// <summary>
    /// Starts as the stub, so calls made before OnGameBegin get the stub's immediate failures
    /// rather than an exception.
    /// </summary>
    static ThirdPartyBase thirdParty = new DefaultWrapper();

    /// <summary>
    /// Public static but neither const nor readonly, so any caller can reassign these strings at
    /// run time.
    /// </summary>
    public static string LOGIN_PLATFROM_QQ = "qq";
    public static string LOGIN_PLATFROM_WECHAT = "wechat";

    /// <summary>
    /// Android and IPhonePlayer both get a fresh JapanWrapper. Any other platform, such as the
    /// editor or desktop, keeps whatever thirdParty already holds, which starts as DefaultWrapper.
    /// Each call builds a new instance and drops the previous one without Uninit.
    /// </summary>
    static void Init()
	{
		switch (Application.platform)
        {
            case RuntimePlatform.Android:
                thirdParty = new JapanWrapper();
                break;
            case RuntimePlatform.IPhonePlayer:
                thirdParty = new JapanWrapper();
                break;
            default:
                break;
        }

        // Logs the runtime type, which is the quickest way to see which backend was chosen.
        DebugEx.LogFormatted("[ThirdParty] The type of current third party: {0}", thirdParty.GetType());
	}

    public static ThirdPartyBase GetThirdParty()
    {
        return thirdParty;
    }

	/// <summary>
	/// Chooses the backend before initializing it, so Init runs on the new instance. Calling this
	/// twice replaces the backend and initializes the replacement again.
	/// </summary>
	public static void OnGameBegin(ThirdPartyInitCallback callback)
	{
		Init ();

        DebugEx.Log("[ThirdParty] Init ... ");

		thirdParty.Init ((success, channelId) => {
            DebugEx.LogFormatted("[ThirdParty] Init callback: success={0}, channelId = {1}", success, channelId);
			// A null callback is allowed; the result is then only logged.
			if (callback != null) {
                callback(success, channelId);
			}
		});
	}

	/// <summary>
	/// Only calls Uninit. thirdParty is left in place, so later calls still reach the same backend.
	/// </summary>
	public static void OnGameEnd()
	{
        DebugEx.Log("[ThirdParty] Uninit ... ");

		thirdParty.Uninit ();
	}

	public static void Login(ThirdPartyLoginCallback callback)
	{
        DebugEx.Log("[ThirdParty] Login ... ");

        // The token is passed through but left out of the log, while sid is logged under the label
        // uid.
        thirdParty.Login((success, sid, token, sdkID) => {
            DebugEx.LogFormatted("[ThirdParty] Login callback : success={0}, uid={1}, sdkID={2}", success, sid, sdkID);
			if (callback != null) {
				callback(success, sid, token, sdkID);
			}
		});
	}

    public static void LoginWithPlatform(string platform,ThirdPartyLoginCallback callback)
    {
        // Logs the same text as Login; only the callback log tells the two apart.
        DebugEx.Log("[ThirdParty] Login ... ");

        thirdParty.LoginWithPlatform(platform,(success,sid,token,sdkID) => {
            DebugEx.LogFormatted("[ThirdParty] Login with platform callback : success={0}, uid={1}, sdkID={2}", success, sid, sdkID);
            if (callback != null)
            {
                callback(success, sid, token, sdkID);
            }
        });
    }

	/// <summary>
	/// Forwards to the backend's Logout and passes its single success flag through.
	/// </summary>
	public static void Logout(ThirdPartyLogoutCallback callback)
	{
        DebugEx.Log("[ThirdParty] Logout ... ");

		thirdParty.Logout((success) => {
            DebugEx.LogFormatted("[ThirdParty] Logout callback : success={0}", success);
			if (callback != null) {
				callback(success);
			}
		});
	}

	/// <summary>
	/// The backend reports two flags, whether it handled the quit and whether it succeeded; the
	/// shown wrappers report false for both.
	/// </summary>
	public static void Quit(ThirdPartyQuitCallback callback)
	{
        DebugEx.Log("[ThirdParty] Quit ... ");

		thirdParty.Quit ((handled, success) => {
            DebugEx.LogFormatted("[ThirdParty] Quit callback: handled={0}, success={1}", handled, success);
			if (callback != null) {
				callback(handled, success);
			}
		});
	}

	/// <summary>
	/// Logs the main order fields before forwarding; payParams must be non-null or this log line
	/// throws before the backend is reached.
	/// </summary>
	public static void Pay(PayParams payParams, ThirdPartyPayCallback callback)
	{
        DebugEx.LogFormatted("[ThirdParty] Pay ... : orderId={0}, buyCount={1}, productPerPrice={2}, totalPrice={3}, productName={4},productDesc={5},gseId={6}", 
            payParams.orderId, payParams.buyCount, payParams.productPerPrice, payParams.totalPrice, payParams.productName, payParams.productDesc,payParams.gseId);

		thirdParty.Pay (payParams, (success, orderData) => {

            // orderData is nullable, and failure paths pass null, so orderSN is read only when a
            // value is present.
            if (orderData != null)
                DebugEx.LogFormatted("[ThirdParty] Pay callback: success={0}, orderID={1}", success, orderData.Value.orderSN);
            else
                DebugEx.LogFormatted("[ThirdParty] Pay callback: success={0}", success);
            
			if (callback != null) {
				callback(success, orderData);
			}
		});
	}
		
    /// <summary>
    /// Fills a new RoleData by reflection. Each public field takes the table entry whose key equals
    /// the field name, as a string through ToString, or null when the key is missing; table keys
    /// with no matching field are ignored. For example, a table with level = 5 sets the field named
    /// level to 5's ToString text. Every public field must accept a string, or SetValue throws.
    /// Each key is looked up twice, once to set and once to log.
    /// </summary>
    static RoleData GetRoleDataFromLuaTable(LuaTable roleDataTable)
    {
        System.Func<string, string> getValueWithKey = (key) => 
        { 
            return roleDataTable[key] == null ? null : roleDataTable [key].ToString ();
        };

        var roleData = new RoleData ();
        // Writing through the boxed obj and unboxing it at the end keeps the changes if RoleData
        // is a value type; for a reference type the cast back changes nothing.
        object obj = roleData;
        var t = roleData.GetType ();
        var fields = t.GetFields ();

        for (int i = 0; i < fields.Length; i++) 
        {
            var key = fields [i].Name;
            fields [i].SetValue (obj, getValueWithKey(key));
            DebugEx.LogFormatted ("set key {0} with value: {1}", key, getValueWithKey(key));
        }

        roleData = (RoleData)obj;
        return roleData;
    }

	/// <summary>
	/// These four role hooks each build a RoleData from the table and forward it to the matching
	/// backend method.
	/// </summary>
	public static void SetGameRoleData(LuaTable roleDataTable)
	{
        var roleData = GetRoleDataFromLuaTable(roleDataTable);
		thirdParty.SetGameRoleData (roleData);
	}

	public static void OnRoleCreate(LuaTable roleDataTable)
	{
        var roleData = GetRoleDataFromLuaTable(roleDataTable);
		thirdParty.OnRoleCreate (roleData);
	}

	public static void OnRoleLogin(LuaTable roleDataTable)
	{
        var roleData = GetRoleDataFromLuaTable(roleDataTable);
		thirdParty.OnRoleLogin (roleData);
	}

	public static void OnRoleUpgrade(LuaTable roleDataTable)
	{
        var roleData = GetRoleDataFromLuaTable(roleDataTable);
		thirdParty.OnRoleUpgrade (roleData);
	}

	public static void OnLogin(string accountId)
	{
		
	}

	/// <summary>
	/// The analytics hooks from here on log their arguments and forward them unchanged, with no
	/// validation or null checks.
	/// </summary>
	public static void OnEnterGameZone(string accountId, string gseId, string page)
	{
        DebugEx.LogFormatted("[ThirdParty] OnEnterGameZone ... : accountId={0}, gseId={1}, page={2}", accountId, gseId, page);
		thirdParty.OnEnterGameZone (accountId, gseId, page);
	}

	/// <summary>
	/// eventType is an enum, so the log shows its name.
	/// </summary>
	public static void OnNormalClick(string accountId, string gseId, string page, GameEvent eventType, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnNormalClick ... : accountId={0}, gseId={1}, page={2}, eventType={3}", accountId, gseId, page, eventType);
		thirdParty.OnNormalClick (accountId, gseId, page, eventType, roleId);
	}

	public static void OnGetMission(string missionId, string missionName, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnGetMission ... : missionId={0}, missionName={1}, accountId={2}, gseId={3}, page={4}, roleId={5}", missionId, missionName, accountId, gseId, page, roleId);
        thirdParty.OnGetMission( missionId,  missionName,  accountId,  gseId,  page, roleId);
	}

	public static void OnMissionFinish(string missionId, string missionName, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnMissionFinish ... : missionId={0}, missionName={1}, accountId={2}, gseId={3}, page={4}, roleId={5}", missionId, missionName, accountId, gseId, page, roleId);
		thirdParty.OnMissionFinish (missionId, missionName, accountId, gseId, page, roleId);
	}

	public static void OnClickStage(string gameStageId, string gameStageName, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnClickStage ... : gameStageId={0}, gameStageName={1}, accountId={2}, gseId={3}, page={4}, roleId={5}", gameStageId, gameStageName, accountId, gseId, page, roleId);
		thirdParty.OnClickStage (gameStageId ,gameStageName ,accountId ,gseId , page, roleId);
	}

	public static void OnStageFinsh(string gameStageId, string gameStageName, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnStageFinsh ... : gameStageId={0}, gameStageName={1}, accountId={2}, gseId={3}, page={4}, roleId={5}", gameStageId, gameStageName, accountId, gseId, page, roleId);
        thirdParty.OnStageFinsh(gameStageId, gameStageName, accountId, gseId, page, roleId);
	}

	/// <summary>
	/// roleId is forwarded but left out of this log, as in OnGiftClick, OnRewardClick and OnLogout.
	/// </summary>
	public static void OnSkillUpdateClick(int beforeLevel, int afterLevel, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnSkillUpdateClick ... : beforeLevel={0}, afterLevel={1}, accountId={2}, gseId={3}, page={4}", beforeLevel, afterLevel, accountId, gseId, page);
        thirdParty.OnSkillUpdateClick(beforeLevel, afterLevel, accountId, gseId, page, roleId);
	}

	public static void OnGiftClick(string giftId, string giftName, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnGiftClick ... : giftId={0}, giftName={1}, accountId={2}, gseId={3}, page={4}", giftId, giftName, accountId, gseId, page);
        thirdParty.OnGiftClick(giftId, giftName, accountId, gseId, page, roleId);
	}

	public static void OnRewardClick(string rewardId, string rewardSource, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnRewardClick ... : rewardId={0}, rewardSource={1}, accountId={2}, gseId={3}, page={4}", rewardId, rewardSource, accountId, gseId, page);
        thirdParty.OnRewardClick(rewardId, rewardSource, accountId, gseId, page, roleId);
	}

	public static void OnLogout(string taskId, string lastGameLevel, string accountId, string gseId, string page, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnLogout ... : taskId={0}, lastGameLevel={1}, accountId={2}, gseId={3}, page={4}", taskId, lastGameLevel, accountId, gseId, page);
        thirdParty.OnLogout( taskId,  lastGameLevel,  accountId,  gseId,  page, roleId);
	}

	public static void OnClickGuide(string roleId,string guideId, string accountId, string gseId, string page)
	{
        DebugEx.LogFormatted("[ThirdParty] OnClickGuide ... : roleId={0}, guideId={1}, accountId={2}, gseId={3}, page={4}", roleId, guideId, accountId, gseId, page);
        thirdParty.OnClickGuide( roleId, guideId,  accountId,  gseId,  page);
	}

	public static void OnGuideFinish(string roleId, string accountId, string gseId, string page)
	{
        DebugEx.LogFormatted("[ThirdParty] OnGuideFinish ... : roleId={0}, accountId={1}, gseId={2}, page={3}", roleId, accountId, gseId, page);
        thirdParty.OnGuideFinish(roleId, accountId, gseId, page);
	}

	/// <summary>
	/// Page start and stop both pass a GamePage value; the log leaves out roleId.
	/// </summary>
	public static void OnGamePageStart(string accountId, string gseId, GamePage pageType, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnGamePageStart ... : accountId={0}, gseId={1}, pageType={2}", accountId, gseId, pageType);
		thirdParty.OnGamePageStart (accountId, gseId, pageType, roleId);
	}

	public static void OnGamePageStop(string accountId, string gseId, GamePage pageType, string roleId)
	{
        DebugEx.LogFormatted("[ThirdParty] OnGamePageStop ... : accountId={0}, gseId={1}, pageType={2}", accountId, gseId, pageType);
		thirdParty.OnGamePageStop (accountId, gseId, pageType, roleId);
	}

	/// <summary>
	/// The Lua function gets both the success flag and the backend's data.
	/// </summary>
	public static void CheckActivityList(LuaFunction callback)
	{
        DebugEx.LogFormatted("[ThirdParty] CheckActivityList");
		thirdParty.OnGetActivityList ((success, data) => {
			if (callback != null)
            {
                callback.Call(success, data);
			}
		});
	}

    public static void ShareActivity(string identify, LuaFunction callback)
    {
        DebugEx.LogFormatted("[ThirdParty] ShareActivity .. : identify = {0}", identify);
        // Only success reaches Lua; the backend's data is dropped.
        thirdParty.OnShareActivity(identify, (success, data) => 
        {
            if (callback != null)
            {
                callback.Call(success);
            }
        });
    }

    /// <summary>
    /// Static factory that wraps a LuaFunction as a ThirdPartyActivityCallback. A null LuaFunction
    /// yields a callback that does nothing, so callers may omit either callback.
    /// </summary>
    static System.Func<LuaFunction, ThirdPartyActivityCallback> makeActivityCallback = (callback) =>
    {
        return (success, data) =>
        {
            if (callback != null)
            {
                callback.Call(success, data);
            }
        };
    };

    public static void CheckH5ActivityList(LuaFunction basicCallback, LuaFunction completionCallback)
    {
        DebugEx.LogFormatted("[ThirdParty] CheckH5ActivityList");
        // Builds two separate wrappers, one for the basic list and one for completion, so each Lua
        // function receives only its own result.
        thirdParty.OnGetH5ActivityList(makeActivityCallback(basicCallback), makeActivityCallback(completionCallback));
    }

    public static void JoinH5Activity(string identify, string callbackUrl, string extraInfo, LuaFunction callback)
    {
        DebugEx.LogFormatted("[ThirdParty] JoinH5Activity .. : identify = {0}", identify);
        // As in ShareActivity, only the success flag is passed to Lua.
        thirdParty.OnJoinH5Activity(identify, callbackUrl, extraInfo, (success, data) =>
        {
            if (callback != null)
            {
                callback.Call(success);
            }
        });
    }

    public static void SharePictureByWechat(byte[] picData, LuaFunction callback)
    {
        // picData.Length is read for the log, so a null array throws NullReferenceException before
        // anything is forwarded.
        DebugEx.LogFormatted("[ThirdParty] SharePictureByWechat .. : byte length = {0}", picData.Length);
        thirdParty.SharePictureByWechat(picData, (success) => 
        {
            if (callback != null)
            {
                callback.Call(success);
            }
        });

    }

    /// <summary>
    /// Synchronous: the backend's int is returned directly, with no callback.
    /// </summary>
    public static int QueryIdentityStatus()
    {
        DebugEx.Log("[ThirdParty] QueryIdentityStatus");
        return thirdParty.QueryIdentityStatus();
    }

    /// <summary>
    /// Synchronous bool query, returned unchanged.
    /// </summary>
    public static bool IsNeedShowIDAuthentication()
    {
        DebugEx.Log("[ThirdParty] IsNeedShowIDAuthentication");
        return thirdParty.IsNeedShowIDAuthentication();
    }

    public static void ShowIDAuthentication(string callbackUrl, string extraInfo, LuaFunction callback)
    {
        DebugEx.Log("[ThirdParty] ShowIDAuthentication");
        // The backend's single success flag goes straight to Lua.
        thirdParty.ShowIDAuthentication(callbackUrl, extraInfo, success => 
        {
            if( callback != null)
            {
                callback.Call(success);
            }
        });
    }

    public static void GetProductInfo(LuaTable productIDsTable, LuaFunction callback)
    {
        DebugEx.Log("[ThirdParty] GetProductInfo");

        // Copies the Lua array part into a string array in enumeration order; an empty table
        // forwards an empty array.
        var ids = new List<string> ();
        foreach (var id in productIDsTable.GetArrayEnumerator<string>())
        {
            ids.Add (id);
        }
        string[] ids_ary = ids.ToArray ();

        thirdParty.GetProductInfo (ids_ary, (success, data) => 
        {
            if( callback != null)
            {
                callback.Call(success, data);
            }
        });

    }

    public static void RateUs(LuaFunction callback)
    {
        DebugEx.Log("[ThirdParty] RateUs");

        // Lua gets two flags, success and show, exactly as the backend reports them.
        thirdParty.RateUs((success, show) => 
        {
            if( callback != null)
            {
                callback.Call(success, show);
            }
        });
    }

    public static void Translate(string srcText, int translateID, LuaFunction callback)
    {
        DebugEx.LogFormatted("[ThirdParty] Translate: {0}", srcText);

        // The backend's success flag, id and text are passed to Lua in that order.
        thirdParty.Translate(srcText, translateID, (success, id, dataStr) => 
        {
            if( callback != null)
            {
                callback.Call(success, id, dataStr);
            }
        });
    }

    public static void CheckAgentChargeSupport(LuaFunction callback)
    {
        DebugEx.Log("[ThirdParty] CheckAgentChargeSupport");

        // Lua gets just the support flag.
        thirdParty.CheckAgentChargeSupport((success) => 
        {
            if( callback != null)
            {
                callback.Call(success);
            }
        });
    }

    public static void SharePicture(byte[] data, LuaFunction callback)
    {
        // data.Length is read for the log, so a null array throws before forwarding.
        DebugEx.LogFormatted("[ThirdParty] SharePicture with bytes length: {0}", data.Length);

        thirdParty.SharePicture(data, (success) =>
            {
                if( callback != null)
                {
                    callback.Call(success);
                }
            });
    }

    public static void SdkDataTracking(string metric, string data)
    {
        // Logs through Debug.Log with string.Format rather than DebugEx. With JapanWrapper the
        // call ends in JapanGameSdk.sdkDataTracking.
        Debug.Log(string.Format("[ThirdParty] SdkDataTracking with metric: {0} and data: {1}",metric,data));
        thirdParty.SdkDataTracking(metric, data);
    }
}
