// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.IScore, one entry of a leaderboard.
namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string userID { get; }

        long value { get; }
    }
}
