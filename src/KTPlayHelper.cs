/*
 * Lua-facing static wrapper whose methods return without effect, apart from two fixed answers and
 * one stored callback. IsEnabled always reports false and IsNicknameChanged always reports true,
 * so callers that check IsEnabled first skip the rest. No method here reads any of the callback
 * fields.
 */
using UnityEngine;
using LuaInterface;

public static class KTPlayHelper
{
    /// <summary>
    /// Each field matches one Set...Delegate method by name. Apart from dispatchRewardsCB, none is
    /// ever assigned, so they keep their default null.
    /// </summary>
    private static LuaFunction viewDidAppearCB;
    private static LuaFunction viewDidDisappearCB;
    private static LuaFunction activityStatusChangedCB;
    private static LuaFunction availabilityChangedCB;
    private static LuaFunction deepLinkCB;
    private static LuaFunction soundStartCB;
    private static LuaFunction soundStopCB;
    private static LuaFunction dispatchRewardsCB;

    public static void Init()
    {
    }

    public static void LoginWithGameUser(string gameUserId, LuaFunction func)
    {
    }

    public static void UpdateProfile(string nickName, string avatarPath, int gender, LuaFunction func)
    {
    }

    /// <summary>
    /// Returns a fixed true, unaffected by login, logout or profile updates.
    /// </summary>
    public static bool IsNicknameChanged() { return true; }

    public static void Logout()
    {
    }

    public static bool IsEnabled()
    {
        return false;
    }

    public static void Show()
    {
    }

    public static void SetViewDidAppearDelegate(LuaFunction _viewDidAppearCB)
    {
    }

    public static void InvokeViewDidAppearCB()
    {
    }

    public static void SetViewDidDisappearDelegate(LuaFunction _viewDidDisappearCB)
    {
    }

    public static void InvokeViewDidDisappearCB()
    {
    }

    public static void SetActivityStatusChangedDelegate(LuaFunction _activityStatusChangedCB)
    {
    }

    public static void InvokeActivityStatusChangedCB(bool hasActivityStatus)
    {
    }

    public static void SetAvailabilityChangedDelegate(LuaFunction _availabilityChangedCB)
    {
    }

    public static void InvokeAvailabilityChangedCB(bool isEnbled)
    {
    }

    public static void SetDeepLinkDelegate(LuaFunction _deepLinkCB)
    {
    }

    public static void InvokeDeepLinkCB(string linkScheme)
    {
    }

    public static void SetSoundStartDelegate(LuaFunction _soundStartCB)
    {
    }

    public static void InvokeSoundStartCB()
    {
    }

    public static void SetSoundStopDelegate(LuaFunction _soundStopCB)
    {
    }

    public static void InvokeSoundStopCB()
    {
    }

    public static void SetLanguage(string preferredLanguage, string _alternateLanguage)
    {
    }

    /// <summary>
    /// A null argument is ignored, so it cannot clear a callback set earlier; the last non-null
    /// call wins.
    /// </summary>
    public static void SetDidDispatchRewardsDelegate(LuaFunction _dispatchRewardsCB)
    {
        if (_dispatchRewardsCB != null)
        {
            dispatchRewardsCB = _dispatchRewardsCB;
        }
    }

    /// <summary>
    /// Returns without calling the stored dispatchRewardsCB, so a callback set above is never run
    /// from here.
    /// </summary>
    public static void InvokeDidDispatchRewardsCB(KTPlayReward reward)
    {
    }

    public static void ReportScore(long score, string leaderboardId, string scoreTag)
    {
    }

    public static void OpenDeepLink(string deepLinkId)
    {
    }

    public static void SetNotificationEnabled(bool enabled)
    {
    }

    public static void SetUserProfileLocks(int properties)
    {
    }
}
