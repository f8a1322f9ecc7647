using System;
using UnityEngine;

namespace LegionPlayer
{
    /// <summary>
    /// One short builder per scene the code loads: each creates the scene's root objects with the
    /// project's components that the code looks up, as the scene asset would.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The proxy address the Model is created with (the servers' stand-in).</summary>
        public static string ProxyAddress;

        public static void RegisterAll()
        {
            EngineLoop.RegisterScene("Preloader", () => { });
            EngineLoop.RegisterScene("MainMenu", () => { });
        }
    }
}
