// Stand-in for Google Play Games: PlayGamesLocalUser, the local player, signed in through PlayGamesPlatform.Authenticate, with two friends.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        public const string LocalId = "local";
        public const string LocalName = "Local player";

        private readonly PlayGamesPlatform _platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
            : base(LocalName, LocalId, string.Empty)
        {
            _platform = platform;
        }

        internal bool Authenticated { get; set; }

        public bool authenticated
        {
            get { return Authenticated; }
        }

        public override UserState state
        {
            get { return Authenticated ? UserState.Online : UserState.Offline; }
        }

        private static readonly IUserProfile[] Friends =
        {
            new PlayGamesUserProfile("Friend One", "friend-1", "local://friend-1"),
            new PlayGamesUserProfile("Friend Two", "friend-2", "local://friend-2")
        };

        /// <summary>
        /// Unlike the plug-in, where friends holds only what LoadFriends fetched, this fixed list
        /// is there as soon as the user is signed in.
        /// </summary>
        public IUserProfile[] friends
        {
            get { return Authenticated ? Friends : new IUserProfile[0]; }
        }

        public void Authenticate(Action<bool> callback)
        {
            _platform.Authenticate(callback, false);
        }

        public void LoadFriends(Action<bool> callback)
        {
            _platform.LoadFriends(this, callback);
        }
    }
}
