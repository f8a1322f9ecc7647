/*
 * Drives the battle screen's UI from sign-in to the end of a round. Each test reaches a battle
 * either through the fixture's EnterBattle or by clicking through the menus. It then steers the
 * game with Quark room commands, added remote players, RPCs or the opponent commands, and checks
 * what the BattleCanvas shows. Every wait goes through EngineLoop.RunUntil with a frame budget
 * inside Assert.True, so a condition that never comes true fails the test instead of hanging it.
 * Paths given to GameObject.Find follow the UI hierarchy, and "(Clone)" segments are rows
 * instantiated from prefabs at run time.
 */
using System.Linq;
using System.Text.Json.Nodes;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using LegionPlayer;
using LegionServers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class BattleUiTests
    {
        /// <summary>
        /// Shared by every test class in the "Program" collection; xUnit runs that collection's
        /// tests one after another, so they never touch the engine at the same time.
        /// </summary>
        private readonly ProgramFixture _program;

        public BattleUiTests(ProgramFixture program)
        {
            _program = program;
            // xUnit builds a new instance for each test, so this reset runs before every test in
            // the class.
            _program.ResetEngine();
        }

        /// <summary>Signs in and enters a Photon room alone, which loads Map_Dust with Quark's deathmatch room.</summary>
        private Model EnterBattle()
        {
            Model model;
            _program.EnterBattle(out model);
            return model;
        }

        /// <summary>
        /// Starts a custom team deathmatch from the menu; "Other" joins the other team and kills the
        /// local player (his client's RoomKill, as the servers' stand-in takes it).
        /// </summary>
        private Model EnterTeamGameKilledByOther()
        {
            Model model = _program.SignIn();
            foreach (string path in new[] { "Canvas/MainMenu/Multiplayer", "Canvas/Multiplayer/CustomGames", "Canvas/CustomGames/Settings/RoundType/Right", "Canvas/CustomGames/Settings/Start" })
            {
                // Each button must be found and the Photon menu must report ReadyToPlay before the
                // click, within 500 frames per button; one more frame runs after the wait and
                // before the click.
                Assert.True(EngineLoop.RunUntil(() => GameObject.Find(path) != null && Photon_MainMenu.instance.ReadyToPlay, 500));
                EngineLoop.RunFrame();
                Commands.Click(GameObject.Find(path));
            }
            // A ready Quark room together with a spawned NetworkPlayer marks the battle as loaded;
            // the wait allows up to 2000 frames because a scene load happens in between.
            Assert.True(EngineLoop.RunUntil(() => model.QuarkTournament.IsRoomReady && Object.FindObjectOfType<NetworkPlayer>() != null, 2000));
            Assert.Equal(QuarkRoomLogic.TeamDeathMatch, model.QuarkTournament.GameLogic);
            // The Photon player is created first so that its ID can be handed to Quark, which
            // pairs Quark player 2 with that Photon player.
            PhotonPlayer other = PhotonNetwork.StandIn.AddPlayer("Other");
            RoomCommands.AddOtherPlayer(_program.Servers.Quark, model.QuarkTournament.RoomId, 2, "Other", other.ID);
            Assert.True(EngineLoop.RunUntil(() => model.QuarkTournament.IsPlayerInQuarkRoom(other.ID), 300));
            // Other (Quark id 2) kills the local player; the next wait holds until Quark's answer
            // has raised the local death count to 1.
            Kill(2, model.LocalQuarkPlayer.Id, 2, 1);
            Assert.True(EngineLoop.RunUntil(() => model.LocalQuarkPlayer.DeathCount == 1, 300));
            return model;
        }

        private NetworkPlayer AddRemotePlayer(Model model, int id, string name, Vector3 position)
        {
            return _program.AddRemotePlayer(model, id, name, position);
        }

        /// <summary>Another client's RoomKill: the stand-in counts it and pushes PlayerKill.</summary>
        private void Kill(int killer, int victim, int weapon, int killEvent)
        {
            RoomRounds.KillByOther(_program.Servers.Quark, killer, victim, weapon, killEvent);
        }

        /// <summary>
        /// Returns null when the object is missing, or inactive because GameObject.Find only finds
        /// active objects, so callers can poll for text that has not appeared yet.
        /// </summary>
        private static string Text(string path)
        {
            GameObject go = GameObject.Find(path);
            return go != null ? go.GetComponent<Text>().text : null;
        }

        private static void Click(string path)
        {
            // Waits up to 1500 frames for the object to be active; a timeout fails here, before
            // Commands.Click is handed a null.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(path) != null, 1500));
            Commands.Click(GameObject.Find(path));
        }

        [Fact]
        public void TheScoreTableListsEachTeamsPlayersWithKillsAndDeaths()
        {
            Model model = EnterTeamGameKilledByOther();
            // The score table opens from the Scores button; two frames give its rows time to be
            // instantiated.
            Click("BattleCanvas/ScorePanel/Scores");
            EngineLoop.RunFrames(2);

            const string table = "BattleCanvas/ScorePanel/Table/";
            // The local player's row sits under Team and the opposing side's under Opponents/Team;
            // after the setup's single kill the local player has 0 kills and 1 death, and Other
            // has 1 kill and 0 deaths.
            Assert.Equal(model.LocalQuarkPlayer.Name, Text(table + "Team/Row(Clone)/Name"));
            Assert.Equal("0", Text(table + "Team/Row(Clone)/Kills"));
            Assert.Equal("1", Text(table + "Team/Row(Clone)/Deaths"));
            Assert.Equal("Other", Text(table + "Opponents/Team/Row(Clone)/Name"));
            Assert.Equal("1", Text(table + "Opponents/Team/Row(Clone)/Kills"));
            Assert.Equal("0", Text(table + "Opponents/Team/Row(Clone)/Deaths"));
        }

        [Fact]
        public void TheRoundStatusShowsTimeAndTeamScores()
        {
            Model model = EnterTeamGameKilledByOther();
            NetworkPlayer player = Object.FindObjectOfType<NetworkPlayer>();
            // The setup leaves the local player dead and watching, so he respawns before the
            // status is read.
            Click("BattleCanvas/ObservePanel/Respawn");
            Assert.True(EngineLoop.RunUntil(() => !player.IsSpectator, 3000));
            // The "M:SS" text is split into minutes and seconds, e.g. "4:59" gives [4, 59] and 4 *
            // 60 + 59 = 299.
            int[] shown = Text("BattleCanvas/ScorePanel/Time").Split(':').Select(int.Parse).ToArray();
            // The shown time may run at most one second ahead of RemainingSeconds: 299 shown
            // against 298 remaining gives 1 and passes, while 297 remaining gives 2 and fails.
            Assert.InRange(shown[0] * 60 + shown[1] - model.QuarkTournament.RemainingSeconds, 0, 1);
            // Other's single kill counts for Team2Score, and the local player's team has scored
            // nothing.
            Assert.Equal("0", Text("BattleCanvas/ScorePanel/TeamDeathMatch/Team1Score"));
            Assert.Equal("1", Text("BattleCanvas/ScorePanel/TeamDeathMatch/Team2Score"));
        }

        [Fact]
        public void ATeamDeathmatchToItsWinScoreEndsWithTheResultAndRewardsAndTheMenuOpensTheLevelUp()
        {
            Model model = _program.SignIn();
            // This game comes from matchmaking: the TeamDeathMatch mode is picked on the panel,
            // then Play, with no custom settings.
            foreach (string path in new[] { "Canvas/MainMenu/Multiplayer", "Canvas/Multiplayer/Modes/TeamDeathMatch", "Canvas/Multiplayer/Play" })
                Click(path);
            Assert.True(EngineLoop.RunUntil(() => model.QuarkTournament.IsRoomReady && Object.FindObjectOfType<NetworkPlayer>() != null, 2000));
            Assert.Equal(QuarkRoomLogic.TeamDeathMatch, model.QuarkTournament.GameLogic);
            NetworkPlayer player = Object.FindObjectOfType<NetworkPlayer>();
            Click("BattleCanvas/ObservePanel/Respawn");
            Assert.True(EngineLoop.RunUntil(() => !player.IsSpectator, 3000));

            // Three players of the other team, each reporting his death by the local player (the win score of battle.json).
            for (int id = 2; id <= 4; id++)
            {
                // The enemies get ids 2, 3 and 4 and stand 3 units apart on x, so they never share
                // a position.
                NetworkPlayer enemy = AddRemotePlayer(model, id, "Enemy" + id, new Vector3(id * 3f, 1f, 5f));
                // The OnDeath RPC names the local player's Photon ID as killer, so each enemy's
                // death is credited to the local player.
                enemy.NetworkView.RPC("OnDeath", PhotonTargets.All, 2, 30, player.transform.position, Vector3.forward,
                    PhotonNetwork.player.ID, false, new int[0], string.Empty, 0);
                // With ids 2 to 4 this gives 1, 2 and 3 kills; copying it into a local keeps the
                // value the predicate waits for fixed for this iteration.
                int kills = id - 1;
                Assert.True(EngineLoop.RunUntil(() => model.LocalQuarkPlayer.KillCount == kills, 300));
            }

            // The game is won: the result, then the rewards window with the kills and the victory; a level was crossed.
            Assert.True(EngineLoop.RunUntil(() => Text("BattleCanvas/RoundStatus/RoundComplete/TeamResult") == "TeamWin", 300));
            // At the round's end the local player is back in spectator mode.
            Assert.True(player.IsSpectator);
            const string rows = "BattleCanvas/RoundStatus/RoundComplete/Rewards/Rows/";
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(rows + "Row(Clone)") != null, 300));
            // Only active reward rows are read, in hierarchy order, taking the text of each row's
            // Title child.
            string[] titles = GameObject.Find(rows.TrimEnd('/')).GetComponentsInChildren<RewardUiElement>().Where(r => r.gameObject.activeSelf)
                .Select(r => r.transform.Find("Title").GetComponent<Text>().text).ToArray();
            // The kills row's title begins with the kill count 3, followed by its text key; the
            // victory row carries its key alone.
            Assert.Equal(new[] { "3Battle/FinalScoreKills", "Battle/FinalScoreVictory" }, titles);
            // The new level appears both in the client's profile and in the server store's
            // profile, so the reward was saved on the server side as well.
            Assert.Equal(4, model.Profile.Level);
            Assert.Equal(4, (int)_program.Servers.Store.Profile["level"]);

            // After the intermission the next game runs, its counts at zero, everyone spawned.
            Assert.True(EngineLoop.RunUntil(() => model.QuarkTournament.IsStarted && !player.IsSpectator, 10000));
            Assert.Equal(0, model.LocalQuarkPlayer.KillCount);
            Assert.Null(GameObject.Find("BattleCanvas/RoundStatus/RoundComplete"));

            Click("BattleCanvas/Pause");
            Click("BattleCanvas/PauseMenu/Exit");
            // Leaving the battle, the main menu shows the LevelUp panel with the level reached.
            Assert.True(EngineLoop.RunUntil(() => Text("Canvas/LevelUp/Level") == "4", 3000));
        }

        [Fact]
        public void TheKillLogShowsKillerWeaponAndVictimAndOldLinesGo()
        {
            Model model = EnterBattle();
            AddRemotePlayer(model, 2, "Enemy", new Vector3(0f, 1f, 5f));
            AddRemotePlayer(model, 3, "Other", new Vector3(0f, 1f, 10f));
            // Enemy (2) kills Other (3) with weapon 2; for this kill event the line is expected to
            // carry the Headshot marker checked below.
            Kill(2, 3, 2, 11);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("BattleCanvas/KillLog/Kill(Clone)") != null, 300));
            Assert.Equal("Enemy", Text("BattleCanvas/KillLog/Kill(Clone)/Killer"));
            Assert.Equal("Other", Text("BattleCanvas/KillLog/Kill(Clone)/Victim"));
            Image weapon = GameObject.Find("BattleCanvas/KillLog/Kill(Clone)/Weapon").GetComponent<Image>();
            // The weapon icon's sprite is named after weapon 2's Name in the static game data.
            Assert.Equal(model.StaticGameData.GetWeapon(2).Name, weapon.sprite.name);
            Assert.NotNull(GameObject.Find("BattleCanvas/KillLog/Kill(Clone)/Headshot"));

            // A suicide: a death but no kill, shown as such on the newest line.
            Kill(3, 3, 2, 1);
            // Player 3 now has two deaths, one from Enemy's kill and one from the suicide; waiting
            // for 2 shows that Quark has handled the suicide.
            Assert.True(EngineLoop.RunUntil(() => model.QuarkTournament.GetRoomPlayer(3).DeathCount == 2, 300));
            EngineLoop.RunFrame();
            // The newest line is child 0, so new kill lines are placed at the top of the log.
            Transform newest = GameObject.Find("BattleCanvas/KillLog").transform.GetChild(0);
            Assert.Equal("SucidedSelf", newest.Find("Victim").GetComponent<Text>().text);
            Assert.Equal(0, model.QuarkTournament.GetRoomPlayer(3).KillCount);

            // After 320 frames every line's display time has passed and no kill line remains.
            EngineLoop.RunFrames(320);
            Assert.Null(GameObject.Find("BattleCanvas/KillLog/Kill(Clone)"));
        }

        [Fact]
        public void TheOpponentShootsThePlayerDownWhoWatchesHimAndRespawns()
        {
            Model model = EnterBattle();
            NetworkPlayer player = Object.FindObjectOfType<NetworkPlayer>();
            Click("BattleCanvas/ObservePanel/Respawn");
            // Besides leaving spectator mode, the player must hold a weapon and be past his spawn
            // invincibility, or Bob's shots would do him no harm.
            Assert.True(EngineLoop.RunUntil(() => !player.IsSpectator && player.MspFps.CurrentWeapon != null && !player.IsInvincible, 3000));
            // These commands need the servers because "opponent" creates a client that plays
            // against the room; their output is thrown away.
            var commands = new Commands(System.IO.TextWriter.Null, _program.Servers);
            commands.Execute("opponent Bob");
            Transform bob = Object.FindObjectOfType<OpponentClient>().transform;

            // Bob fires at most ten times and stops as soon as the local player is dead.
            for (int shot = 0; shot < 10 && !model.PlayerBattleState.IsDead; shot++)
                commands.Execute("opponent-fire");
            EngineLoop.RunFrames(2);
            Assert.Equal("Bob", Text("BattleCanvas/DeathPanel/Killer"));
            Assert.Equal("Weapons/WeaponNameAK12", Text("BattleCanvas/DeathPanel/Weapon"));
            // The kill camera turns to Bob's transform, the killer.
            Assert.Same(bob, Object.FindObjectOfType<ObserverKillCameraBehaviour>().killerTarget);
            // Dying drops the player's weapon, whose id is 2.
            Assert.Equal(2, Object.FindObjectOfType<DroppedWeapon>().Weapon.Id);
            // Bob's client reports the kill, which Quark brings back.
            Assert.True(EngineLoop.RunUntil(() => model.LocalQuarkPlayer.DeathCount == 1, 300));
            Assert.Equal("Bob", Text("BattleCanvas/KillLog/Kill(Clone)/Killer"));

            // After the death screen the observer counts down to the forced respawn.
            Assert.True(EngineLoop.RunUntil(() => Text("BattleCanvas/ObservePanel/Respawn/Text") == "BATTLE 14", 500));
            Assert.Null(GameObject.Find("BattleCanvas/DeathPanel"));
            Assert.True(EngineLoop.RunUntil(() => Text("BattleCanvas/ObservePanel/Respawn/Text") == "BATTLE 13", 60));

            Click("BattleCanvas/ObservePanel/Respawn");
            // A respawn restores health to 100.
            Assert.True(EngineLoop.RunUntil(() => !player.IsSpectator && model.PlayerBattleState.Health == 100, 3000));
        }

        [Fact]
        public void TheObserverFollowsThePlayersInTurn()
        {
            Model model = EnterBattle();
            NetworkPlayer player = Object.FindObjectOfType<NetworkPlayer>();
            NetworkPlayer first = AddRemotePlayer(model, 2, "Enemy", new Vector3(0f, 1f, 5f));
            NetworkPlayer second = AddRemotePlayer(model, 3, "Other", new Vector3(0f, 1f, 10f));
            ObserverKillCameraBehaviour camera = Object.FindObjectOfType<ObserverKillCameraBehaviour>();

            var followed = new System.Collections.Generic.List<Transform>();
            // Three NextPlayer clicks follow the second remote player, then the first, then the
            // second again, so the camera cycles through the remote players and wraps around.
            for (int i = 0; i < 3; i++)
            {
                Click("BattleCanvas/ObservePanel/NextPlayer");
                EngineLoop.RunFrame();
                // The observer camera must be enabled every time it switches to a new target.
                Assert.True(camera.GetComponent<Camera>().enabled);
                followed.Add(camera.target);
            }
            Assert.Equal(new[] { second.transform, first.transform, second.transform }, followed);
        }

        [Fact]
        public void AChatMessageSentInBattleShowsInTheChatWindow()
        {
            Model model = EnterBattle();
            // The chat window is closed until Open is clicked.
            Assert.Null(GameObject.Find("BattleCanvas/Chat/Window"));
            Click("BattleCanvas/Chat/Open");
            // Sending a UI event needs no servers, hence null.
            var commands = new Commands(System.IO.TextWriter.Null, null);
            // Sends an EndEdit event carrying "hello all" to the input field, as if the player had
            // typed the text and confirmed it.
            commands.Execute("send BattleCanvas/Chat/Window/Field EndEdit hello all");
            Click("BattleCanvas/Chat/Window/Send");
            Assert.True(EngineLoop.RunUntil(() => Text("BattleCanvas/Chat/Window/Scroll/Text").Contains("hello all"), 300));
            Assert.Contains(model.Profile.Username, Text("BattleCanvas/Chat/Window/Scroll/Text"));
            // Sending clears the input field.
            Assert.Equal("", GameObject.Find("BattleCanvas/Chat/Window/Field").GetComponent<InputField>().text);
        }
    }
}
