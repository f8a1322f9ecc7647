using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The Tutorial scene (TutorialLoader loads it) and its prefabs.</summary>
        static partial void RegisterTutorialScene();
    }
}
