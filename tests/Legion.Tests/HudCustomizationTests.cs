/*
 * Tests for the HUD layout editor. Each test signs in through the fixture and opens the editor
 * from the main menu's settings. It then moves and resizes the Fire control with command strings
 * and clicks, and checks its position, size, slider value and the Model's GameSettings. One test
 * follows a dragged and scaled layout into the settings, then into PlayerPrefs through Save, a
 * reloaded menu and the battle scene. The other checks that rejected moves are undone and that
 * Reset clears the stored layout. The constructor's engine reset gives each test no objects and no
 * prefs.
 */
using System.IO;
using CaltaTix.Legion;
using Legion.CustomizationUI;
using LegionPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class HudCustomizationTests
    {
        /// <summary>
        /// The editor's copy of the Fire control; GameObject.Find on this path returns null until
        /// the editor has built its controls.
        /// </summary>
        private const string Fire = "Canvas/CustomizationUI/ScreenBounds/Fire(Clone)";

        private readonly ProgramFixture _program;
        /// <summary>
        /// Commands writes its reports here, so a test can read them back, such as a failed
        /// argument conversion.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private readonly Commands _commands;

        public HudCustomizationTests(ProgramFixture program)
        {
            _program = program;
            _program.ResetEngine();
            _commands = new Commands(_output, null);
        }

        /// <summary>Opens the editor through the settings screen and runs its first frames.</summary>
        private static GameObject OpenEditor()
        {
            // Frames run between clicks so each screen is up before the next Find; the final
            // RunUntil fails the test if Fire never appears within its limit of 100.
            EngineLoop.RunFrames(2);
            Commands.Click(GameObject.Find("Canvas/MainMenu/Settings"));
            EngineLoop.RunFrames(2);
            Commands.Click(GameObject.Find("Canvas/Settings/CustomizationUI"));
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(Fire) != null, 100));
            EngineLoop.RunFrames(2);
            return GameObject.Find(Fire);
        }

        [Fact]
        public void ADraggedAndScaledControlIsKeptOnLeavingAndShownThereAgain()
        {
            Model model = _program.SignIn();
            GameObject fire = OpenEditor();
            Vector3 start = fire.transform.position;
            // An argument that can't be converted is reported, and the commands go on.
            _commands.Execute("send " + Fire + " OnDrag 100,0");
            Assert.Contains("cannot convert 100,0 to PointerEventData", _output.ToString());
            _commands.Execute("drag " + Fire + " -100,50");
            Slider slider = fire.GetComponentInChildren<UITemplate>().GetComponentInChildren<Slider>(true);
            Assert.True(slider.gameObject.activeInHierarchy);
            _commands.Execute("send " + Fire + "/Template(Clone) OnScaleChange 1.5");
            // With the 1.5 scale sent to the template, the control's size is expected to be 210 by
            // 210.
            Assert.Equal(new Vector2(210f, 210f), ((RectTransform)fire.transform).sizeDelta);

            // Leaving the editor stores the layout in the game settings, not yet in PlayerPrefs:
            // only the inventory's buy dialog calls Settings.Save.
            Commands.Click(GameObject.Find("Canvas/PlayerPanel/Back"));
            Assert.Equal(MainMenuUiState.UserInterfaceState.Settings, Object.FindObjectOfType<MainMenuUiState>().UiState);
            // One stored Vector3 holds both the position and the scale: x and y are the start
            // moved by the -100,50 drag, and z is the 1.5 scale.
            Vector3 saved = new Vector3(start.x - 100f, start.y + 50f, 1.5f);
            Assert.Equal(saved, model.GameSettings.CustomizeItems["Fire"]);
            Assert.False(PlayerPrefs.HasKey("customize_items"));
            // Save (the buy dialog's call) writes it as JSON; a new Settings (the next start) reads it back.
            // The controls settings (set by the battle's ControlsSettings page) go the same way.
            model.GameSettings.AutoShoot = !model.GameSettings.AutoShoot;
            model.GameSettings.Save();
            Assert.Equal(saved, new Settings().CustomizeItems["Fire"]);
            Assert.Equal(model.GameSettings.AutoShoot, new Settings().AutoShoot);

            // A new menu scene builds new copies, placed and sized from the settings.
            EngineLoop.LoadScene("MainMenu");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu, 3000));
            fire = OpenEditor();
            // The cast to Vector2 drops z, so only the screen position is compared with the stored
            // x and y.
            Assert.Equal(new Vector2(saved.x, saved.y), (Vector2)fire.transform.position);
            Assert.Equal(new Vector2(210f, 210f), ((RectTransform)fire.transform).sizeDelta);
            Assert.Equal(1.5f, fire.GetComponentInChildren<UITemplate>().GetComponentInChildren<Slider>(true).value);

            // The battle's touch controls are laid out the same way.
            EngineLoop.LoadScene("Map_Dust");
            EngineLoop.RunFrames(3);
            GameObject battleFire = GameObject.Find("BattleCanvas/BattleControls(Clone)/Fire");
            Assert.Equal(new Vector2(saved.x, saved.y), (Vector2)battleFire.transform.position);
        }

        [Fact]
        public void AMovePastTheEdgeOrOntoAnotherControlIsUndoneAndResetClearsTheLayout()
        {
            Model model = _program.SignIn();
            GameObject fire = OpenEditor();
            Vector3 start = fire.transform.position;
            // Each of these two moves must leave the control exactly where it started, so the
            // editor is expected to put it back.
            _commands.Execute("drag " + Fire + " 200,0");
            Assert.Equal(start, fire.transform.position);
            _commands.Execute("drag " + Fire + " 0,150");
            Assert.Equal(start, fire.transform.position);

            // A 300-point move to the left is kept, so leaving the editor stores an entry for
            // Fire.
            _commands.Execute("drag " + Fire + " -300,0");
            Commands.Click(GameObject.Find("Canvas/PlayerPanel/Back"));
            Assert.True(model.GameSettings.CustomizeItems.ContainsKey("Fire"));
            EngineLoop.RunFrames(2);
            Commands.Click(GameObject.Find("Canvas/Settings/CustomizationUI"));
            EngineLoop.RunFrames(2);
            // Reopening the editor shows a message box, which must be closed before Reset can be
            // clicked.
            Commands.Click(GameObject.Find("Canvas/MessageBox/Root/Message/Ok"));
            Commands.Click(GameObject.Find("Canvas/CustomizationUI/Reset"));
            // Reset asks in a choose box; one frame runs after it appears and before its Ok is
            // clicked.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/MessageBox/Root/MessageChoose/Ok") != null, 100));
            EngineLoop.RunFrames(1);
            Commands.Click(GameObject.Find("Canvas/MessageBox/Root/MessageChoose/Ok"));
            // Once confirmed, Fire is back at its start, and the layout dictionary is set to null
            // rather than left empty.
            Assert.Equal(start, fire.transform.position);
            Assert.Null(model.GameSettings.CustomizeItems);
        }
    }
}
