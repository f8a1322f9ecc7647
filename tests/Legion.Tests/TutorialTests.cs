using System;
using System.Text.Json.Nodes;
using CaltaTix.Legion;
using CaltaTix.Legion.Tutorial;
using CaltaTix.Legion.Dom;
using LegionPlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class TutorialTests
    {
        private readonly ProgramFixture _program;

        public TutorialTests(ProgramFixture program)
        {
            _program = program;
            _program.ResetEngine();
        }

        /// <summary>
        /// A new player (the servers' profile as the setting LEGION_NEW_PLAYER makes it) signs in
        /// from the start: the menu sends him to the tutorial; returns its player.
        /// </summary>
        private MSPFps EnterTutorial()
        {
            _program.Servers.Store.UpdateProfile(LegionServers.Store.AsNewPlayer);
            EngineLoop.LoadScene("MainMenu");
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial" && UnityEngine.Object.FindObjectOfType<MSPFps>() != null, 3000));
            return UnityEngine.Object.FindObjectOfType<MSPFps>();
        }

        private static InputHandler Input()
        {
            return UnityEngine.Object.FindObjectOfType<InputHandler>();
        }

        /// <summary>The name of the stage running now (the one active child of "Tutorial").</summary>
        private static string Stage()
        {
            foreach (Transform stage in GameObject.Find("Tutorial").transform)
                if (stage.gameObject.activeSelf)
                    return stage.name;
            return null;
        }

        /// <summary>A drag over the screen of so many points to the right (0.2 degrees a point).</summary>
        private static void Look(float points)
        {
            Input().SendMessage("SetAiming", new Vector2(points, 0f));
            EngineLoop.RunFrames(1);
        }

        private static void WaitStage(string name)
        {
            Assert.True(EngineLoop.RunUntil(() => Stage() == name, 1000), "stage " + Stage() + " instead of " + name);
        }

        [Fact]
        public void ANewPlayerGoesThroughTheStagesAndBackToTheMenu()
        {
            MSPFps player = EnterTutorial();
            WaitStage("Controls");
            ExecuteEvents.Execute(GameObject.Find("TutorialUI/Controls/Touch"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            WaitStage("LookatTarget");
            Assert.Equal("1", GameObject.Find("TutorialUI/LookatTarget/Targets").GetComponent<Text>().text);
            // The sign stands 30 degrees to the right, the targets ahead and 30 degrees to the left:
            // aimed at, a target draws the automatic fire.
            Look(150f);
            WaitStage("KillTargets");
            Look(-150f);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("TargetA").GetComponent<TargetAnimationController>().IsDead, 500));
            Look(-150f);
            WaitStage("ReloadWeapon");
            Input().SendMessage("OnReloadButton");
            WaitStage("ZoomWeapon");
            Assert.True(EngineLoop.RunUntil(() => !player.IsReloading, 500));
            Input().SendMessage("OnAimButton");
            WaitStage("ChangeWeapon");
            // The knife does not count; the pistol, the next weapon after it, does.
            Input().SendMessage("OnNextWeaponButton");
            Assert.True(EngineLoop.RunUntil(() => player.CurrentWeapon.Template.Slot == WeaponSlot.Melee, 300));
            EngineLoop.RunFrames(60);
            Assert.Equal("ChangeWeapon", Stage());
            Input().SendMessage("OnNextWeaponButton");
            WaitStage("GoToExit");
            Input().SendMessage("SetMovement", new Vector2(-1f, 0f)); // the exit is off to the left
            WaitStage("FinalScreen");
            Assert.True(EngineLoop.RunUntil(() => (int)_program.Servers.Store.Profile["tutorial_step"] == 1, 3000));
            // The server's profile push reaches the Model over the socket while the boxes are read
            // (frames run at once here, so the test waits for it as a player's reading would).
            Assert.True(EngineLoop.RunUntil(() => ProgramFixture.CoreModel().Profile.TutorialStep == 1, 3000));
            Assert.Equal(7, (int)_program.Servers.Store.Profile["progress_marker"]);
            // The boxes: congratulations, then the profile's silver and gold.
            foreach (string box in new[] { "Message", "MessageReward", "MessageReward" })
            {
                string ok = "BattleCanvas/MessageBox/Root/" + box + "/Ok";
                Assert.True(EngineLoop.RunUntil(() => GameObject.Find(ok) != null, 200), box);
                EngineLoop.RunFrame();
                Commands.Click(GameObject.Find(ok));
                EngineLoop.RunFrames(2);
            }
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 1000));
            Assert.Equal(1, ProgramFixture.CoreModel().Profile.TutorialStep);
            EngineLoop.RunFrames(30);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ThePauseMenuShowsATip()
        {
            EnterTutorial();
            Commands.Click(GameObject.Find("BattleCanvas/Pause"));
            EngineLoop.RunFrame();
            Assert.StartsWith("Advice", GameObject.Find("BattleCanvas/PauseMenu/Tip").GetComponent<Text>().text);
        }
    }
}
