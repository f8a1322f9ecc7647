/*
 * Plays battles and bomb-mode rounds end to end through the shared fixture, then checks health,
 * item counts, effects, bomb state and team scores. A test may first write a throwable into the
 * store profile, then enters a battle or a bomb room and spawns. It can place a remote player in
 * front of the local one and clicks battle UI buttons, running frames until the expected change
 * shows. Events that other clients would cause are injected on the Quark server through
 * ModeCommands and RoomRounds. Because EquipThrowable edits the store, it only takes effect if it
 * is called before entering the battle.
 */
using System.Reflection;
using System.Text.Json.Nodes;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using LegionPlayer;
using LegionServers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    /// <summary>
    /// Sharing the "Program" collection means these tests never run in parallel with the menu tests
    /// that drive the same engine.
    /// </summary>
    [Collection("Program")]
    public class ModeTests
    {
        /// <summary>
        /// Item ids used both to equip the kit and to look up item counts in the profile. Medkit is
        /// looked up under WeaponSlot.Medkit, the others under WeaponSlot.Throwable.
        /// </summary>
        private const int F1 = 7, C4Id = 8, FlashbangId = 9, Medkit = 51;

        private readonly ProgramFixture _program;

        public ModeTests(ProgramFixture program)
        {
            _program = program;
            // The engine is reset before every test, but store changes such as EquipThrowable are
            // not reset here, which is why the C4 test restores F1 itself.
            _program.ResetEngine();
        }

        /// <summary>The first kit (the one the battle gives) holds this throwable.</summary>
        private void EquipThrowable(int weaponId)
        {
            // Index 2 of the first kit's weapons array is the entry written. The change is to the
            // store's profile, so it only reaches a later sign-in.
            _program.Servers.Store.UpdateProfile(p => p["kits"][0]["weapons"][2] = weaponId);
        }

        private NetworkPlayer EnterBattle(out Model model)
        {
            return _program.EnterBattle(out model);
        }

        /// <summary>Signs in and plays a bomb-mode room from the multiplayer panel, on the given team.</summary>
        private NetworkPlayer EnterBombMode(out Model model, int team)
        {
            model = _program.SignIn();
            Click("Canvas/MainMenu/Multiplayer");
            Click("Canvas/Multiplayer/Modes/BombMode");
            Click("Canvas/Multiplayer/Play");
            // C# does not let lambdas capture an out parameter, so the wait below uses this local
            // copy.
            Model m = model;
            // The room has to be ready and the local NetworkPlayer spawned before the team can be
            // checked or switched.
            Assert.True(EngineLoop.RunUntil(() => m.QuarkTournament.IsRoomReady && Object.FindObjectOfType<NetworkPlayer>() != null, 3000));
            Assert.Equal(CaltaTix.Legion.Quark.QuarkRoomType.BombMode, model.QuarkTournament.GameType);
            if (team != model.LocalQuarkPlayer.Team)
            {
                // The observer panel receives SwitchTeam by message, and the server's reply
                // changes the team, hence the wait that follows.
                GameObject.Find("BattleCanvas/ObservePanel").SendMessage("SwitchTeam");
                Assert.True(EngineLoop.RunUntil(() => m.LocalQuarkPlayer.Team == team, 200));
            }
            return Object.FindObjectOfType<NetworkPlayer>();
        }

        private static void Spawn(NetworkPlayer player)
        {
            Click("BattleCanvas/ObservePanel/Respawn");
            WaitAlive(player);
        }

        private static void WaitAlive(NetworkPlayer player)
        {
            // Alive means no longer a spectator, controller enabled, a weapon in hand and spawn
            // invincibility over, so that hits in the test count.
            Assert.True(EngineLoop.RunUntil(() => !player.IsSpectator && player.MspFps.enabled && player.MspFps.CurrentWeapon != null && !player.IsInvincible, 3000));
        }

        /// <summary>Another client's player in the room, in front of the local one.</summary>
        private NetworkPlayer AddRemotePlayer(Model model, NetworkPlayer local, float distance)
        {
            Transform eye = local.MspFps.transform;
            // The remote player gets id 2 and stands the given distance along the local player's
            // view direction.
            return _program.AddRemotePlayer(model, 2, "Enemy", eye.position + eye.forward * distance);
        }

        private static void Click(string path)
        {
            // The path is passed as the assertion message so that a failed wait names the missing
            // object. One frame runs after the object appears and before it is clicked.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(path) != null, 500), path);
            EngineLoop.RunFrame();
            Commands.Click(GameObject.Find(path));
        }

        private static bool WasHit(NetworkPlayer player)
        {
            // The check reads animator layer 3 and is true only while that layer is in its Hit
            // state.
            return player.ThirdPersonController.GetComponent<Animator>().GetCurrentAnimatorStateInfo(3).IsName("Hit");
        }

        private static string Popup()
        {
            GameObject text = GameObject.Find("BattleCanvas/PlayerPanel/Popup/Message/Text");
            // Returns null while no popup text object is active.
            return text != null ? text.GetComponent<Text>().text : null;
        }

        [Fact]
        public void AThrownGrenadeExplodesAfterItsDelayHurtingPlayersInRangeBreakingTheLampAndItsEffectGoesBackToThePool()
        {
            EquipThrowable(F1);
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            // The player is put one unit from the lamp so that the blast reaches the bulb.
            player.MspFps.transform.position = Scenes.LampPosition + new Vector3(-1f, 0f, 0f);
            NetworkPlayer enemy = AddRemotePlayer(model, player, 1.5f);
            // The count is read before the throw, so the server-side decrement can be checked.
            int grenades = model.Profile.GetItemProfile(F1, WeaponSlot.Throwable).Count;

            Click("BattleCanvas/Grenade");
            Grenade grenade = null;
            Assert.True(EngineLoop.RunUntil(() => (grenade = Object.FindObjectOfType<Grenade>()) != null, 200));
            // The thrower steps back from where the grenade lies (the physics does not fly it away).
            player.MspFps.transform.position -= player.MspFps.transform.forward * 3f;
            // The profile count must drop by exactly one throw.
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetItemProfile(F1, WeaponSlot.Throwable).Count == grenades - 1, 300));
            // The grenade object is destroyed when it explodes, so its reference compares equal to
            // null.
            Assert.True(EngineLoop.RunUntil(() => grenade == null, 150));

            // The thrower is still in range after stepping back 3 units, so health drops below the
            // full 100.
            Assert.True(model.PlayerBattleState.Health < 100);
            Assert.True(EngineLoop.RunUntil(() => WasHit(enemy), 10));
            Assert.False(GameObject.Find("Lamp").transform.Find("Bulb").gameObject.activeSelf);
            // The explosion effect is found by its name prefix. It is active right after the blast
            // and inactive once it has gone back to the pool.
            SfxPool blast = System.Array.Find(Object.FindObjectsOfType<SfxPool>(), sfx => sfx.name.StartsWith("Explosion"));
            Assert.True(blast.gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => !blast.gameObject.activeSelf, 150));
        }

        [Fact]
        public void AFlashbangBlindsAndAContactGrenadeExplodesOnTheGroundButNotOnAPlayer()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            Transform eye = player.MspFps.FPSCamera.transform;
            // The flashbang is spawned straight through the network, 4 units ahead of the camera,
            // without using the kit.
            PhotonNetwork.Instantiate("Flashbang", eye.position + eye.forward * 4f, Quaternion.identity, 0);
            Image flash = Object.FindObjectOfType<UIBattleInterface>().PlayerFlashbangEffect.FlashbangEffect;
            Assert.True(EngineLoop.RunUntil(() => flash.gameObject.activeSelf && flash.color.a > 0.5f, 200));

            GameObject contact = PhotonNetwork.Instantiate("ContactGrenade", eye.position + eye.forward * 10f, Quaternion.identity, 0);
            EngineLoop.RunFrames(2);
            // Collisions are delivered by message, so the test decides what the grenade touched.
            contact.SendMessage("OnCollisionEnter", Hit(player.MspFps.GetComponent<Collider>()));
            EngineLoop.RunFrames(2);
            // Unity's overloaded == treats a destroyed object as null. Assert.NotNull would check
            // only the reference, so the comparison is asserted instead.
            Assert.True(contact != null);
            contact.SendMessage("OnCollisionEnter", Hit(GameObject.Find("Ground").GetComponent<Collider>()));
            EngineLoop.RunFrames(2);
            // A collision with the ground destroys the contact grenade within two frames.
            Assert.True(contact == null);
        }

        [Fact]
        public void AFlashbangOfTheKitIsThrownAndBlinds()
        {
            EquipThrowable(FlashbangId);
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            int flashbangs = model.Profile.GetItemProfile(FlashbangId, WeaponSlot.Throwable).Count;

            Click("BattleCanvas/Grenade");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FlashbangGrenade>() != null, 200));
            // The thrower steps back from where it lies (the physics does not fly it away), facing it.
            player.MspFps.transform.position -= player.MspFps.transform.forward * 4f;
            Image flash = Object.FindObjectOfType<UIBattleInterface>().PlayerFlashbangEffect.FlashbangEffect;
            Assert.True(EngineLoop.RunUntil(() => flash.gameObject.activeSelf && flash.color.a > 0.5f, 300));
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetItemProfile(FlashbangId, WeaponSlot.Throwable).Count == flashbangs - 1, 300));
        }

        /// <summary>A collision with the collider, as the physics engine reports it.</summary>
        private static Collision Hit(Collider collider)
        {
            // Reflection reaches Collision's non-public constructor that takes a collider, a
            // vector and a contact array. It is invoked with a zero vector and no contact points.
            ConstructorInfo constructor = typeof(Collision).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(Collider), typeof(Vector3), typeof(ContactPoint[]) }, null);
            return (Collision)constructor.Invoke(new object[] { collider, Vector3.zero, null });
        }

        [Fact]
        public void C4IsLaidAtTheFeetAndTheGrenadeButtonThenDetonatesIt()
        {
            EquipThrowable(C4Id);
            try
            {
                Model model;
                NetworkPlayer player = EnterBattle(out model);
                Spawn(player);
                NetworkPlayer enemy = AddRemotePlayer(model, player, 1f);

                Click("BattleCanvas/Grenade");
                C4 c4 = null;
                // The wait also requires the grenade sequence to have finished, so that the second
                // click detonates the C4 instead of starting another throw.
                Assert.True(EngineLoop.RunUntil(() => (c4 = Object.FindObjectOfType<C4>()) != null && !player.MspFps.grenadeSequenceRunning, 300));
                // The C4 lies at ground height, below 0.01, rather than being thrown.
                Assert.True(c4.transform.position.y < 0.01f);
                // Stepping 10 units back takes the player out of the blast, which is why health
                // stays at 100.
                player.MspFps.transform.position -= player.MspFps.transform.forward * 10f;

                Click("BattleCanvas/Grenade");
                Assert.True(EngineLoop.RunUntil(() => c4 == null && WasHit(enemy), 300));
                // Once detonated, the C4 is taken off the static C4List.
                Assert.Empty(C4.C4List);
                Assert.Equal(100, model.PlayerBattleState.Health);
            }
            finally
            {
                // Runs even when an assertion fails, so F1 goes back into the store kit for later
                // tests.
                EquipThrowable(F1);
            }
        }

        [Fact]
        public void AMedkitHealsOverItsEffectAndOneIsSpent()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            NetworkPlayer enemy = AddRemotePlayer(model, player, 2f);
            // This call leaves the local player's health at 52.
            enemy.OnHit(2, 60, player.MspFps.transform, enemy.transform.position, Vector3.back, false);
            Assert.Equal(52, model.PlayerBattleState.Health);
            int medkits = model.Profile.GetItemProfile(Medkit, WeaponSlot.Medkit).Count;

            Click("BattleCanvas/PlayerPanel/Medkit/Use");
            Assert.True(EngineLoop.RunUntil(() => model.PlayerBattleState.Health > 52, 200));
            // Health is still under 70 once healing has begun, which shows the heal is spread over
            // time and not instant.
            Assert.True(model.PlayerBattleState.Health < 70);
            // 80 points over six seconds: three seconds on, 40 more have come.
            EngineLoop.RunFrames(150);
            // 52 + 40 = 92 would be expected; the bound of 88 leaves room for frame timing.
            Assert.True(model.PlayerBattleState.Health >= 88);
            // The battle count drops at once, while the profile count only drops later, once the
            // server has processed the use.
            Assert.Equal(medkits - 1, model.PlayerBattleState.MedkitCount);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("BattleCanvas/PlayerPanel/Medkit/CooldownSeconds") != null, 50));
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetItemProfile(Medkit, WeaponSlot.Medkit).Count == medkits - 1, 300));
            // 52 + 80 would go past 100, and the assert requires health to stop at exactly 100.
            Assert.True(EngineLoop.RunUntil(() => model.PlayerBattleState.Health == 100, 400));
        }

        [Fact]
        public void TheRoundStartsOnItsOwnTheBombIsPickedPlantedAndExplodesWinningTheRoundForTheTerrorists()
        {
            Model model;
            NetworkPlayer player = EnterBombMode(out model, 0);
            // The stand-in starts the round once the room is loaded: everyone spawns.
            WaitAlive(player);
            // At the bomb spawn position the player picks up the bomb without any click.
            player.MspFps.transform.position = Scenes.BombSpawnPosition;
            Assert.True(EngineLoop.RunUntil(() => player.HasBomb, 300));
            Assert.True(GameObject.Find("BattleCanvas/PlayerPanel/BombIcon") != null);

            player.MspFps.transform.position = Scenes.BombPlacePositions[0];
            // At a plant position, the PickUp button plants the bomb.
            Click("BattleCanvas/PlayerPanel/ItemDetection/WeaponDetect/PickUp");
            Assert.True(EngineLoop.RunUntil(() => Popup() == "BombPlanted", 600));
            Text time = Object.FindObjectOfType<ScoreUiBehaviour>()._gameTimeField;
            Assert.Equal(Color.red, time.color);
            // The round timer switches to the bomb countdown, 0:30, or 0:29 if a second has
            // already passed.
            Assert.Matches("^0:(30|29)$", time.text);
            BombOnGroundBehaviour bomb = Object.FindObjectOfType<BombOnGroundBehaviour>();
            Assert.Equal(BombState.Planted, bomb.BombState);
            Assert.False(player.HasBomb);

            // Time is up: the blast (in 20 m) kills the planter, whose panel the death screen replaces.
            ModeCommands.EndBombTimers(_program.Servers.Quark);
            Assert.True(EngineLoop.RunUntil(() => model.PlayerBattleState.IsDead && bomb == null
                && System.Array.Exists(Object.FindObjectsOfType<SfxPool>(), sfx => sfx.name.StartsWith("BombExplosion")), 300));
            // The timer turns white again once the bomb is gone.
            Assert.Equal(Color.white, time.color);

            // The round is the terrorists'; after a break the next one starts, the bomb back at its spawn point.
            Assert.True(EngineLoop.RunUntil(() => TeamScore(1) == "1" && TeamScore(2) == "0", 300));
            WaitAlive(player);
            // In the next round a bomb object appears again on the ground.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<BombOnGroundBehaviour>() != null, 100));
        }

        /// <summary>The rounds won by the local player's team (1) and the other (2).</summary>
        private static string TeamScore(int team)
        {
            return GameObject.Find("BattleCanvas/ScorePanel/TeamSquad/Team" + team + "Score").GetComponent<Text>().text;
        }

        [Fact]
        public void ATeamOutLosesTheRoundAndTheKillCountsForTheKillerItsClientNames()
        {
            Model model;
            NetworkPlayer player = EnterBombMode(out model, 0);
            WaitAlive(player);
            AddRemotePlayer(model, player, 3f);
            // The counter's client reports that he killed the only terrorist.
            RoomRounds.KillByOther(_program.Servers.Quark, 2, model.LocalQuarkPlayer.Id, 2, 0);
            Assert.True(EngineLoop.RunUntil(() => TeamScore(2) == "1" && TeamScore(1) == "0", 300));
            // The kill is counted for player 2, as reported, and not for the local player.
            Assert.Equal(1, model.QuarkTournament.GetRoomPlayer(2).KillCount);
            Assert.Equal(0, model.LocalQuarkPlayer.KillCount);
        }

        [Fact]
        public void ACounterDefusesTheBombItsTimerStopsAndTheRoundIsTheCounters()
        {
            Model model;
            NetworkPlayer player = EnterBombMode(out model, 1);
            WaitAlive(player);
            NetworkPlayer enemy = AddRemotePlayer(model, player, 3f);
            // A remote player on the other team plants the bomb through the server.
            ModeCommands.PlantByOther(_program.Servers.Quark, 2, 1);
            Assert.True(EngineLoop.RunUntil(() => Popup() == "BombPlanted", 300));
            // Once planted, the bomb is no longer carried by the remote player.
            Assert.False(enemy.HasBomb);

            // Here the second plant position is where the defusing player has to stand.
            player.MspFps.transform.position = Scenes.BombPlacePositions[1];
            Click("BattleCanvas/PlayerPanel/ItemDetection/WeaponDetect/PickUp");
            // BombDiffused is the popup text the game shows when the bomb is defused.
            Assert.True(EngineLoop.RunUntil(() => Popup() == "BombDiffused", 600));
            Assert.Null(Object.FindObjectOfType<BombOnGroundBehaviour>());
            Assert.Equal(Color.white, Object.FindObjectOfType<ScoreUiBehaviour>()._gameTimeField.color);
            // After the defuse, the local player's team (1) wins the round.
            Assert.True(EngineLoop.RunUntil(() => TeamScore(1) == "1", 300));

            ModeCommands.EndBombTimers(_program.Servers.Quark);
            // Ending the timers after a defuse must not set off a blast, so the player is still
            // alive after 100 frames.
            EngineLoop.RunFrames(100);
            Assert.False(model.PlayerBattleState.IsDead);
        }
    }
}
