/*
 * Provides static entry points for starting the service, view and notification control, sharing,
 * language and deep links. Methods that expect a reply take a MonoBehaviour and a string Callback.
 * Every body here is empty or returns a constant false, except HanldeApplicationPause, which
 * forwards the pause flag to KTPlayAndroid.
 */
using UnityEngine;

public class KTPlayCommon : MonoBehaviour
{
	public delegate void Callback(string s);

	public static void InitKTPlay()
	{
	}

	public static void startWithAppKey(string appKey, string appSecret)
	{
	}

	/// <summary>
	/// Passes pauseStatus unchanged to KTPlayAndroid.
	/// </summary>
	public static void HanldeApplicationPause(bool pauseStatus)
	{
		KTPlayAndroid.HanldeApplicationPause(pauseStatus);
	}

	public static void SetViewDidAppearCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetViewDidDisappearCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetOnSoundStartCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetOnSoundStopCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetDidDispatchRewardsCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetActivityStatusChangedCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetAvailabilityChangedCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void SetDeepLinkCallback(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void Show()
	{
	}

	public static void ShowInterstitialNotification(MonoBehaviour obj, Callback callbackMethod, string identifier)
	{
	}

	/// <summary>
	/// Returns false for every identifier, so a check on it before ShowInterstitialNotification
	/// always fails.
	/// </summary>
	public static bool HasInterstitialNotification(string identifier)
	{
		return false;
	}

	public static void RequestInterstitialNotification(string identifier)
	{
	}

	public static void Dismiss()
	{
	}

	public static bool IsEnabled()
	{
		return false;
	}

	public static bool IsShowing()
	{
		return false;
	}

	public static void ShareImageToKT(string imagePath, string title, string description)
	{
	}

	public static void ShareVideoToKT(string videoPath, string title, string description)
	{
	}

	public static void SetNotificationEnabled(bool enabled)
	{
	}

	/// <summary>
	/// Returns false whatever languages are passed.
	/// </summary>
	public static bool SetLanguage(string preferredLanguage, string alternateLanguage)
	{
		return false;
	}

	public static void OpenDeepLink(string deepLinkId)
	{
	}
}
