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
            Scenes.RegisterAll();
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
