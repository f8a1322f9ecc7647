using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle scenes (one builder for the maps' scene names) and the Tutorial scene.</summary>
        static partial void RegisterBattleScenes();
    }
}
