/*
 * Connects the game to Unity's Social API: it signs in the local user, reports achievement
 * progress and leaderboard scores, and opens the platform's achievement and leaderboard screens.
 * Authenticate stores the caller's callback. When the platform answers, HandleAuthenticated logs
 * the user, requests achievements and their descriptions on success, then reports the result to
 * the stored callback. Reporting and showing calls do nothing until the local user is
 * authenticated.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour {
    /// <summary>
    /// Receives the result and Social.localUser, which is passed even when sign-in failed.
    /// </summary>
    public delegate void AuthCallback(bool success, UnityEngine.SocialPlatforms.ILocalUser userInfo);
    
    private AuthCallback authCallback;

	void Start () {
	
	}

    public void Authenticate(AuthCallback authCallback) {
        // Only the latest callback is kept; a second Authenticate before the first answer replaces
        // it.
        this.authCallback = authCallback;
        Social.localUser.Authenticate(HandleAuthenticated);
    }

    private void HandleAuthenticated(bool success) {
        Debug.Log("*** HandleAuthenticated: success = " + success);
        
        string status = "UserName:" + Social.localUser.userName + "\nUser ID:" + Social.localUser.id + " \nIsUnderage: " + Social.localUser.underage;
        Debug.Log(status);
        
        if(success) {
            // Request loaded achievements, and register a callback for processing them
            Social.LoadAchievements(HandleAchievementsLoaded);
            
            // Load achievement descriptions and register a callback for processing them
            Social.LoadAchievementDescriptions(HandleAchievementDescriptionsLoaded);
        }
        
        if(authCallback != null) {
            // Runs after the achievement loads have been requested, not after they finish.
            authCallback(success, Social.localUser);
        }
    }
    
    private void HandleFriendsLoaded(bool success) {
        Debug.Log("*** HandleFriendsLoaded: success = " + success);
        foreach(UnityEngine.SocialPlatforms.IUserProfile friend in Social.localUser.friends) {
            Debug.Log("*   friend = " + friend);
        }
    }
    
    private void HandleAchievementsLoaded(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
        Debug.Log("*** HandleAchievementsLoaded");
        foreach(UnityEngine.SocialPlatforms.IAchievement achievement in achievements) {
            Debug.Log("*   achievement = " + achievement);
        }
    }
    
    private void HandleAchievementDescriptionsLoaded(UnityEngine.SocialPlatforms.IAchievementDescription[] achievementDescriptions) {
        Debug.Log("*** HandleAchievementDescriptionsLoaded");
        foreach(UnityEngine.SocialPlatforms.IAchievementDescription achievementDescription in achievementDescriptions) {
            Debug.Log("*   achievementDescription = " + achievementDescription);
        }
    }
    
    // 在iPhone中，GameCenter提供了成就系统的UI,
    // 调用Social.ShowAchievementsUI()方法就可以显示。
    // 在其他android、windows phone平台，
    // 由于没有替代的ui实现，所以得自已写ui 。
    public void ReportProgress(string achievementId, double progress) {
        if(Social.localUser.authenticated) {
            // Results are only logged, by HandleProgressReported.
            Social.ReportProgress(achievementId, progress, HandleProgressReported);
        }
    }
    
    private void HandleProgressReported(bool success)
    {
        Debug.Log("*** 成就进度上传: success = " + success);
    }
    
    public void ShowAchievements()
    {
        if(Social.localUser.authenticated) {
            Social.ShowAchievementsUI();
        }
    }

    #region Leaderboard
    
    // 在iPhone中，GameCenter提供了排行榜的UI,
    // 调用Social.ShowLeaderboardUI()方法就可以显示。
    // 在其他android、windows phone平台，
    // 由于没有替代的ui实现，所以得自已写ui 。
    public void ReportScore(string leaderboardId, long score)
    {
        if(Social.localUser.authenticated) {
            // Social.ReportScore takes the score before the leaderboard id, the reverse of this
            // method's parameter order.
            Social.ReportScore(score, leaderboardId, HandleScoreReported);
        }
    }
    
    public void HandleScoreReported(bool success)
    {
        Debug.Log("*** 排名积分上传: success = " + success);        
    }
    
    public void ShowLeaderboard()
    {
        if(Social.localUser.authenticated) {
            Social.ShowLeaderboardUI();
        }
    }
    
    #endregion
}
