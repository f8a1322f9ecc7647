using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The balance tool's scene.</summary>
        static partial void RegisterToolScenes();
    }
}
