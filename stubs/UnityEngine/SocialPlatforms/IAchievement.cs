// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.IAchievement and IAchievementDescription, an achievement's progress and its text.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }

        double percentCompleted { get; }

        bool completed { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }

        string title { get; }

        Texture2D image { get; }

        string achievedDescription { get; }
    }
}
