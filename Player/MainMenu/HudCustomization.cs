using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle HUD layout customization panel (CustomizationUI) of the menu.</summary>
        static partial void BuildHudCustomization(Transform canvas);
    }
}
