// Stand-in for UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces: there is no Game Center, so nobody signs in and nothing is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        string id { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
    }

    // The signed-out local user.
    internal class LocalUser : ILocalUser
    {
        public string userName
        {
            get { return string.Empty; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public bool underage
        {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        private static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_LocalUser; }
        }

        /// <summary>
        /// Calls back at once with an empty array. Unity would load the signed-in user's
        /// achievements from the platform.
        /// </summary>
        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null)
            {
                callback(new IAchievement[0]);
            }
        }

        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (callback != null)
            {
                callback(new IAchievementDescription[0]);
            }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// An empty body. Unity opens the platform's achievements screen here.
        /// </summary>
        public static void ShowAchievementsUI()
        {
        }

        /// <summary>
        /// An empty body. Unity opens the platform's leaderboard screen here.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
        }
    }
}
