using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Weapon shop, inventory, kits, customization, the menu tutorial.</summary>
        static partial void BuildShop(Transform canvas);
    }
}
