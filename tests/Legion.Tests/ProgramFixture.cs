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
            _storedProfile = Servers.Store.Profile.DeepClone().AsObject();
        }

        private readonly System.Text.Json.Nodes.JsonObject _storedProfile;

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
            // The servers' stored profile goes back to the data file's, whatever an earlier test changed.
            Servers.Store.UpdateProfile(p =>
            {
                p.Clear();
                foreach (var field in _storedProfile)
                    p[field.Key] = field.Value.DeepClone();
            });
        }

        /// <summary>The Model of the scene's LegionCoreHolder, or null.</summary>
        public static CaltaTix.Legion.Model CoreModel()
        {
            CaltaTix.Legion.LegionCoreHolder holder = UnityEngine.Object.FindObjectOfType<CaltaTix.Legion.LegionCoreHolder>();
            return holder != null ? holder.CoreModel : null;
        }

        /// <summary>
        /// Loads MainMenu as a returning guest and runs frames until the player is signed in and the
        /// menu shows its main panel; answers the rate box that the menu's start shows; returns the Model.
        /// </summary>
        public CaltaTix.Legion.Model SignIn()
        {
            PlayerPrefs.SetInt("AUTHORIZATION_ACCEPTED", 1);
            EngineLoop.LoadScene("MainMenu");
            Xunit.Assert.True(EngineLoop.RunUntil(() => CoreModel() != null && CoreModel().IsDataLoadComplete
                && UnityEngine.Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu
                && GameObject.Find(RateBoxOk) != null, 3000));
            LegionPlayer.Commands.Click(GameObject.Find(RateBoxOk));
            return CoreModel();
        }

        /// <summary>The Ok of the rate box (RateChecker), which asks at each start of the menu.</summary>
        public const string RateBoxOk = "Canvas/MessageBox/Root/MessageChoose/Ok";

        /// <summary>
        /// Signs in and enters a Photon room alone, which loads Map_Dust with Quark's deathmatch room;
        /// runs frames until the room's data has come and the local player object is up; returns it.
        /// </summary>
        public NetworkPlayer EnterBattle(out CaltaTix.Legion.Model model)
        {
            model = SignIn();
            Xunit.Assert.True(EngineLoop.RunUntil(() => PhotonNetwork.insideLobby, 3000));
            model.LoadMapName = "Map_Dust";
            PhotonNetwork.CreateRoom("1_r", new RoomOptions { maxPlayers = 10 }, null);
            CaltaTix.Legion.Model m = model;
            Xunit.Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<NetworkPlayer>() != null && m.QuarkTournament.IsRoomReady, 3000));
            return UnityEngine.Object.FindObjectOfType<NetworkPlayer>();
        }

        /// <summary>
        /// Another player in the room, standing in for another client (the Player's opponent): in
        /// Photon's and Quark's room, with its player object at the position.
        /// </summary>
        public NetworkPlayer AddRemotePlayer(CaltaTix.Legion.Model model, int id, string name, Vector3 position)
        {
            NetworkPlayer remote = OpponentClient.Join(Servers.Quark, model, id, name, position);
            Xunit.Assert.NotNull(remote);
            return remote;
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
