using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The main menu shell: panels, profile labels, notifications, rewards, level up.</summary>
        static partial void BuildMenuShell(Transform canvas);
    }
}
