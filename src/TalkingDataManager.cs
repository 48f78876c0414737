/*
 * Routes analytics calls: RunStart starts TalkingDataGA and TalkingDataAD and sets a static flag,
 * OnCreateRole and OnLogin forward to TalkingDataAD without checking that flag, and each
 * component's OnDestroy ends the GA session only when the flag is set.
 */
using UnityEngine;

public class TalkingDataManager : MonoBehaviour {

	public static bool isTdgaStarted = false;

	// Use this for initialization
	void Start () {
	
		Debug.Log("TalkingDataManager.Component.onStart");
	}

	/**
	 * 初始化统计模块
	 */
	public static void RunStart(string channelId)
	{
        Debug.Log("TalkingDataManager Run Start" + channelId);
		TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", channelId);
		TalkingDataAD.OnStart(channelId);
		// Set only after both start calls return; because it is static, the OnDestroy of every
		// TalkingDataManager instance sees it.
		isTdgaStarted = true;
	}

	/**
	 * 上报创建角色事件
	 */
	public static void OnCreateRole(string roleName)
	{
		DebugEx.Log("TalkingDataManager OnCreateRole : " + roleName);
		TalkingDataAD.OnCreateRole(roleName);
	}

	/**
	 * 上报切换帐号事件
	 */
	public static void OnLogin(string account)
	{
		DebugEx.Log("TalkingDataManager OnLogin with acount : " + account);
		TalkingDataAD.OnLogin(account);
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy(){
		if (isTdgaStarted)
		{
			TalkingDataGA.OnEnd();
			Debug.Log("TalkingDataManager.onDestroy");
		}
	}

	void Awake(){
		Debug.Log("TalkingDataManager.Awake");
	}

	void OnEnable() {
		Debug.Log ("TalkingDataManager.OnEnable"); 
	}
	
	void OnDisable() {
		Debug.Log ("TalkingDataManager.OnDisable");
	}
}
