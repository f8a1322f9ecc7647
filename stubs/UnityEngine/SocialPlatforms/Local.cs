// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.Local, the default platform: a local user who is signed in once Authenticate is called; nothing is recorded.
using System;

namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        private readonly LocalUser _localUser;

        public Local()
        {
            _localUser = new LocalUser(this);
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            _localUser.Authenticated = true;
            Answer(callback, true);
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            Answer(callback, _localUser.authenticated);
        }

        /// <summary>
        /// This stub calls back false before Authenticate and true after, and ReportScore does the
        /// same. Unity's Local logs an error instead and skips the callback while no user is signed
        /// in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Answer(callback, _localUser.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Answer(callback, _localUser.authenticated);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            if (callback != null)
            {
                callback(new IUserProfile[0]);
            }
        }

        /// <summary>
        /// This stub always answers with an empty array. Unity's Local answers with the
        /// achievements reported so far.
        /// </summary>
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

        public void ShowAchievementsUI()
        {
        }

        private static void Answer(Action<bool> callback, bool success)
        {
            if (callback != null)
            {
                callback(success);
            }
        }

        private class LocalUser : ILocalUser
        {
            private readonly Local _platform;

            public LocalUser(Local platform)
            {
                _platform = platform;
            }

            public bool Authenticated;

            public bool authenticated
            {
                get { return Authenticated; }
            }

            public IUserProfile[] friends
            {
                get { return new IUserProfile[0]; }
            }

            public string userName
            {
                get { return "Local player"; }
            }

            public string id
            {
                get { return "local"; }
            }

            public UserState state
            {
                get { return Authenticated ? UserState.Online : UserState.Offline; }
            }

            public Texture2D image
            {
                get { return null; }
            }

            public void Authenticate(Action<bool> callback)
            {
                _platform.Authenticate(this, callback);
            }

            public void LoadFriends(Action<bool> callback)
            {
                _platform.LoadFriends(this, callback);
            }
        }
    }
}
