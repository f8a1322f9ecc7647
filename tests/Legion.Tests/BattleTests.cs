/*
 * Drives the game through whole battles. Each test resets the engine, enters a battle through the
 * shared program fixture and steps frames with EngineLoop. It acts through InputHandler messages,
 * button clicks and console commands, then checks the model, the HUD texts and the scene objects.
 * The helpers are meant to be called in order: EnterBattle, then Spawn, which waits for the
 * respawn button and then for a live first-person player holding a weapon, then AddRemotePlayer,
 * which places an enemy along that player's view. Every wait passes a frame bound to RunUntil and
 * asserts the result, so a condition that never arrives fails the test instead of stalling it.
 */
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using LegionPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    /// <summary>
    /// The xUnit "Program" collection gives these tests one ProgramFixture shared with the other
    /// classes in it and keeps them from running in parallel with those classes, because all of
    /// them drive the same engine and scenes.
    /// </summary>
    [Collection("Program")]
    public class BattleTests
    {
        private readonly ProgramFixture _program;

        /// <summary>
        /// xUnit builds a new instance for each test, so the engine is reset here before every test
        /// even though the fixture outlives them.
        /// </summary>
        public BattleTests(ProgramFixture program)
        {
            _program = program;
            _program.ResetEngine();
        }

        private NetworkPlayer EnterBattle(out Model model)
        {
            return _program.EnterBattle(out model);
        }

        /// <summary>Presses the observer's respawn button and runs frames until the player is alive in the map.</summary>
        private static void Spawn(NetworkPlayer player)
        {
            // The respawn button exists only once the observe panel is up, so it is awaited, for
            // up to 1500 frames, before it is clicked.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("BattleCanvas/ObservePanel/Respawn") != null, 1500));
            Commands.Click(GameObject.Find("BattleCanvas/ObservePanel/Respawn"));
            // Alive means out of spectating, the first-person controller enabled and a weapon
            // equipped; later steps read CurrentWeapon and fire, and they need all three.
            Assert.True(EngineLoop.RunUntil(() => !player.IsSpectator && player.MspFps.enabled && player.MspFps.CurrentWeapon != null, 3000));
        }

        /// <summary>The enemy, standing in for another client, in front of the local player.</summary>
        private NetworkPlayer AddRemotePlayer(Model model, NetworkPlayer local, float distance)
        {
            // The eye is the first-person transform, so the enemy is placed straight along the
            // player's view at the given distance; for example, 2 puts him 2 units ahead, in the
            // line of fire.
            Transform eye = local.MspFps.transform;
            return _program.AddRemotePlayer(model, 2, "Enemy", eye.position + eye.forward * distance);
        }

        /// <summary>
        /// The handler is looked up on each call rather than cached, so it is always the
        /// InputHandler of the current scene.
        /// </summary>
        private static InputHandler Input()
        {
            return Object.FindObjectOfType<InputHandler>();
        }

        [Fact]
        public void SpawnPlacesThePlayerWithTheKitsWeaponsHealthAndArmor()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            Assert.Equal(2, player.MspFps.CurrentWeapon.Template.Id);
            Assert.Equal(100, model.PlayerBattleState.Health);
            Assert.Equal(100, model.PlayerBattleState.Armor);
            // The player must stand within 0.1 units of one of the first team's spawn points.
            Assert.Contains(Object.FindObjectOfType<PW_SpawnSystem>().FirstTeamSpawnPoints, point => Vector3.Distance(point.position, player.MspFps.transform.position) < 0.1f);
            // The crosshair may come on only some frames after the spawn, so it is awaited rather
            // than read at once.
            Assert.True(EngineLoop.RunUntil(() => player.MspFps.GetComponent<SimpleCrosshair>().showCrosshair, 100));
        }
    

        [Fact]
        public void ShootingSpendsAmmoAndReloadRefillsFromTheBelt()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            WeaponShooterBehaviour gun = player.MspFps.ShooterBehaviour;
            Input().SendMessage("OnFireDown");
            // Fire is held until at least 5 of the magazine's 30 rounds are gone; how many shots
            // go out depends on frame timing, so the count is read back after the release.
            Assert.True(EngineLoop.RunUntil(() => gun.GetBulletCount() <= 25, 200));
            Input().SendMessage("OnFireUp");
            // A few frames let the last shot and the HUD update land before the count is taken.
            EngineLoop.RunFrames(5);
            // The rounds shot are derived from the full magazine of 30; for example, 22 left gives
            // 8 shot, and the HUD must then read 22.
            int shot = 30 - gun.GetBulletCount();
            Assert.Equal((30 - shot).ToString(), GameObject.Find("BattleCanvas/PlayerPanel/Ammo").GetComponent<Text>().text);

            Input().SendMessage("OnReloadButton");
            // The reload must refill all 30 rounds from a belt of 120, so 8 shot leaves 112 in the
            // belt.
            Assert.True(EngineLoop.RunUntil(() => !player.MspFps.IsReloading && gun.GetBulletCount() == 30, 500));
            Assert.Equal(120 - shot, (int)gun.GetClipsCount());
        }

        [Fact]
        public void HitsGoThroughTheDamageRpcAndArmorTakesItsShareFirst()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            NetworkPlayer enemy = AddRemotePlayer(model, player, 2f);
            // The enemy's third-person animator shows a landed shot as the state named Hit on
            // layer 3, which proves the player's fire reached him.
            Animator doll = enemy.ThirdPersonController.GetComponent<Animator>();

            Input().SendMessage("OnFireDown");
            Assert.True(EngineLoop.RunUntil(() => doll.GetCurrentAnimatorStateInfo(3).IsName("Hit"), 200));
            Input().SendMessage("OnFireUp");

            // Past the spawn's invincibility, the enemy's AK12 hit (30): the vest (20 %) takes 6 of it.
            Assert.True(EngineLoop.RunUntil(() => !player.IsInvincible, 500));
            // From 100 armor and 100 health, the vest's 6 leaves armor at 94, and the remaining 24
            // leaves health at 76.
            enemy.OnHit(2, 30, player.MspFps.transform, enemy.transform.position, Vector3.back, false);
            Assert.Equal(94, model.PlayerBattleState.Armor);
            Assert.Equal(76, model.PlayerBattleState.Health);
            // Two frames let the HUD pick up the new state before its texts are compared.
            EngineLoop.RunFrames(2);
            Assert.Equal("76", GameObject.Find("BattleCanvas/PlayerPanel/HealthBar/Health").GetComponent<Text>().text);
            Assert.Equal("94", GameObject.Find("BattleCanvas/PlayerPanel/HealthBar/Armor").GetComponent<Text>().text);
        }

        [Fact]
        public void ShootingTheOpponentDownIsAKillInTheLogAndHisDroppedWeaponIsPickedUp()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            // The console's opponent command adds Bob in the line of fire, so holding fire alone
            // must bring the kill.
            new Commands(System.IO.TextWriter.Null, _program.Servers).Execute("opponent Bob");
            // Signed in to the play service, so the first kill's achievement is reported and recorded.
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool signedIn) => { }, false);
            Input().SendMessage("OnFireDown");
            // Fire is held for up to 3000 frames until the local player's kill count reaches 1.
            Assert.True(EngineLoop.RunUntil(() => model.LocalQuarkPlayer.KillCount == 1, 3000));
            Input().SendMessage("OnFireUp");
            // The fallen opponent's weapon must drop as template 2.
            Assert.Equal(2, Object.FindObjectOfType<DroppedWeapon>().Weapon.Id);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("BattleCanvas/KillLog/Kill(Clone)/Victim") != null, 100));
            Assert.Equal("Bob", GameObject.Find("BattleCanvas/KillLog/Kill(Clone)/Victim").GetComponent<Text>().text);
            // The kill's reward shows with its icon.
            var hud = Object.FindObjectOfType<CaltaTix.Legion.UI.UIBattleInterface>();
            Assert.True(EngineLoop.RunUntil(() => hud.KillReward.IconImage.sprite != null, 300));
            Assert.Equal("RewardKill", hud.KillReward.IconImage.sprite.name);
            // The menu's achievements counter, which lives across scenes, counts the battle's kill.
            Assert.Equal(1, PlayerPrefs.GetInt("ACHIEVEMENT_UNLOCK_ACHIEVEMENT_ID_FIRST_BLOOD"));

            // The player walks onto Bob's weapon and picks it up; Quark knows the drop from the kill.
            const string pickUp = "BattleCanvas/PlayerPanel/ItemDetection/WeaponDetect/PickUp";
            // Walking forward, for up to 200 frames, until the pick-up button appears shows that
            // the player has reached the dropped weapon.
            Input().SendMessage("SetMovement", new Vector2(0f, 1f));
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(pickUp) != null, 200));
            Input().SendMessage("SetMovement", Vector2.zero);
            // The bomb's prompt, shown and hidden over the found weapon, gives the weapon's prompt back.
            PlayerUiItemDetection detection = Object.FindObjectOfType<PlayerUiItemDetection>();
            detection.ShowBombAction();
            detection.HideBombAction();
            EngineLoop.RunFrames(1);
            // After the bomb prompt comes and goes, the weapon prompt must be back and name the
            // found weapon as Bob's.
            Assert.Contains("Bob", detection.WeaponName.text);
            // The magazine is short of 30 before the pick-up, so a full 30 afterwards shows that
            // the pick-up took effect.
            Assert.True(player.MspFps.ShooterBehaviour.GetBulletCount() < 30);
            Commands.Click(GameObject.Find(pickUp));
            Assert.True(EngineLoop.RunUntil(() => player.MspFps.ShooterBehaviour.GetBulletCount() == 30, 3000));
        }

        [Fact]
        public void MoveCrouchAimAndZoomFollowTheInputHandler()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            MSPFps fps = player.MspFps;
            // Forward input of (0, 1) for 20 frames must carry the player more than 0.5 units
            // along z, which assumes he faces +z after the spawn.
            float z = fps.transform.position.z;
            Input().SendMessage("SetMovement", new Vector2(0f, 1f));
            EngineLoop.RunFrames(20);
            Input().SendMessage("SetMovement", Vector2.zero);
            Assert.True(fps.transform.position.z > z + 0.5f);

            Input().SendMessage("OnCrouchButton");
            // One frame is enough for the crouch to register.
            EngineLoop.RunFrames(1);
            Assert.True(fps.GetCrouchingController().IsCrouched);

            Input().SendMessage("OnAimButton");
            // Aiming zooms in over several frames, so the wait runs until aiming and the zoom
            // state are on and the camera's field of view is below 46.
            Assert.True(EngineLoop.RunUntil(() => fps.IsAiming && fps.ZoomStateDraw && fps.FPSCamera.fieldOfView < 46f, 200));
        }

        [Fact]
        public void TheNextWeaponButtonTakesTheKnifeWhichKillsWithinItsReach()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Spawn(player);
            new Commands(System.IO.TextWriter.Null, _program.Servers).Execute("opponent Bob");
            Input().SendMessage("OnNextWeaponButton");
            // The next-weapon button must bring up the melee slot, the knife.
            Assert.True(EngineLoop.RunUntil(() => player.MspFps.CurrentWeapon.Template.Slot == WeaponSlot.Melee, 200));
            // Sixty frames let the switch settle before the ammo counter, which the knife does not
            // show, is expected to be gone.
            EngineLoop.RunFrames(60);
            Assert.Null(GameObject.Find("BattleCanvas/PlayerPanel/Ammo"));

            // Bob stands 3 m ahead, beyond the knife's 2 m (project.json); a step closer, it kills.
            Input().SendMessage("OnFireDown");
            // A hundred frames of swinging out of reach must leave the kill count at 0.
            EngineLoop.RunFrames(100);
            Assert.Equal(0, model.LocalQuarkPlayer.KillCount);
            Input().SendMessage("SetMovement", new Vector2(0f, 1f));
            // Ten frames of walking forward bring the player within the knife's reach, and the
            // kill must then follow within 500 frames.
            EngineLoop.RunFrames(10);
            Input().SendMessage("SetMovement", Vector2.zero);
            Assert.True(EngineLoop.RunUntil(() => model.LocalQuarkPlayer.KillCount == 1, 500));
        }

        [Fact]
        public void ThePauseMenuLeavesTheBattleForTheMainMenu()
        {
            Model model;
            NetworkPlayer player = EnterBattle(out model);
            Commands.Click(GameObject.Find("BattleCanvas/Pause"));
            // One frame lets the pause menu appear before its buttons are looked up.
            EngineLoop.RunFrames(1);
            // The player's ping (every 5 s) falls due in the frame the room is left.
            var exceptions = new System.Collections.Generic.List<string>();
            // Only exceptions are collected, each with its stack trace, so a throw inside
            // UpdatePing is found even when the message does not name it.
            Application.LogCallback log = (message, trace, type) => { if (type == LogType.Exception) exceptions.Add(message + trace); };
            Application.logMessageReceived += log;
            // Invoke with zero delay schedules UpdatePing for an upcoming frame, so it runs while
            // the Exit click is leaving the room.
            player.Invoke("UpdatePing", 0f);
            Commands.Click(GameObject.Find("BattleCanvas/PauseMenu/Exit"));
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", 3000));
            // The handler is removed once the main menu is active, so exceptions logged later are
            // not collected.
            Application.logMessageReceived -= log;
            // Leaving must also tear down the tournament room.
            Assert.False(model.QuarkTournament.IsRoomReady);
            Assert.DoesNotContain(exceptions, e => e.Contains("UpdatePing"));
        }

        [Fact]
        public void ControlsSettingsShowAndKeepWhatIsSwitched()
        {
            Model model;
            EnterBattle(out model);
            Commands.Click(GameObject.Find("BattleCanvas/Pause"));
            EngineLoop.RunFrames(1);
            Commands.Click(GameObject.Find("BattleCanvas/PauseMenu/Settings"));
            EngineLoop.RunFrames(1);
            Commands.Click(GameObject.Find("BattleCanvas/SettingsPanel/AutoShoot"));
            EngineLoop.RunFrames(1);
            // One frame after the click, the setting must already be in the model.
            Assert.True(model.GameSettings.AutoShoot);
            Commands.Click(GameObject.Find("BattleCanvas/SettingsPanel/Close"));
            // SmartSwitch is changed in the model while the panel is closed, so reopening shows
            // whether the panel reads the model each time it opens instead of keeping its own
            // toggle states.
            model.GameSettings.SmartSwitch = true;
            Commands.Click(GameObject.Find("BattleCanvas/PauseMenu/Settings"));
            EngineLoop.RunFrames(1);
            Assert.True(GameObject.Find("BattleCanvas/SettingsPanel/SmartSwitch").GetComponent<Toggle>().isOn);
            // AutoShoot, switched on by the earlier click, must still be on after the panel is
            // closed and reopened.
            Assert.True(GameObject.Find("BattleCanvas/SettingsPanel/AutoShoot").GetComponent<Toggle>().isOn);
        }
    }
}
