using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Clans, chat, friends, leaderboards, achievements, account linking.</summary>
        static partial void BuildSocial(Transform canvas);
    }
}
