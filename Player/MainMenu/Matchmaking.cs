using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Matchmaking: multiplayer panel, custom games, joining a room.</summary>
        static partial void BuildMatchmaking(Transform canvas);
    }
}
