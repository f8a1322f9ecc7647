using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Legion.Tests
{
    /// <summary>
    /// Tests in the "Program" collection share one ProgramFixture and xUnit does not run them in
    /// parallel, which the static engine state depends on.
    /// </summary>
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture _program;

        public StartTests(ProgramFixture program)
        {
            _program = program;
            // xUnit builds a new instance for every test, so this reset runs before each one and
            // clears whatever a previous test left in the engine.
            _program.ResetEngine();
        }

        private static Model CoreModel()
        {
            return ProgramFixture.CoreModel();
        }

        [Fact]
        public void PreloaderLoadsTheMenuOnceStorageIsAllowed()
        {
            EngineLoop.LoadScene("Preloader");
            // RunUntil reports whether the condition came true within the given limit, here 1000.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 1000));
            Assert.Empty(AndroidMessage.Open);
            // One more frame lets the menu settle before the test checks that the console is gone
            // when the logo was not tapped.
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find("LunarConsole"));
        }

        [Fact]
        public void TenTapsOnThePreloaderKeepTheConsole()
        {
            EngineLoop.LoadScene("Preloader");
            EngineLoop.RunFrames(2);
            // Ten clicks on the logo, two frames after loading, are what make the console survive
            // into the menu, unlike the untouched preloader above.
            for (int i = 0; i < 10; i++)
                LegionPlayer.Commands.Click(GameObject.Find("Preloader/Logo"));
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 1000));
            EngineLoop.RunFrame();
            Assert.NotNull(GameObject.Find("LunarConsole"));
        }

        [Fact]
        public void RefusedStorageShowsTheDialogAndCloseQuits()
        {
            AndroidPermissionsStandIn.Grant = false;
            try
            {
                EngineLoop.LoadScene("Preloader");
                EngineLoop.RunFrames(2);
                // The first refusal offers only Resume; answering YES leads to a second dialog
                // whose second button is Close.
                Assert.Equal(new[] { "Resume" }, AndroidMessage.Last.Buttons);
                AndroidMessage.Last.Answer(AndroidDialogResult.YES);
                EngineLoop.RunFrames(2);
                Assert.Equal("Close", AndroidMessage.Last.Buttons[1]);
                Assert.False(EngineLoop.QuitRequested);
                // NO answers Close: quit is requested at once, with no frame run, and the scene
                // stays on Preloader.
                AndroidMessage.Last.Answer(AndroidDialogResult.NO);
                Assert.True(EngineLoop.QuitRequested);
                Assert.Equal("Preloader", SceneManager.GetActiveScene().name);
            }
            finally
            {
                AndroidPermissionsStandIn.Grant = true;
            }
        }

        [Fact]
        public void RefusedForGoodStorageOffersTheSettingsPage()
        {
            AndroidPermissionsStandIn.Grant = false;
            // With AskAgain off, the second dialog offers Settings instead of asking again.
            AndroidPermissionsStandIn.AskAgain = false;
            var logs = new List<string>();
            Application.logMessageReceived += (text, stack, type) => logs.Add(text);
            try
            {
                EngineLoop.LoadScene("Preloader");
                EngineLoop.RunFrames(2);
                AndroidMessage.Last.Answer(AndroidDialogResult.YES);
                EngineLoop.RunFrames(2);
                Assert.Equal(new[] { "Settings", "Close" }, AndroidMessage.Last.Buttons);
                // YES picks Settings, which only logs the settings-page request, and the game does
                // not quit.
                AndroidMessage.Last.Answer(AndroidDialogResult.YES);
                Assert.Contains("[AndroidNativeUtility] settings page android.settings.APPLICATION_DETAILS_SETTINGS (not shown)", logs);
                Assert.False(EngineLoop.QuitRequested);
            }
            finally
            {
                AndroidPermissionsStandIn.Grant = true;
                AndroidPermissionsStandIn.AskAgain = true;
            }
        }

        [Fact]
        public void RefusedGoogleSignInLeadsToTheGuestSignIn()
        {
            // The Google Play user refuses the start's sign-in: the Authorization screen offers the guest's.
            GooglePlayGames.PlayGamesPlatform.RefuseNextSignIn = true;
            EngineLoop.LoadScene("MainMenu");
            bool updated = false;
            // One frame runs before subscribing so that CoreModel() returns the menu's Model.
            EngineLoop.RunFrame();
            CoreModel().DataUpdated += () => updated = true;
            try
            {
                Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/Authorization/Guest") != null, 2000));
            }
            finally
            {
                // The switch is reset in finally so that it does not affect later tests, even when
                // the wait fails.
                GooglePlayGames.PlayGamesPlatform.RefuseNextSignIn = false;
            }
            Assert.False(Social.localUser.authenticated);
            LegionPlayer.Commands.Click(GameObject.Find("Canvas/Authorization/Guest"));

            Assert.True(EngineLoop.RunUntil(() => CoreModel().IsDataLoadComplete, 2000));
            // DataUpdated must have fired during the guest load, and the guest's profile comes
            // back unauthorized with these fixed values.
            Assert.True(updated);
            Assert.False(CoreModel().IsSecurelyAuthorized);
            Assert.Equal("Player", CoreModel().Profile.Username);
            Assert.Equal(3, CoreModel().Profile.Level);
            Assert.Equal(5000, CoreModel().Profile.SoftMoney);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu, 500));
        }

        [Fact]
        public void AWaitForNoNumberIsReportedAndTheRunGoesOn()
        {
            var output = new System.IO.StringWriter();
            // Execute still returns true for a non-numeric wait: the conversion error goes to the
            // writer and the run goes on.
            Assert.True(new LegionPlayer.Commands(output, null).Execute("wait abc"));
            Assert.Contains("cannot convert abc to Int32", output.ToString());
        }

        [Fact]
        public void FirstStartSignsInWithGooglePlay()
        {
            EngineLoop.LoadScene("MainMenu");
            // CoreModel() can be null until the menu has created it, hence the null check before
            // IsDataLoadComplete.
            Assert.True(EngineLoop.RunUntil(() => CoreModel() != null && CoreModel().IsDataLoadComplete, 2000));
            Assert.True(CoreModel().IsSecurelyAuthorized);
            Assert.True(Social.localUser.authenticated);
        }

        [Fact]
        public void ServerErrorsReachTheModelsErrorEvents()
        {
            _program.SignIn();
            var apiErrors = new List<int>();
            var quarkErrors = new List<QuarkError>();
            CoreModel().OnApiError += (code, message) => apiErrors.Add(code);
            CoreModel().ExchangeError += (error, message) => quarkErrors.Add(error);

            // An empty Facebook token should give API error -1000, and an unknown command should
            // give InvalidCommand.
            CoreModel().AuthorizeFacebook(string.Empty);
            CoreModel().Quark.Send(QuarkRequest.Command("NoSuchCommand"));

            Assert.True(EngineLoop.RunUntil(() => apiErrors.Count > 0 && quarkErrors.Count > 0, 500));
            Assert.Equal(-1000, apiErrors[0]);
            Assert.Equal(QuarkError.InvalidCommand, quarkErrors[0]);
            // Ten more frames show that neither error disturbed the signed-in profile.
            EngineLoop.RunFrames(10);
            Assert.Equal("Player", CoreModel().Profile.Username);
        }
    }
}
