// Stand-in for Google Play Games: PlayGamesUserProfile, a player's profile; its avatar is a blank placeholder.
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        private Texture2D _image;

        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }

        public string userName { get; private set; }

        public string id { get; private set; }

        public string AvatarURL { get; private set; }

        public virtual UserState state
        {
            get { return UserState.Online; }
        }

        public Texture2D image
        {
            get { return _image; }
        }

        /// <summary>
        /// Sets image to a blank placeholder (no avatar art here) and ends.
        /// </summary>
        public IEnumerator LoadImage()
        {
            if (_image == null)
            {
                _image = new Texture2D(96, 96);
            }
            yield break;
        }
    }
}
