/*
 * Covers matchmaking between Quark, which hands out rooms, and Photon, which hosts them. The
 * helpers chain together: OpenMultiplayer signs in and waits for the lobby, Play or
 * CreateCustomGame start a room, WaitForBattle waits for its scene, and ExitBattle goes back to
 * the menu. Play and CreateCustomGame subscribe to Quark's JoinedRoom before clicking and return
 * the CreateRoomRequest it delivers. Failure tests arm a one-shot join or create failure on
 * PhotonNetwork.StandIn just before the action it must break.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using LegionPlayer;
using LegionServers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class MatchmakingTests
    {
        private readonly ProgramFixture _program;

        public MatchmakingTests(ProgramFixture program)
        {
            _program = program;
            // Runs before every test, because xUnit builds a new instance for each test.
            _program.ResetEngine();
        }

        /// <summary>Signs in, opens the multiplayer panel and waits for the Photon lobby.</summary>
        private Model OpenMultiplayer()
        {
            Model model = _program.SignIn();
            Click("Canvas/MainMenu/Multiplayer");
            Assert.True(EngineLoop.RunUntil(() => Photon_MainMenu.instance.ReadyToPlay && GameObject.Find("Canvas/Multiplayer") != null, 500));
            return model;
        }

        /// <summary>Clicks a button once it is shown.</summary>
        private static void Click(string path)
        {
            // Waits up to 100 frames for the button, then runs one frame before clicking it.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(path) != null, 100));
            EngineLoop.RunFrame();
            Commands.Click(GameObject.Find(path));
        }

        /// <summary>Types a text in an input field once it is shown.</summary>
        private static void Type(string path, string text)
        {
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(path) != null, 100));
            // Sets the field's text directly; no edit events are sent.
            GameObject.Find(path).GetComponent<UnityEngine.UI.InputField>().text = text;
        }

        /// <summary>Runs frames until the battle scene of the room's map is up.</summary>
        private static void WaitForBattle(Model model)
        {
            Assert.True(EngineLoop.RunUntil(() => model.QuarkTournament.IsRoomReady, 2000));
            // The battle is up once the active scene bears the name of the map the model loaded.
            Assert.Equal(model.LoadMapName, SceneManager.GetActiveScene().name);
        }

        /// <summary>Plays a room of the panel's first mode; returns the room Quark gave.</summary>
        private static CreateRoomRequest Play(Model model)
        {
            CreateRoomRequest joined = null;
            // Subscribing before the click means the event cannot be missed; if the player joins
            // more than once, the handler keeps the latest request.
            model.Quark.JoinedRoom += request => joined = request;
            Click("Canvas/Multiplayer/Play");
            WaitForBattle(model);
            return joined;
        }

        /// <summary>Leaves the battle by the pause menu's exit and waits for the menu.</summary>
        private static void ExitBattle(Model model)
        {
            // Pause is opened by a direct call, not by a click on the Pause button.
            Object.FindObjectOfType<CaltaTix.Legion.UI.UIBattleInterface>().EnablePause();
            Click("BattleCanvas/PauseMenu/Exit");
            // Both the scene and the menu state must be back at the main menu.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu"
                && Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu, 1000));
        }

        /// <summary>Sets a custom game up by the given clicks on its settings, starts it and waits for its battle.</summary>
        private static CreateRoomRequest CreateCustomGame(Model model, params string[] settings)
        {
            CreateRoomRequest created = null;
            model.Quark.JoinedRoom += request => created = request;
            Click("Canvas/Multiplayer/CustomGames");
            foreach (string setting in settings)
                Click("Canvas/CustomGames/Settings/" + setting);
            Click("Canvas/CustomGames/Settings/Start");
            WaitForBattle(model);
            return created;
        }

        [Fact]
        public void PlayFromTheMultiplayerPanelLoadsTheRoomsMap()
        {
            Model model = OpenMultiplayer();

            CreateRoomRequest joined = Play(model);

            // The panel's first mode is deathmatch, and the loaded map is the resource of the
            // room's map template.
            Assert.Equal(QuarkRoomType.DeathMatch, joined.RoomType);
            Assert.Equal(model.StaticGameData.GetMapTemplate(joined.MapId).ResourceName, model.LoadMapName);
            Assert.Equal(RemoteTournament.CreateRoomName(joined.RoomId, false), PhotonNetwork.room.name);
        }

        [Fact]
        public void LeavingTheBattleTellsQuarkAndLeavesThePhotonRoom()
        {
            Model model = OpenMultiplayer();
            Play(model);
            bool quarkLeft = false;
            model.Quark.LeftRoom += () => quarkLeft = true;

            ExitBattle(model);

            Assert.True(EngineLoop.RunUntil(() => quarkLeft, 200));
            Assert.False(model.QuarkTournament.IsRoomReady);
            Assert.Null(PhotonNetwork.room);
            // The same Model stays the program's core model after leaving.
            Assert.Same(model, ProgramFixture.CoreModel());
        }

        [Fact]
        public void CustomGameIsCreatedWithItsSettingsListedAndJoinedById()
        {
            Model model = OpenMultiplayer();
            // Clicks the round type's Right, the map's Right and Hardcore, in that order.
            CreateRoomRequest created = CreateCustomGame(model, "RoundType/Right", "Map/Right", "Hardcore");
            Assert.Equal("Map_Factory", SceneManager.GetActiveScene().name);
            // A custom room arrives marked as not yet created at Photon.
            Assert.True(created.IsCustom && created.IsNotCreatedAtPhoton);
            Assert.Equal(QuarkRoomType.TeamDeathMatch, created.RoomType);

            // Another player stays in the game while this one goes back to the menu.
            PhotonPlayer other = PhotonNetwork.StandIn.AddPlayer("Other");
            // Other stays in the room after the local player leaves, so the game remains open and
            // listed.
            RoomCommands.AddOtherPlayer(_program.Servers.Quark, created.RoomId, 2, "Other", other.ID);
            ExitBattle(model);
            Click("Canvas/MainMenu/Multiplayer");
            Click("Canvas/Multiplayer/CustomGames");
            FindGamesServerItem row = null;
            // The assignment inside the predicate keeps the row that was found for the checks that
            // follow.
            Assert.True(EngineLoop.RunUntil(() => (row = System.Array.Find(Object.FindObjectsOfType<FindGamesServerItem>(), r => r.Data.Id == created.RoomId)) != null, 300));
            // Only Other is left in the game, so the count reads 1 out of the room's maximum.
            Assert.Equal("1<color=white>/" + created.MaxUsersCount + "</color>", row.CountOfPlayers.text);
            // The row marks the game as hardcore but not knife-only.
            Assert.True(row.HardcoreMod.activeSelf && !row.OnlyKnife.activeSelf);
            // A tap on the row selects it, which enables the list's Join.
            Commands.Click(row.gameObject);
            Assert.True(GameObject.Find("Canvas/CustomGames/FindGames/Join").GetComponent<UnityEngine.UI.Button>().interactable);

            // The join is made by typing the room id rather than through the list's Join.
            Type("Canvas/CustomGames/JoinGame/RoomId", created.RoomId.ToString());
            Click("Canvas/CustomGames/JoinGame/Join");

            WaitForBattle(model);
            Assert.Equal(RemoteTournament.CreateRoomName(created.RoomId, true), PhotonNetwork.room.name);
            // Two players: Other and the local player.
            Assert.Equal(2, PhotonNetwork.room.playerCount);
        }

        [Fact]
        public void AnotherPlayersPublicGameIsListedAndJoinedFromTheList()
        {
            Model model = OpenMultiplayer();
            Click("Canvas/Multiplayer/CustomGames");
            // Hunter's team deathmatch of rooms.json, with him in it.
            FindGamesServerItem row = null;
            // Room 901 comes from the server data, with one player in a room of eight.
            Assert.True(EngineLoop.RunUntil(() => (row = System.Array.Find(Object.FindObjectsOfType<FindGamesServerItem>(), r => r.Data.Id == 901)) != null, 300));
            Assert.Equal("1<color=white>/8</color>", row.CountOfPlayers.text);

            Commands.Click(row.gameObject);
            Click("Canvas/CustomGames/FindGames/Join");
            WaitForBattle(model);
            Assert.Equal(901, model.QuarkTournament.RoomId);
            Assert.Equal("Map_Harbor", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SwitchingTeamInATeamGameMovesThePlayer()
        {
            Model model = OpenMultiplayer();
            CreateCustomGame(model, "RoundType/Right");
            // The local player starts on team 0.
            Assert.Equal(0, model.LocalQuarkPlayer.Team);

            // SwitchTeam is sent as a message to the observe panel.
            GameObject.Find("BattleCanvas/ObservePanel").SendMessage("SwitchTeam");

            Assert.True(EngineLoop.RunUntil(() => model.LocalQuarkPlayer.Team == 1, 200));
        }

        [Fact]
        public void PhotonJoinFailureIsReportedToQuarkWhichGivesANewRoom()
        {
            Model model = OpenMultiplayer();
            CreateRoomRequest first = Play(model);
            PhotonPlayer other = PhotonNetwork.StandIn.AddPlayer("Other");
            RoomCommands.AddOtherPlayer(_program.Servers.Quark, first.RoomId, 2, "Other", other.ID);
            ExitBattle(model);
            Click("Canvas/MainMenu/Multiplayer");
            var joined = new System.Collections.Generic.List<CreateRoomRequest>();
            model.Quark.JoinedRoom += joined.Add;
            // The next Photon join fails as full; Quark is told and hands out a replacement room.
            PhotonNetwork.StandIn.FailNextJoin = ErrorCode.GameFull;

            Play(model);

            // The first request is the existing room, already created at Photon; the second is a
            // new room not yet created there, and it is the one the player ends up in.
            Assert.Equal(first.RoomId, joined[0].RoomId);
            Assert.False(joined[0].IsNotCreatedAtPhoton);
            Assert.True(joined[1].IsNotCreatedAtPhoton);
            Assert.Equal(RemoteTournament.CreateRoomName(joined[1].RoomId, false), PhotonNetwork.room.name);
        }

        [Fact]
        public void RoomRefusalsShowTheRoomErrorInTheMenu()
        {
            Model model = OpenMultiplayer();
            bool quarkLeft = false;
            model.Quark.LeftRoom += () => quarkLeft = true;
            Click("Canvas/Multiplayer/CustomGames");

            // Quark knows no such game.
            Type("Canvas/CustomGames/JoinGame/RoomId", "999");
            Click("Canvas/CustomGames/JoinGame/Join");
            Assert.True(EngineLoop.RunUntil(() => MessageShown() == "Room error: No custom game with id 999", 200));
            // After the refusal the menu is back in its MainMenu state.
            Assert.Equal(MainMenuUiState.UserInterfaceState.MainMenu, Object.FindObjectOfType<MainMenuUiState>().UiState);

            // Photon cannot create the game's room: Quark is told, the menu shows Photon's code.
            Click("Canvas/MessageBox/Root/Message/Ok");
            Click("Canvas/MainMenu/Multiplayer");
            Click("Canvas/Multiplayer/CustomGames");
            // The next Photon create fails with this code; the message shows the code and Quark
            // leaves the room.
            PhotonNetwork.StandIn.FailNextCreate = ErrorCode.GameIdAlreadyExists;
            Click("Canvas/CustomGames/Settings/Start");
            Assert.True(EngineLoop.RunUntil(() => MessageShown() == "PhotonErrorGameIsFull " + ErrorCode.GameIdAlreadyExists && quarkLeft, 200));
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ALockedModeShowsItsLevelAndStaysUnselected()
        {
            OpenMultiplayer();

            Click("Canvas/Multiplayer/Modes/HardcoreSquad");

            // A locked mode shows the level message and the selected match stays Death Match.
            Assert.True(EngineLoop.RunUntil(() => MessageShown() == "game_mode_requires_level", 50));
            Assert.Equal("Death Match", GameObject.Find("Canvas/Multiplayer/MatchName").GetComponent<UnityEngine.UI.Text>().text);
        }

        private static string MessageShown()
        {
            GameObject message = GameObject.Find("Canvas/MessageBox/Root/Message/Message");
            // Null while no message box is shown, so waits can compare against an expected text.
            return message != null ? message.GetComponent<UnityEngine.UI.Text>().text : null;
        }
    }
}
