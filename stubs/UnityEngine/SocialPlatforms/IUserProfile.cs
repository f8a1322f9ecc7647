// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.IUserProfile and UserState, a player as a social platform shows them.
namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline,
        Playing
    }

    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }

        UserState state { get; }

        Texture2D image { get; }
    }
}
