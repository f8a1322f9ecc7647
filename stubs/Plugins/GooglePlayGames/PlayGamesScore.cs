// Stand-in for Google Play Games: PlayGamesScore, one player's entry of a leaderboard.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesScore : IScore
    {
        public PlayGamesScore(string playerId, long score)
        {
            userID = playerId;
            value = score;
        }

        public string userID { get; private set; }

        public long value { get; private set; }
    }
}
