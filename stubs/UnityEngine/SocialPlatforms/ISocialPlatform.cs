// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.ISocialPlatform, what a social platform answers.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's interface has more members, such as LoadScores and ShowLeaderboardUI; this stub
    /// declares only these.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void Authenticate(ILocalUser user, Action<bool> callback);

        void LoadFriends(ILocalUser user, Action<bool> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);

        void LoadAchievements(Action<IAchievement[]> callback);

        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);

        void ShowAchievementsUI();
    }
}
