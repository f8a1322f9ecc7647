using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle's bomb mode, grenades, C4, medkits, destructibles and effect pools.</summary>
        static partial void BuildBattleModes();
    }
}
