// Stand-in for Google Play Games: PlayGamesPlatform, sign-in gives a local signed-in user; scores and achievements are not recorded and load empty.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>
        /// What GetIdToken and GetServerAuthCode hand out for the local user (there is no Google
        /// sign-in here).
        /// </summary>
        public const string LocalIdToken = "local-id-token";
        public const string LocalServerAuthCode = "local-server-auth-code";

        private static PlayGamesPlatform _instance;

        private readonly PlayGamesLocalUser _localUser;
        private static bool _signedInBefore;

        private PlayGamesPlatform()
        {
            _localUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Makes this platform the one Social hands its calls to.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        /// <summary>
        /// Signs the local user in and answers at once with success.
        /// </summary>
        /// <summary>
        /// A silent sign-in succeeds only once the local user has signed in with the dialog before
        /// (in this run); a sign-in with the dialog always succeeds.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            Authenticate((success, error) => { if (callback != null) callback(success); }, silent);
        }

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            if (!silent)
            {
                _signedInBefore = true;
            }
            _localUser.Authenticated = _signedInBefore;
            if (callback != null)
            {
                callback(_signedInBefore, _signedInBefore ? string.Empty : "Not signed in");
            }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        public bool IsAuthenticated()
        {
            return _localUser.Authenticated;
        }

        public void SignOut()
        {
            _localUser.Authenticated = false;
            _signedInBefore = false;
        }

        public string GetIdToken()
        {
            return IsAuthenticated() ? LocalIdToken : null;
        }

        public string GetServerAuthCode()
        {
            return IsAuthenticated() ? LocalServerAuthCode : null;
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            Answer(callback, IsAuthenticated());
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Answer(callback, IsAuthenticated());
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Answer(callback, IsAuthenticated());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Answer(callback, IsAuthenticated());
        }

        /// <summary>
        /// Answers the local user's profile for its own id; other ids are not known here.
        /// </summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            if (callback == null)
            {
                return;
            }
            bool asksLocalUser = IsAuthenticated() && Array.IndexOf(userIDs, _localUser.id) >= 0;
            callback(asksLocalUser ? new IUserProfile[] { _localUser } : new IUserProfile[0]);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null)
            {
                callback(new IAchievement[0]);
            }
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (callback != null)
            {
                callback(new IAchievementDescription[0]);
            }
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            if (callback != null)
            {
                callback(new LeaderboardScoreData(leaderboardId, new IScore[0]));
            }
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
        }

        private static void Answer(Action<bool> callback, bool success)
        {
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
