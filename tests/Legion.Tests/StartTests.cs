using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture _program;

        public StartTests(ProgramFixture program)
        {
            _program = program;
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
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 1000));
            Assert.Empty(AndroidMessage.Open);
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find("LunarConsole"));
        }

        [Fact]
        public void TenTapsOnThePreloaderKeepTheConsole()
        {
            EngineLoop.LoadScene("Preloader");
            EngineLoop.RunFrames(2);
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
                Assert.Equal(new[] { "Resume" }, AndroidMessage.Last.Buttons);
                AndroidMessage.Last.Answer(AndroidDialogResult.YES);
                EngineLoop.RunFrames(2);
                Assert.Equal("Close", AndroidMessage.Last.Buttons[1]);
                Assert.False(EngineLoop.QuitRequested);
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
        public void GuestSignInFillsTheProfileAndOpensTheMenu()
        {
            // A player who accepted guest play before is signed in as a guest.
            PlayerPrefs.SetInt("AUTHORIZATION_ACCEPTED", 1);
            EngineLoop.LoadScene("MainMenu");
            bool updated = false;
            EngineLoop.RunFrame();
            CoreModel().DataUpdated += () => updated = true;

            Assert.True(EngineLoop.RunUntil(() => CoreModel().IsDataLoadComplete, 2000));
            Assert.True(updated);
            Assert.False(CoreModel().IsSecurelyAuthorized);
            Assert.Equal("Player", CoreModel().Profile.Username);
            Assert.Equal(3, CoreModel().Profile.Level);
            Assert.Equal(5000, CoreModel().Profile.SoftMoney);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu, 500));
        }

        [Fact]
        public void FirstStartSignsInWithGooglePlay()
        {
            EngineLoop.LoadScene("MainMenu");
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

            CoreModel().AuthorizeFacebook(string.Empty);
            CoreModel().Quark.Send(QuarkRequest.Command("NoSuchCommand"));

            Assert.True(EngineLoop.RunUntil(() => apiErrors.Count > 0 && quarkErrors.Count > 0, 500));
            Assert.Equal(-1000, apiErrors[0]);
            Assert.Equal(QuarkError.InvalidCommand, quarkErrors[0]);
            EngineLoop.RunFrames(10);
            Assert.Equal("Player", CoreModel().Profile.Username);
        }
    }
}
