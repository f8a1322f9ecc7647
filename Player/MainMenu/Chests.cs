using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Chests, daily bonus, offers, in-app shop, ads.</summary>
        static partial void BuildChests(Transform canvas);
    }
}
