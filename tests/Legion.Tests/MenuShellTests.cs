/*
 * Drives the signed-in main menu through clicks, text input, Quark server pushes and frame
 * stepping, then checks what the scene hierarchy shows. Each test gets a freshly reset engine from
 * the constructor and signs in through SignIn. It then alternates actions (Commands.Click,
 * InputField.EndEdit, Push, direct component calls) with EngineLoop.RunFrames or bounded RunUntil
 * waits, because menu changes show up only after frames run. Most checks look objects up by
 * hierarchy path, so a null lookup is how a test sees that a panel, box or label has gone.
 */
using System.Linq;
using System.Text.Json.Nodes;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.UI.Statistics;
using CodeStage.AntiCheat.ObscuredTypes;
using LegionPlayer;
using LegionServers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    /// <summary>
    /// Tests in the "Program" collection run one after another, not in parallel, so they can share
    /// the fixture's one engine, scene and server set.
    /// </summary>
    [Collection("Program")]
    public class MenuShellTests
    {
        private readonly ProgramFixture _program;

        public MenuShellTests(ProgramFixture program)
        {
            _program = program;
            // xUnit builds a new instance for each test, so this reset runs before every test and
            // keeps objects and state from one test out of the next.
            _program.ResetEngine();
        }

        /// <summary>Signs in and runs the frames that show the main panel.</summary>
        private Model SignIn()
        {
            Model model = _program.SignIn();
            // Tests that check Canvas/MainMenu right after signing in rely on these two frames
            // having run.
            EngineLoop.RunFrames(2);
            return model;
        }

        private static GameObject Find(string path)
        {
            // GameObject.Find returns only active objects, so a null result means the object is
            // either destroyed or inactive.
            return GameObject.Find(path);
        }

        private static string Text(string path)
        {
            // When the path is not found, this throws and the test fails, instead of comparing
            // against null text.
            return Find(path).GetComponent<Text>().text;
        }

        private static MainMenuUiState.UserInterfaceState State()
        {
            // Takes the first active MainMenuUiState found, so this assumes the menu scene holds
            // exactly one.
            return Object.FindObjectOfType<MainMenuUiState>().UiState;
        }

        /// <summary>Pushes a Quark message to the client and runs frames until the Model has it.</summary>
        private void Push(string action, JsonNode data)
        {
            // The test fails at the call site unless ShellCommands.Push returns 1 for this
            // message.
            Assert.Equal(1, ShellCommands.Push(_program.Servers.Quark, action, data));
        }

        private static JsonObject ProfileWith(System.Action<JsonObject> change, ProgramFixture program)
        {
            // DeepClone leaves the store's own profile untouched, so the pushed profile is the
            // store's current one with only the change applied.
            JsonObject profile = program.Servers.Store.Profile.DeepClone().AsObject();
            change(profile);
            return profile;
        }

        [Fact]
        public void MainPanelShowsTheFirstPaymentBonusUntilTheProfileHasAPayment()
        {
            Model model = SignIn();
            Assert.True(Find("Canvas/MainMenu").activeSelf);
            Assert.Equal("<size=11>x</size>2", Text("Canvas/MainMenu/Gold/Bonus"));
            bool updated = false;
            model.DataUpdated += () => updated = true;

            // A non-null last_hard_payment_date is what this test uses to give the profile a
            // payment.
            Push("UpdateProfile", ProfileWith(p => p["statistics"]["last_hard_payment_date"] = 1500000000, _program));

            // The handler is attached before the push, so the update cannot be raised before
            // anyone is listening.
            Assert.True(EngineLoop.RunUntil(() => updated, 300));
            // The menu redraws only after the model update, so the bonus label needs further
            // frames to disappear.
            EngineLoop.RunFrames(2);
            Assert.Null(Find("Canvas/MainMenu/Gold/Bonus"));
        }

        [Fact]
        public void PanelsOpenOneAtATimeAndBackReturnsToTheMainPanel()
        {
            SignIn();
            Commands.Click(Find("Canvas/MainMenu/Premium"));
            EngineLoop.RunFrames(2);

            Assert.Equal(MainMenuUiState.UserInterfaceState.PremiumMenu, State());
            // Transform.Find on the canvas also returns inactive children, so this filter sees
            // every listed panel and keeps only the active ones.
            Assert.Equal(new[] { "PremiumMenu" }, Scenes.MainMenuPanels.Where(id => Find("Canvas").transform.Find(id).gameObject.activeSelf).ToArray());

            // The Back button belongs to the shared PlayerPanel, not to the premium panel.
            Commands.Click(Find("Canvas/PlayerPanel/Back"));
            EngineLoop.RunFrames(2);
            Assert.Equal(MainMenuUiState.UserInterfaceState.MainMenu, State());
            Assert.Equal(new[] { "MainMenu" }, Scenes.MainMenuPanels.Where(id => Find("Canvas").transform.Find(id).gameObject.activeSelf).ToArray());
        }

        [Fact]
        public void RefusedNicknameOpensAMessageBoxOkClosesItAndANoticeFadesAway()
        {
            SignIn();
            Commands.Click(Find("Canvas/MainMenu/Profile"));
            EngineLoop.RunFrames(2);

            // The server refuses a nickname equal to the current one (QuarkError.NameDidNotChanged).
            Find("Canvas/ProfileMenu/NameField").GetComponent<InputField>().EndEdit("Player");
            // The refusal comes back from the server, so the test waits for the box instead of
            // running a fixed number of frames.
            Assert.True(EngineLoop.RunUntil(() => Find("Canvas/MessageBox/Root/Message") != null, 300));
            Assert.Equal("Nickname change names error", Text("Canvas/MessageBox/Root/Message/Header"));
            Assert.Equal("Nickname is already used", Text("Canvas/MessageBox/Root/Message/Message"));
            EngineLoop.RunFrame();
            Commands.Click(Find("Canvas/MessageBox/Root/Message/Ok"));
            // No frames run between the click and this check, so the box has to close within the
            // click itself.
            Assert.Null(Find("Canvas/MessageBox/Root"));

            // The notice is raised directly on MainMenuUiNotify, without any server action.
            Object.FindObjectOfType<MainMenuUiNotify>().ShowPopup("Saved");
            EngineLoop.RunFrames(2);
            Assert.Equal(new[] { "Saved" }, Object.FindObjectsOfType<MainMenuUiNotifyWindow>().Where(w => w.isActiveAndEnabled).Select(w => w.MessageText.text).ToArray());
            // The notice root is removed only after its fade ends, so this wait is longer than the
            // others.
            Assert.True(EngineLoop.RunUntil(() => Find("Canvas/Notify/Root") == null, 400));
            Assert.Empty(Object.FindObjectsOfType<MainMenuUiNotifyWindow>().Where(w => w.isActiveAndEnabled));
        }

        [Fact]
        public void LevelUpPushOpensTheLevelUpWindowOnTheMenuWithItsRewards()
        {
            Model model = SignIn();
            // The pushed exp_threshold of 900 is the same number that appears in the expected
            // credits row below.
            Push("LevelUp", new JsonObject { ["level"] = 4, ["exp"] = 20, ["exp_threshold"] = 900 });
            Assert.True(EngineLoop.RunUntil(() => model.Profile.Level == 4, 300));

            // Back in the menu (as after the battle that brought the level) the window shows level 4's rewards.
            EngineLoop.LoadScene("MainMenu");
            // Loading the scene takes longer than a UI update, hence the wider wait.
            Assert.True(EngineLoop.RunUntil(() => Find("Canvas/LevelUp") != null, 1000));
            Assert.Equal("4", Text("Canvas/LevelUp/Level"));
            LevelUpRewardElement[] rows = Object.FindObjectsOfType<LevelUpRewardElement>().Where(r => r.isActiveAndEnabled).ToArray();
            // Each row's text is compared in the order FindObjectsOfType returned the rows.
            Assert.Equal(new[] { "LevelUpNewArmor", "900 credits3", "5 GoldDeclension" }, rows.Select(r => r._textField.text).ToArray());

            Commands.Click(Find("Canvas/LevelUp/Close"));
            // Closing the window returns the state machine to MainMenu, which is checked next.
            EngineLoop.RunFrames(2);
            Assert.Null(Find("Canvas/LevelUp"));
            Assert.Equal(MainMenuUiState.UserInterfaceState.MainMenu, State());
            Assert.True(Find("Canvas/MainMenu").activeSelf);
        }

        [Fact]
        public void StatisticsPremiumOffersAndTheDayTimer()
        {
            // The countdown is saved before sign-in so that the timer starts from it when the menu
            // loads.
            ObscuredPrefs.SetInt(MainMenuUiDayTimer.PLAYER_TIMER_DESC, 2);
            SignIn();
            MainMenuUiDayTimer timer = Object.FindObjectOfType<MainMenuUiDayTimer>();

            Commands.Click(Find("Canvas/MainMenu/Profile"));
            EngineLoop.RunFrames(2);
            // These figures come from the store profile that the fixture serves at sign-in.
            Assert.Equal("55", Text("Canvas/ProfileMenu/KillsText"));
            Assert.Equal("3", Text("Canvas/ProfileMenu/LevelText"));
            Assert.Equal("1.4\r\nK/D", Text("Canvas/ProfileMenu/KdText"));
            Assert.Equal("2 hour2", Text("Canvas/ProfileMenu/SecondsPlay"));
            Assert.Equal("Weapons/WeaponNameAK12", Text("Canvas/ProfileMenu/FavoriteWeaponText"));
            Assert.Equal("Player", Find("Canvas/ProfileMenu/NameField").GetComponent<InputField>().text);

            // The premium screen is the premium menu's third tab.
            Object.FindObjectOfType<MainMenuUiState>().ChangeState(MainMenuUiState.UserInterfaceState.PremiumMenu);
            EngineLoop.RunFrames(2);
            Find("Canvas/PremiumMenu").GetComponent<TabPanel>().OpenTab(2);
            EngineLoop.RunFrames(2);
            // Only active, enabled buttons count, so inactive offer rows under Offers are
            // excluded.
            Button[] offers = Find("Canvas/PremiumMenu/Premium/Offers").GetComponentsInChildren<Button>().Where(b => b.isActiveAndEnabled).ToArray();
            Assert.Equal(new[] { "offer_0", "offer_1" }, offers.Select(b => b.transform.Find("Icon").GetComponent<Image>().sprite.name).ToArray());
            Assert.Equal(new[] { "<color=white>1</color> day1", "<color=white>7</color> day3" }, offers.Select(b => b.transform.Find("Days").GetComponent<Text>().text).ToArray());
            Assert.True(Find("Canvas/PremiumMenu/Premium/NotActivated").activeSelf);

            // Clicking an offer (the second of the same-named rows, by its path) asks to confirm the
            // purchase; closing the box buys nothing.
            new Commands(System.IO.TextWriter.Null, null).Execute("click Canvas/PremiumMenu/Premium/Offers/Offer(Clone)#2");
            // The confirmation box must appear within a short wait.
            Assert.True(EngineLoop.RunUntil(() => Find("Canvas/MessageBox/Root/MessageChoose") != null, 10));
            Assert.Contains("<color=orange>50</color>", Text("Canvas/MessageBox/Root/MessageChoose/Message"));
            EngineLoop.RunFrame();
            Commands.Click(Find("Canvas/MessageBox/Root/MessageChoose/Close"));
            Assert.Null(Find("Canvas/MessageBox/Root"));

            // The saved countdown goes on a second at a time and wraps to a full day.
            int start = timer.GetTimer();
            Assert.InRange(start, 1, 2);
            // Trace: 2, then 1, then instead of going to 0 the timer wraps to 86400, one day in
            // seconds, and a second later reads 86399.
            Assert.True(EngineLoop.RunUntil(() => timer.GetTimer() == 86400, 150));
            Assert.True(EngineLoop.RunUntil(() => timer.GetTimer() == 86399, 60));
        }

        [Fact]
        public void TwoLevelUpsAreShownOneAfterTheOtherAsTheWindowCloses()
        {
            Model model = SignIn();
            Push("LevelUp", new JsonObject { ["level"] = 4, ["exp"] = 0, ["exp_threshold"] = 900 });
            // The second push arrives before the menu has shown the first one, so both level-ups
            // are held and shown one at a time.
            Push("LevelUp", new JsonObject { ["level"] = 5, ["exp"] = 0, ["exp_threshold"] = 1200 });
            Assert.True(EngineLoop.RunUntil(() => model.Profile.Level == 5, 300));

            EngineLoop.LoadScene("MainMenu");
            Assert.True(EngineLoop.RunUntil(() => Find("Canvas/LevelUp") != null, 1000));
            Assert.Equal("4", Text("Canvas/LevelUp/Level"));
            Commands.Click(Find("Canvas/LevelUp/Close"));
            // No frames run after the first Close, so the next level is shown within the click
            // itself.
            Assert.Equal("5", Text("Canvas/LevelUp/Level"));
            Commands.Click(Find("Canvas/LevelUp/Close"));
            Assert.Null(Find("Canvas/LevelUp"));
            // Once the last queued level-up is closed, the stored key is removed.
            Assert.False(PlayerPrefs.HasKey(CaltaTix.Legion.PlayerPreferances.LEVEL_UPDATED_STORAGE_KEY));
        }

        [Fact]
        public void MessageBoxesQueueAndOpenOneAtATime()
        {
            Model model = SignIn();
            int errors = 0;
            // Each refused nickname raises ExchangeError once, so two edits give two errors.
            model.ExchangeError += (error, message) => errors++;
            Commands.Click(Find("Canvas/MainMenu/Profile"));
            EngineLoop.RunFrames(2);
            InputField name = Find("Canvas/ProfileMenu/NameField").GetComponent<InputField>();
            // A blank name and the current name are both refused, and they are sent in this order.
            name.EndEdit(" ");
            name.EndEdit("Player");
            Assert.True(EngineLoop.RunUntil(() => errors == 2, 300));
            EngineLoop.RunFrames(2);

            // Both refusals are queued: one box shows, the next opens once it is closed.
            Commands.Click(Find("Canvas/MessageBox/Root/Message/Ok"));
            Assert.Null(Find("Canvas/MessageBox/Root"));
            EngineLoop.RunFrames(2);
            // The box that opens second holds the refusal of the current name, which was sent
            // second.
            Assert.Equal("Nickname is already used", Text("Canvas/MessageBox/Root/Message/Message"));
            Commands.Click(Find("Canvas/MessageBox/Root/Message/Ok"));
            EngineLoop.RunFrames(2);
            Assert.Null(Find("Canvas/MessageBox/Root"));
        }

        [Fact]
        public void TheBoosterPanelShowsItsBonusesAndTheTimeTillASpentBoosterIsRestored()
        {
            SignIn();
            // The booster labels fill in after sign-in, so the test waits for them.
            Assert.True(EngineLoop.RunUntil(() => Text("Canvas/MainMenu/Bonus/Exp/Text") == "+ 100%", 300));
            Assert.Equal("+ 100%", Text("Canvas/MainMenu/Bonus/Credits/Text"));
            Assert.NotNull(Find("Canvas/MainMenu/Bonus/Active"));

            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // active_to is 60 seconds in the past and restore_at is 3600 seconds ahead, so the
            // booster counts as spent, with an hour until it is restored.
            Push("UpdateProfile", ProfileWith(p => p["timers"]["time_booster"] = new JsonObject { ["active_to"] = now - 60, ["restore_at"] = now + 3600 }, _program));
            Assert.True(EngineLoop.RunUntil(() => Find("Canvas/MainMenu/Bonus/Inactive/Timer") != null, 300));
            // A few seconds pass between the push and this read, so the timer may already show
            // 0:59:xx instead of 1:00:00.
            Assert.Matches("^(1:00:00|0:59:[0-9][0-9])$", Text("Canvas/MainMenu/Bonus/Inactive/Timer"));
            Assert.Null(Find("Canvas/MainMenu/Bonus/Active"));
            // Once the booster is spent, the exp bonus is dimmed to 0.4 alpha.
            Assert.Equal(0.4f, Find("Canvas/MainMenu/Bonus/Exp").GetComponent<CanvasGroup>().alpha);
        }
    }
}
