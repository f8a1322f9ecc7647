// Stand-in for Google Play Games: PlayGamesPlatform, sign-in gives a local signed-in user; the scores and achievements reported while signed in are kept (in this run) and load back.
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>Steps of an incremental achievement (the console's count is not known here).</summary>
        public const int IncrementalSteps = 100;

        private readonly PlayGamesLocalUser _localUser;
        private readonly Dictionary<string, PlayGamesAchievement> _achievements = new Dictionary<string, PlayGamesAchievement>();
        private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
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
        /// Set by the Player or a test: the local user refuses the next sign-in dialog (the one the
        /// start shows), and accepts the ones after it.
        /// </summary>
        public static bool RefuseNextSignIn;

        /// <summary>
        /// A silent sign-in succeeds only once the local user has signed in with the dialog before
        /// (in this run); a sign-in with the dialog succeeds unless RefuseNextSignIn is set.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            Authenticate((success, error) => { if (callback != null) callback(success); }, silent);
        }

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            if (!silent && RefuseNextSignIn)
            {
                // The user closes the dialog: the sign-in state stays as it was.
                RefuseNextSignIn = false;
                if (callback != null)
                {
                    callback(false, "Sign-in refused");
                }
                return;
            }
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
            if (IsAuthenticated())
            {
                PlayGamesAchievement achievement = Achievement(achievementID, false);
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, Math.Min(progress, 100.0));
                achievement.completed = achievement.percentCompleted >= 100.0;
            }
            Answer(callback, IsAuthenticated());
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (IsAuthenticated())
            {
                PlayGamesAchievement achievement = Achievement(achievementID, true);
                achievement.currentSteps = Math.Min(achievement.currentSteps + steps, achievement.totalSteps);
                achievement.percentCompleted = 100.0 * achievement.currentSteps / achievement.totalSteps;
                achievement.completed = achievement.currentSteps >= achievement.totalSteps;
            }
            Answer(callback, IsAuthenticated());
        }

        /// <summary>Keeps the local user's best score on the board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (IsAuthenticated())
            {
                long best;
                _scores[board] = _scores.TryGetValue(board, out best) ? Math.Max(best, score) : score;
            }
            Answer(callback, IsAuthenticated());
        }

        private PlayGamesAchievement Achievement(string id, bool incremental)
        {
            PlayGamesAchievement achievement;
            if (!_achievements.TryGetValue(id, out achievement))
            {
                achievement = new PlayGamesAchievement();
                achievement.id = id;
                achievement.title = id;
                achievement.achievedDescription = id;
                achievement.isIncremental = incremental;
                achievement.totalSteps = incremental ? IncrementalSteps : 0;
                _achievements[id] = achievement;
            }
            return achievement;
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

        /// <summary>The achievements reported so far.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null)
            {
                callback(_achievements.Values.ToArray<IAchievement>());
            }
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (callback != null)
            {
                callback(_achievements.Values.ToArray<IAchievementDescription>());
            }
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            if (callback != null)
            {
                long score;
                IScore[] scores = _scores.TryGetValue(leaderboardId, out score) ? new IScore[] { new PlayGamesScore(_localUser.id, score) } : new IScore[0];
                callback(new LeaderboardScoreData(leaderboardId, scores));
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
