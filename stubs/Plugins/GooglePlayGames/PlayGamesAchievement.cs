// Stand-in for Google Play Games: PlayGamesAchievement, an achievement's progress and text; its icon is a blank placeholder.
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesAchievement : IAchievement, IAchievementDescription
    {
        private Texture2D _image;

        public string id { get; set; }

        public string title { get; set; }

        public string achievedDescription { get; set; }

        public bool isIncremental { get; set; }

        public int currentSteps { get; set; }

        public int totalSteps { get; set; }

        public double percentCompleted { get; set; }

        public bool completed { get; set; }

        public Texture2D image
        {
            get { return _image; }
        }

        /// <summary>
        /// Sets image to a blank placeholder (no icon art here) and ends.
        /// </summary>
        public IEnumerator WaitLoadIcon()
        {
            if (_image == null)
            {
                _image = new Texture2D(64, 64);
            }
            yield break;
        }
    }
}
