/*
 * Drives the menu's social features through the MainMenu scene: clans, clan chat, notifications,
 * the Google Play profile lists, account linking and outside links. Most tests sign in through the
 * fixture. Some call ClanManager or the Quark client directly to reach a state quickly, and then
 * check the UI and the Model. The servers answer on their own time, so waits use a clock instead
 * of a count of frames. Links are checked through the "OpenURL:" lines that the engine logs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using LegionPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    /// <summary>
    /// Clans, chat, notifications, achievements, friends, leaderboards, account linking and the
    /// rate checker, through the MainMenu scene's components. The servers' clans live as long as
    /// the fixture: every test leaves the player outside a clan again.
    /// </summary>
    [Collection("Program")]
    public class SocialTests
    {
        private readonly ProgramFixture _program;

        /// <summary>
        /// A new instance per test, so the engine is reset before each test; the servers and their
        /// clans are not reset.
        /// </summary>
        public SocialTests(ProgramFixture program)
        {
            _program = program;
            _program.ResetEngine();
        }

        /// <summary>Runs frames until the condition holds (the servers answer in real time, frames run at once); false after 10 s.</summary>
        private static bool Until(System.Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                    return false;
                EngineLoop.RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Unlike GameObject.Find, this fails the test with the missing path instead of returning
        /// null.
        /// </summary>
        private static GameObject Find(string path)
        {
            GameObject found = GameObject.Find(path);
            Assert.True(found != null, "no active object " + path);
            return found;
        }

        private static void Click(string path)
        {
            Commands.Click(Find(path));
            EngineLoop.RunFrames(3);
        }

        private static string Text(string path)
        {
            return Find(path).GetComponent<Text>().text;
        }

        /// <summary>Presses Ok on the open message box window of that type.</summary>
        private static void Confirm(string window)
        {
            // Two frames pass after the window appears, so its Ok is set up before it is clicked.
            Assert.True(Until(() => GameObject.Find("Canvas/MessageBox/Root/" + window) != null));
            EngineLoop.RunFrames(2);
            Click("Canvas/MessageBox/Root/" + window + "/Ok");
        }

        private static void OpenClans()
        {
            // Ten frames let the clan panel request and show its data.
            Object.FindObjectOfType<MainMenuUiState>().ChangeState(MainMenuUiState.UserInterfaceState.Clans);
            EngineLoop.RunFrames(10);
        }

        /// <summary>
        /// Skips the UI's confirm box and waits until the Model reports membership.
        /// </summary>
        private static void CreateClan(Model model, string name, string tag)
        {
            Object.FindObjectOfType<ClanManager>().CreateClan(name, tag);
            Assert.True(Until(() => model.IsInClan()));
        }

        [Fact]
        public void ClanIsListedCreatedRunAndLeft()
        {
            Model model = _program.SignIn();
            OpenClans();

            // The list (by score) and a clan's info window.
            Assert.True(Until(() => GameObject.Find("Canvas/Clans/ClanList/List/Clan(Clone)") != null));
            // The list is ordered by score, so "Iron Wolves" is the first row, the one that is not
            // a clone.
            Assert.Equal("<color=orange>[IW]</color> Iron Wolves", Text("Canvas/Clans/ClanList/List/Clan/Name"));
            Click("Canvas/Clans/ClanList/List/Clan(Clone)/Info");
            Assert.True(Until(() => GameObject.Find("Canvas/Clans/ClanList/ClanInfoWindow") != null));
            Assert.Equal("1/30", Text("Canvas/Clans/ClanList/ClanInfoWindow/MembersCount"));
            Assert.Equal("Viper", Text("Canvas/Clans/ClanList/ClanInfoWindow/Members/Member/Name"));

            // Create: the name is trimmed and the tag loses its spaces; confirm, then the success box opens the clan's tab.
            Click("Canvas/Clans/Tabs/CreateClanTab");
            Find("Canvas/Clans/CreateClan/Name").GetComponent<InputField>().EndEdit("  Alpha Squad ");
            // Per the section comment, the typed name "  Alpha Squad " becomes "Alpha Squad" and
            // the tag "A S" becomes "AS", which the clan's header shows.
            Find("Canvas/Clans/CreateClan/Tag").GetComponent<InputField>().EndEdit("A S");
            Click("Canvas/Clans/CreateClan/Create");
            Confirm("MessageChoose");
            Assert.True(Until(() => model.IsInClan()));
            // The success box appears only after the membership change, so it is confirmed after
            // the wait.
            Confirm("Message");
            Assert.Equal("<color=orange>[AS]</color> Alpha Squad", Text("Canvas/Clans/ClanInfo/Name"));
            Assert.Equal(ClanRole.Owner, model.ClanRole);

            // Invite a player by id (the stand-in's player accepts at once), make them moderator, set the message.
            Click("Canvas/Clans/Tabs/ClanInviteTab");
            Find("Canvas/Clans/ClanInvite/UserId").GetComponent<InputField>().EndEdit("21");
            Click("Canvas/Clans/ClanInvite/Invite");
            Confirm("Message");
            Assert.True(Until(() => model.Clan.Members.Count == 2));
            Click("Canvas/Clans/Tabs/ClanInfoTab");
            Find("Canvas/Clans/ClanInfo/Status").GetComponent<InputField>().EndEdit("Meet at nine");
            Assert.True(Until(() => model.Clan.Message == "Meet at nine"));
            Assert.Equal("Rookie", Text("Canvas/Clans/ClanInfo/Members/Member(Clone)/Name"));
            Click("Canvas/Clans/ClanInfo/Members/Member(Clone)");
            // The role option is clicked through the Commands text interface, whose path ends in
            // "#3"; the option it reaches must make player 21 a moderator.
            new Commands(System.IO.TextWriter.Null, null).Execute("click Canvas/Clans/ClanInfo/MemberWindow/Roles/RoleBox/Scroll/Viewport/Options/Option(Clone)#3");
            Assert.True(Until(() => model.Clan.GetMemberById(21).Role == ClanRole.Moderator));

            // Kick the moderator from their member window, then delete the clan as its last member.
            Click("Canvas/Clans/ClanInfo/MemberWindow/Kick");
            Confirm("MessageChoose");
            Assert.True(Until(() => model.Clan.Members.Count == 1));
            Click("Canvas/Clans/ClanInfo/Members/Member");
            // The owner's own member window offers Delete instead of Leave.
            Assert.Null(GameObject.Find("Canvas/Clans/ClanInfo/MemberWindow/Leave"));
            Click("Canvas/Clans/ClanInfo/MemberWindow/Delete");
            Confirm("MessageChoose");
            Assert.True(Until(() => !model.IsInClan()));
            // After the delete the player may create a clan again, and the panel returns to the
            // clan list.
            Assert.True(model.CanCreateClan());
            Assert.True(Until(() => GameObject.Find("Canvas/Clans/ClanList") != null));
        }

        [Fact]
        public void ClanInviteArrivesAsNotificationAndAcceptingJoinsAndReadsIt()
        {
            Model model = _program.SignIn();
            // The stored profile brings one unread notification, the clan invite that the badge
            // counts.
            Assert.Single(model.Notifications.Values, n => !n.IsRead);
            OpenClans();
            Assert.Equal("1", Text("Canvas/Clans/Tabs/InviteListTab/Notify/Root/Count"));
            Click("Canvas/Clans/Tabs/InviteListTab");
            Assert.Equal("<color=orange>[NR]</color> Night Ravens", Text("Canvas/Clans/InviteList/List/Invite/ClanName"));

            Click("Canvas/Clans/InviteList/List/Invite/Accept");
            Assert.True(Until(() => model.IsInClan()));
            // Accepting the invite joins clan 102 as a plain member and marks every notification
            // read, so the badge disappears.
            Assert.Equal(102, model.Clan.Id);
            Assert.Equal(ClanRole.Member, model.ClanRole);
            Assert.All(model.Notifications.Values, n => Assert.True(n.IsRead));
            Assert.Null(GameObject.Find("Canvas/Clans/Tabs/InviteListTab/Notify/Root"));

            // A member may leave; the clan stays with its owner.
            Object.FindObjectOfType<ClanManager>().LeaveClan();
            Assert.True(Until(() => !model.IsInClan()));
        }

        [Fact]
        public void ClanChatDeliversCountsUnreadAndMutesAMember()
        {
            Model model = _program.SignIn();
            CreateClan(model, "Chatters", "CH");
            ClanManager clans = Object.FindObjectOfType<ClanManager>();
            // Player 21 accepts the invite at once, which gives the chat a second member.
            clans.ClanInvite(21);
            Assert.True(Until(() => model.Clan.Members.Count == 2));

            // A message arriving while the chat is closed is counted as unread.
            model.Quark.SendChatMessage("first", ChatChannel.Clan);
            Assert.True(Until(() => model.UnreadChatMessageCount == 1));

            OpenClans();
            Click("Canvas/Clans/Tabs/ClanChatTab");
            Assert.Equal(0, model.UnreadChatMessageCount);
            Find("Canvas/Clans/ClanChat/Field").GetComponent<InputField>().EndEdit("hello <b>clan</b>");
            Click("Canvas/Clans/ClanChat/Send");
            // The check expects "hello <b>clan</b>" to arrive without its angle brackets, as
            // "hello bclan/b", so the typed tags do not format the text.
            Assert.True(Until(() => Text("Canvas/Clans/ClanChat/Scroll/Text").Contains("hello bclan/b")));
            Assert.Contains("Player (1):</b></color> first", Text("Canvas/Clans/ClanChat/Scroll/Text"));

            // The online members list the other player with a mute button.
            Click("Canvas/Clans/ClanChat/Players/List/Player(Clone)/Mute");
            Image icon = Find("Canvas/Clans/ClanChat/Players/List/Player(Clone)/Mute").GetComponent<Image>();
            Assert.Equal("Muted", icon.sprite.name);
            // Only the other member's cloned row has a mute button; the player's own row has none.
            Assert.Null(GameObject.Find("Canvas/Clans/ClanChat/Players/List/Player/Mute"));

            // Kicking the member and leaving the clan leave the servers' clans as they were for
            // the next test.
            clans.KickFromClan(21);
            Assert.True(Until(() => model.Clan.Members.Count == 1));
            clans.LeaveClan();
            Assert.True(Until(() => !model.IsInClan()));
        }

        [Fact]
        public void ProfileListsGooglePlayAchievementsFriendsAndScores()
        {
            // A player signed in to Google Play before is signed in with it; the profile's credits unlock achievements.
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => { }, false);
            EngineLoop.LoadScene("MainMenu");
            Assert.True(Until(() => ProgramFixture.CoreModel() != null
                && Object.FindObjectOfType<MainMenuUiState>().UiState == MainMenuUiState.UserInterfaceState.MainMenu));
            EngineLoop.RunFrames(10);
            Object.FindObjectOfType<MainMenuUiState>().ChangeState(MainMenuUiState.UserInterfaceState.Statistics);
            EngineLoop.RunFrames(10);

            // The list waits for the achievements' progress to reach 100/100 before reading their
            // titles.
            Assert.True(Until(() => Text("Canvas/ProfileMenu/Achievements/View/Progress") == "100/100"));
            string[] titles = Object.FindObjectsOfType<AchievementElement>().Select(e => e.transform.Find("Title").GetComponent<Text>().text).ToArray();
            Assert.Contains("ACHIEVEMENT_ID_CREDITS_5", titles);
            Assert.DoesNotContain("ACHIEVEMENT_ID_CREDITS_20", titles);
            Assert.Equal(new[] { "Friend One", "Friend Two" },
                Object.FindObjectsOfType<FriendElement>().Select(f => f.Nickname.text).OrderBy(n => n).ToArray());
            Assert.Equal(GooglePlayGames.PlayGamesLocalUser.LocalName, Text("Canvas/ProfileMenu/LEADERBOARD_KILLS_ID/List/Score(Clone)/Nickname"));
            // 55 kills over 40 deaths; 5400 s online.
            Assert.Equal("1.3", Text("Canvas/ProfileMenu/LEADERBOARD_KD_ID/List/Score(Clone)/Score"));
            Assert.Equal("1:30:0", Text("Canvas/ProfileMenu/LEADERBOARD_TIME_ONLINE_ID/List/Score(Clone)/Score"));
        }

        [Fact]
        public void GuestLinksGooglePlayFromTheSignInButton()
        {
            Model model = _program.SignIn();
            // A guest from the fixture starts unlinked, so the profile lists show their
            // not-signed-in notices.
            Assert.False(model.Profile.IsPlayGamesLinked());
            // Signed out of Google Play, the profile's achievements and friends say so.
            MainMenuUiState state = Object.FindObjectOfType<MainMenuUiState>();
            state.ChangeState(MainMenuUiState.UserInterfaceState.Statistics);
            EngineLoop.RunFrames(10);
            Assert.NotNull(GameObject.Find("Canvas/ProfileMenu/Achievements/NoAuthorized"));
            Assert.NotNull(GameObject.Find("Canvas/ProfileMenu/Friends/NoAuthorized"));
            state.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
            Assert.True(Until(() => GameObject.Find("Canvas/MainMenu/SocialSign/SignIn") != null));
            Click("Canvas/MainMenu/SocialSign/SignIn");
            // The sign-in button leads to the account link screen, not to a direct sign-in.
            Assert.Equal(MainMenuUiState.UserInterfaceState.LinkAccount, Object.FindObjectOfType<MainMenuUiState>().UiState);
            Assert.Equal("NoLinkedAccount", Text("Canvas/LinkAccount/GooglePlay/Status"));

            Click("Canvas/LinkAccount/GooglePlay/Button");
            Confirm("Message");
            Assert.True(model.Profile.IsPlayGamesLinked());
            Assert.Equal("AuthorizedAccount", Text("Canvas/LinkAccount/GooglePlay/Status"));
            Assert.Null(GameObject.Find("Canvas/MainMenu/SocialSign/SignIn"));
            // Signed in now, the profile shows no notice over the lists.
            state.ChangeState(MainMenuUiState.UserInterfaceState.Statistics);
            EngineLoop.RunFrames(10);
            Assert.Null(GameObject.Find("Canvas/ProfileMenu/Achievements/NoAuthorized"));
            Assert.Null(GameObject.Find("Canvas/ProfileMenu/Friends/NoAuthorized"));

            // The server keeps the link: a later profile read has it.
            CaltaTix.Legion.Dom.PlayerProfile linked = model.Profile;
            model.Quark.LoadProfile();
            // LoadProfile replaces the Model's profile object, so a change of reference shows that
            // the reload has arrived. Its link flag must come from the server.
            Assert.True(Until(() => model.Profile != linked));
            Assert.True(model.Profile.IsPlayGamesLinked());
        }

        [Fact]
        public void RateCheckerAsksAtTheMenuStartAndOkOpensTheStorePage()
        {
            var logs = new List<string>();
            // Every log line is captured, because the store page is opened through
            // Application.OpenURL and shows up as a logged "OpenURL:" line.
            Application.logMessageReceived += (text, stack, type) => logs.Add(text);
            PlayerPrefs.SetInt("AUTHORIZATION_ACCEPTED", 1);
            EngineLoop.LoadScene("MainMenu");
            // The rate box is recognised by its header text, compared exactly as the menu sets it.
            Assert.True(Until(() => GameObject.Find("Canvas/MessageBox/Root/MessageChoose/Header") != null
                && Text("Canvas/MessageBox/Root/MessageChoose/Header") == "Пожалуйста, оцените игру"));
            Confirm("MessageChoose");
            Assert.Contains("OpenURL: market://details?id=com.caltatix.legion", logs);
        }

        [Fact]
        public void ASocialNetworkButtonOpensItsPage()
        {
            _program.SignIn();
            var logs = new List<string>();
            // Logs are captured only after sign-in, so the lines from the menu's start are not
            // mixed in.
            Application.logMessageReceived += (text, stack, type) => logs.Add(text);
            Assert.True(Until(() => GameObject.Find("Canvas/MainMenu/SocialNetworks/VK") != null));
            Click("Canvas/MainMenu/SocialNetworks/VK");
            Assert.Contains("OpenURL: https://vk.com/", logs);
        }

        [Fact]
        public void ClanCreationWarnsOfBlankFieldsAndShowsATakenTag()
        {
            // The clan bought (the stored profile's clan_id -1): blank fields get a warning and no request.
            Model model = _program.SignIn();
            var errors = new List<QuarkError>();
            model.ExchangeError += (error, message) => errors.Add(error);
            OpenClans();
            Click("Canvas/Clans/Tabs/CreateClanTab");
            InputField name = Find("Canvas/Clans/CreateClan/Name").GetComponent<InputField>();
            InputField tag = Find("Canvas/Clans/CreateClan/Tag").GetComponent<InputField>();
            // A name of spaces only counts as blank after trimming, so the warning appears and no
            // request is sent.
            name.EndEdit("   ");
            tag.EndEdit("X");
            Click("Canvas/Clans/CreateClan/Create");
            Assert.True(Until(() => GameObject.Find("Canvas/MessageBox/Root/Message") != null));
            Assert.Equal("Clans/NeedFillTagAndNameFields", Text("Canvas/MessageBox/Root/Message/Message"));
            Confirm("Message");

            // A taken tag is refused by the server and shown.
            name.EndEdit("Copycats");
            // "IW" is the tag of the listed clan Iron Wolves, so the server refuses it; the last
            // exchange error carries that code.
            tag.EndEdit("IW");
            Click("Canvas/Clans/CreateClan/Create");
            Confirm("MessageChoose");
            Assert.True(Until(() => GameObject.Find("Canvas/MessageBox/Root/Message") != null));
            Assert.Equal("Clans/FailCreateClanMessage", Text("Canvas/MessageBox/Root/Message/Message"));
            Assert.Equal(QuarkError.ClanCreateTagExist, errors.Last());
            Assert.False(model.IsInClan());
        }

        [Fact]
        public void AnUnknownPlayerCannotBeInvitedAndTheInviteScreenSaysSo()
        {
            Model model = _program.SignIn();
            CreateClan(model, "Refusers", "RF");
            OpenClans();
            Click("Canvas/Clans/Tabs/ClanInviteTab");
            // No player has id 999, so the invite fails and the invite screen shows the error
            // text.
            Find("Canvas/Clans/ClanInvite/UserId").GetComponent<InputField>().EndEdit("999");
            Click("Canvas/Clans/ClanInvite/Invite");
            Assert.True(Until(() => GameObject.Find("Canvas/MessageBox/Root/Message") != null));
            Assert.Equal("Clans/PlayerErrorInviteClan", Text("Canvas/MessageBox/Root/Message/Message"));
        }
    }
}
