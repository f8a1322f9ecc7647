// Stand-in for Google Play Games: GooglePlayGames.BasicApi leaderboard request options and LeaderboardScoreData, one page of a leaderboard.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores
    }

    public enum LeaderboardCollection
    {
        Public
    }

    public enum LeaderboardTimeSpan
    {
        AllTime
    }

    public class LeaderboardScoreData
    {
        public LeaderboardScoreData(string leaderboardId, IScore[] scores)
        {
            Id = leaderboardId;
            Scores = scores;
        }

        public string Id { get; private set; }

        public IScore[] Scores { get; private set; }
    }
}
