using System;
using System.IO;
using LegionPlayer;
using LegionServers;
using UnityEngine;

namespace Legion.Tests
{
    /// <summary>
    /// Starts the servers' stand-in on 127.0.0.1 and registers the Player's scene builders, as the
    /// Player's start does; each test then loads a scene and runs frames.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public StandInServers Servers { get; private set; }

        public ProgramFixture()
        {
            Environment.SetEnvironmentVariable("LEGION_DATA_PATH", Path.Combine(Path.GetTempPath(), "LegionTests-" + Guid.NewGuid().ToString("N")));
            Servers = StandInServers.Start(0, 0, null);
            Scenes.ProxyAddress = Servers.ProxyAddress;
        }

        /// <summary>A fresh engine (no objects, no prefs, Photon back at its start) with the Player's scenes.</summary>
        public void ResetEngine()
        {
            EngineLoop.Reset();
            PhotonNetwork.StandIn.Reset();
            PlayerPrefs.DeleteAll();
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            // Statics that a new run of the program starts without.
            typeof(Authorization).GetField("_authorizedAsGuest", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            Scenes.RegisterAll();
        }

        /// <summary>The Model of the scene's LegionCoreHolder, or null.</summary>
        public static CaltaTix.Legion.Model CoreModel()
        {
            CaltaTix.Legion.LegionCoreHolder holder = UnityEngine.Object.FindObjectOfType<CaltaTix.Legion.LegionCoreHolder>();
            return holder != null ? holder.CoreModel : null;
        }

        /// <summary>
        /// Loads MainMenu as a returning guest and runs frames until the player is signed in and the
        /// menu shows its main panel; returns the Model.
        /// </summary>
        public CaltaTix.Legion.Model SignIn()
        {
            PlayerPrefs.SetInt("AUTHORIZATION_ACCEPTED", 1);
            EngineLoop.LoadScene("MainMenu");
            Xunit.Assert.True(EngineLoop.RunUntil(() => CoreModel() != null && CoreModel().IsDataLoadComplete
                && UnityEngine.Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu, 3000));
            return CoreModel();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Servers.Dispose();
        }
    }

    [Xunit.CollectionDefinition("Program")]
    public class ProgramCollection : Xunit.ICollectionFixture<ProgramFixture>
    {
    }
}
