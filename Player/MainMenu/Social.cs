/*
 * Builds the main menu's social screens in code: components are added to canvas children, their
 * private fields are filled through SetField, and clicks are wired either to methods directly or
 * through RowCall components. BuildSocial is the entry point. It builds the clans panel first,
 * because the clan chat returned from it is then handed to the chat listener, and after that the
 * sign-in screens and the profile screen's panels. Each list-style component receives a container,
 * a row template created as that container's first child, and loading or notice objects. The
 * canvas must already hold an Authorization component and the children "Clans", "Authorization",
 * "LinkAccount", "MainMenu" and "ProfileMenu", since these are looked up by name rather than
 * created.
 */
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Clans, chat, friends, leaderboards, achievements, account linking.</summary>
        static partial void BuildSocial(Transform canvas);

        /// <summary>The Google Play leaderboards the Model reports to, each with a panel on the profile screen.</summary>
        public static readonly string[] Leaderboards = { "LEADERBOARD_KILLS_ID", "LEADERBOARD_KD_ID", "LEADERBOARD_PLAY_COUNT_ID", "LEADERBOARD_HEADSHOTS_ID", "LEADERBOARD_TIME_ONLINE_ID" };

        /// <summary>
        /// The clan manager and the chat listener beside the panels; the "Clans" panel with its six
        /// tabs (clan list, invites, create, own clan, clan chat, send invite); the sign-in screens
        /// ("Authorization", "LinkAccount") and the sign-in button on the main panel; achievements,
        /// friends and leaderboards on the profile screen. Rows are cloned from templates that sit
        /// first in their containers.
        /// </summary>
        static partial void BuildSocial(Transform canvas)
        {
            // The clan is bought through the shop behaviour beside it.
            Create("ClanManager", canvas, typeof(MainMenuUiShopBehaviour), typeof(ClanManager));
            // Transform.Find returns null when the child is missing, so a canvas without "Clans"
            // fails inside BuildClans as soon as panel.gameObject is read.
            ChatUi clanChat = BuildClans(canvas.Find("Clans"));
            // Has to come after BuildClans: the listener's _chatPanel is the ChatUi placed on the
            // clan chat tab page, so the listener and the clan info tab share that one chat
            // component.
            Create("ChatListener", canvas, typeof(ChatListener)).GetComponent<ChatListener>().SetField("_chatPanel", clanChat);
            // Needs the Authorization component on the canvas and the "Authorization",
            // "LinkAccount" and "MainMenu" children to exist already.
            BuildSignIn(canvas);
            // The profile panels are added as children of the existing "ProfileMenu" object, next
            // to whatever it already holds.
            BuildProfileSocial(canvas.Find("ProfileMenu"));
            // The rate box asks on every start of the menu.
            Create("RateChecker", canvas, typeof(RectTransform), typeof(RateChecker));
        }

        /// <summary>
        /// Adds a TabPanel to the panel and builds one toggle and one initially hidden page per tab
        /// name, then fills each page. The chat page is built before the clan info page because the
        /// info page is given that ChatUi, which is also returned to the caller.
        /// </summary>
        private static ChatUi BuildClans(Transform panel)
        {
            TabPanel tabs = panel.gameObject.AddComponent<TabPanel>();
            var tabList = new List<TabPanel.Tab>();
            // The order of names is the order of tabList, so each ClansUi.TAB_ constant used below
            // as an index has to equal that tab's position here; for example, indexing with
            // TAB_CLAN_CHAT reaches the "ClanChat" page only if it is 4.
            string[] names = { "ClanList", "InviteList", "CreateClan", "ClanInfo", "ClanChat", "ClanInvite" };
            // All six toggles are children of this row and share its ToggleGroup.
            Transform row = Create("Tabs", panel, typeof(RectTransform), typeof(ToggleGroup)).transform;
            foreach (string name in names)
            {
                var tab = new TabPanel.Tab();
                tab.Toggle = Create(name + "Tab", row, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                // Each toggle's text is the raw tab name, such as "InviteList".
                Label("Text", tab.Toggle.transform).text = name;
                tab.Page = Create(name, panel, typeof(RectTransform));
                // Pages start inactive; showing one is left to the TabPanel, which receives every
                // toggle and page pair below.
                tab.Page.SetActive(false);
                tabList.Add(tab);
            }
            // ToArray copies the list, so _tabs holds all six tabs in the order of names.
            tabs.SetField("_tabs", tabList.ToArray());
            ClansUi clans = panel.gameObject.AddComponent<ClansUi>();
            // Count badges go on the invite-list and clan-chat toggles rather than on their pages,
            // which start inactive.
            clans.SetField("_notifyInvite", SocialNotify(tabList[ClansUi.TAB_INVITE_LIST].Toggle.transform));
            clans.SetField("_notifyChat", SocialNotify(tabList[ClansUi.TAB_CLAN_CHAT].Toggle.transform));
            Text label;
            // The MainMenuUiState is looked up on each click rather than at build time, so it only
            // has to exist when Close is pressed.
            ButtonWithLabel("Close", panel, () => Object.FindObjectOfType<MainMenuUiState>().ChangeState(MainMenuUiState.UserInterfaceState.MainMenu), out label);

            BuildClanList(tabList[ClansUi.TAB_CLAN_LIST].Page.transform);
            BuildInviteList(tabList[ClansUi.TAB_INVITE_LIST].Page.transform);
            BuildCreateClan(tabList[ClansUi.TAB_CREATE_CLAN].Page.transform, tabs);
            ChatUi chat = BuildClanChat(tabList[ClansUi.TAB_CLAN_CHAT].Page.transform);
            BuildClanInfo(tabList[ClansUi.TAB_CLAN_INFO].Page.transform, chat);
            BuildSendInvite(tabList[ClansUi.TAB_CLAN_INVITE].Page.transform);
            return chat;
        }

        /// <summary>
        /// The count label is a child of Root, so hiding Root hides the count with it while the
        /// Notify object stays in place under the toggle.
        /// </summary>
        private static NotifyComponent SocialNotify(Transform parent)
        {
            NotifyComponent notify = Create("Notify", parent, typeof(RectTransform), typeof(NotifyComponent)).GetComponent<NotifyComponent>();
            GameObject root = Create("Root", notify.transform, typeof(RectTransform), typeof(Image));
            notify.SetField("_rootObject", root);
            notify.SetField("_countText", Label("Count", root.transform));
            return notify;
        }

        /// <summary>
        /// Fills the clan list page with a ClansLeaderboard, whose container has the clan row
        /// template as its first child, and a separate about-window whose member rows are not
        /// clickable.
        /// </summary>
        private static void BuildClanList(Transform page)
        {
            ClansLeaderboard list = page.gameObject.AddComponent<ClansLeaderboard>();
            Transform container = Create("List", page, typeof(RectTransform)).transform;
            // Created right after its container, so the template is that container's first child.
            ClanElementUi clan = Create("Clan", container, typeof(RectTransform), typeof(ClanElementUi)).GetComponent<ClanElementUi>();
            clan.SetField("_clanName", Label("Name", clan.transform));
            clan.SetField("_membersText", Label("Members", clan.transform));
            clan.SetField("_scoreText", Label("Score", clan.transform));
            clan.SetField("_isMyClanImage", Create("MyClan", clan.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            // The Info button calls OnClickClanInfoButton on the list component, passing the row's
            // ClanElementUi as argument.
            RowButton("Info", clan.transform, list, "OnClickClanInfoButton", clan);
            list.SetField("_container", container);
            list.SetField("_template", clan.gameObject);
            // A bare placeholder object that the list receives as its loading indicator.
            list.SetField("_loading", Create("Loading", page, typeof(RectTransform)));

            ClanAboutInfoUi about = Create("ClanInfoWindow", page, typeof(RectTransform), typeof(ClanAboutInfoUi)).GetComponent<ClanAboutInfoUi>();
            about.SetField("_clanName", Label("Name", about.transform));
            about.SetField("_clanMembersCount", Label("MembersCount", about.transform));
            Transform members = Create("Members", about.transform, typeof(RectTransform)).transform;
            about.SetField("_membersContainer", members);
            // Passing null leaves these member rows without a RowCall, so the about-window only
            // shows members.
            about.SetField("_memberTemplate", ClanMemberRow(members, null).gameObject);
            Text label;
            // Close deactivates the window directly instead of going through a component method.
            ButtonWithLabel("Close", about.transform, () => about.gameObject.SetActive(false), out label);
            list.SetField("_clanInfoWindow", about);
        }

        /// <summary>A member row; with a clan info panel, clicking the row opens that member's window.</summary>
        private static ClanMemberUi ClanMemberRow(Transform container, ClanInfoUi info)
        {
            ClanMemberUi member = Create("Member", container, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ClanMemberUi)).GetComponent<ClanMemberUi>();
            member.SetField("_rankImage", Create("Rank", member.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            member.SetField("_nameText", Label("Name", member.transform));
            member.SetField("_levelText", Label("Level", member.transform));
            member.SetField("_roleText", Label("Role", member.transform));
            member.SetField("_onlineText", Label("Online", member.transform));
            member.SetField("_isMeImage", Create("IsMe", member.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            // Only rows built for a ClanInfoUi get a RowCall; the row has a Button in either case.
            if (info != null)
                RowListen(member.gameObject, info, "OnClanMemberSelected", member);
            return member;
        }

        /// <summary>
        /// Each invite row has Accept and Reject buttons that call back into the row's own
        /// InviteClanElementUi, not into the list component.
        /// </summary>
        private static void BuildInviteList(Transform page)
        {
            ClanInviteListUi invites = page.gameObject.AddComponent<ClanInviteListUi>();
            Transform container = Create("List", page, typeof(RectTransform)).transform;
            InviteClanElementUi invite = Create("Invite", container, typeof(RectTransform), typeof(InviteClanElementUi)).GetComponent<InviteClanElementUi>();
            invite.SetField("_clanName", Label("ClanName", invite.transform));
            invite.SetField("_descText", Label("Description", invite.transform));
            RowButton("Accept", invite.transform, invite, "AcceptInvite", invite);
            RowButton("Reject", invite.transform, invite, "RejectInvite", invite);
            invites.SetField("_container", container);
            invites.SetField("_template", invite.gameObject);
            invites.SetField("_loading", Create("Loading", page, typeof(RectTransform)));
            // Notice for an empty invite list, handed to the list component as _noInvitesObject
            // next to the loading object.
            GameObject none = Create("NoInvites", page, typeof(RectTransform));
            Label("Text", none.transform).text = "Clans/NoInvites";
            invites.SetField("_noInvitesObject", none);
        }

        /// <summary>
        /// Fills the create page with name and tag inputs and separate gold and silver cost labels,
        /// and gives CreateClanUi a reference to the clans TabPanel.
        /// </summary>
        private static void BuildCreateClan(Transform page, TabPanel tabs)
        {
            CreateClanUi create = page.gameObject.AddComponent<CreateClanUi>();
            create.SetField("_clanName", InputWithLabel("Name", page));
            create.SetField("_clanTag", InputWithLabel("Tag", page));
            Transform cost = Create("Cost", page, typeof(RectTransform)).transform;
            create.SetField("_goldCost", Label("Gold", cost));
            create.SetField("_silverCost", Label("Silver", cost));
            create.SetField("_tabPanel", tabs);
            Text label;
            // The button calls OnClickCreateClan directly; its label is reached through the out
            // value and given new text after creation.
            ButtonWithLabel("Create", page, create.OnClickCreateClan, out label);
            label.text = "Clans/CreateClan";
        }

        /// <summary>
        /// Builds the chat on the page itself and a list of clan players beside it, and returns the
        /// ChatUi for both the clan info tab and the chat listener.
        /// </summary>
        private static ChatUi BuildClanChat(Transform page)
        {
            // On the page itself: a message that comes while the page is hidden waits until it opens.
            ChatUi chat = page.gameObject.AddComponent<ChatUi>();
            ScrollRect scroll = Create("Scroll", chat.transform, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            chat.SetField("_scrollRect", scroll);
            chat.SetField("_text", Label("Text", scroll.transform));
            InputField field = InputWithLabel("Field", chat.transform);
            chat.SetField("_field", field);
            // Only the empty channel group is created here, and the ChatUi receives it as
            // _toggleGroup.
            chat.SetField("_toggleGroup", Create("Channels", chat.transform, typeof(RectTransform), typeof(ToggleGroup)).GetComponent<ToggleGroup>());
            Text label;
            // Send calls SendChatMessage on the same ChatUi that holds the input field.
            ButtonWithLabel("Send", chat.transform, chat.SendChatMessage, out label);

            // The clan's online members, each with a mute button.
            ChatClanPlayerListUi players = Create("Players", page, typeof(RectTransform), typeof(ChatClanPlayerListUi)).GetComponent<ChatClanPlayerListUi>();
            Transform container = Create("List", players.transform, typeof(RectTransform)).transform;
            PlayerChatElement player = Create("Player", container, typeof(RectTransform), typeof(PlayerChatElement)).GetComponent<PlayerChatElement>();
            player.SetField("_nicknameField", Label("Nickname", player.transform));
            player.SetField("_rankIcon", Create("Rank", player.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            // Both the mute button's GameObject and its Image are handed to the row, along with
            // the two sprites for its muted and unmuted states.
            Button mute = RowButton("Mute", player.transform, player, "MuteToggle", player);
            player.SetField("_buttonMute", mute.gameObject);
            player.SetField("_buttonMuteImage", mute.GetComponent<Image>());
            player.SetField("_iconMute", SocialSprite("Muted"));
            player.SetField("_iconUnmute", SocialSprite("Unmuted"));
            players.SetField("_container", container);
            players.SetField("_template", player.gameObject);
            return chat;
        }

        /// <summary>
        /// Makes a one-pixel sprite from a new 1x1 texture, with its pivot at the bottom-left
        /// corner; only the name tells the muted and unmuted icons apart.
        /// </summary>
        private static Sprite SocialSprite(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Builds the own-clan tab: name, member count, an editable status, clickable member rows,
        /// and a member window with role selection and leave, kick and delete buttons.
        /// </summary>
        private static void BuildClanInfo(Transform page, ChatUi chat)
        {
            ClanInfoUi info = page.gameObject.AddComponent<ClanInfoUi>();
            info.SetField("_clanName", Label("Name", page));
            info.SetField("_clanMembersCount", Label("MembersCount", page));
            InputField status = InputWithLabel("Status", page);
            // The lambda drops the submitted text; OnStatusMessageEditEnd is called without an
            // argument.
            status.onEndEdit.AddListener(text => info.OnStatusMessageEditEnd());
            info.SetField("_clanStatusMessage", status);
            Transform members = Create("Members", page, typeof(RectTransform)).transform;
            info.SetField("_membersContainer", members);
            // Here the rows receive this ClanInfoUi, so clicking a member calls its
            // OnClanMemberSelected with that row.
            info.SetField("_memberTemplate", ClanMemberRow(members, info).gameObject);
            info.SetField("_chatUi", chat);

            ClanMemberInfoUi window = Create("MemberWindow", page, typeof(RectTransform), typeof(ClanMemberInfoUi)).GetComponent<ClanMemberInfoUi>();
            // ClanInfoUi receives the window's GameObject, not its ClanMemberInfoUi component.
            info.SetField("_memberWindow", window.gameObject);
            window.SetField("_playerName", Label("Name", window.transform));
            window.SetField("_playerRole", Label("Role", window.transform));
            window.SetField("_roleDescription", Label("RoleDescription", window.transform));
            GameObject roles = Create("Roles", window.transform, typeof(RectTransform));
            window.SetField("_roleColumnObject", roles);
            window.SetField("_selectionBox", ClanRoleBox(roles.transform, window));
            Text label;
            // The same out variable is reused for each button; only the returned buttons'
            // GameObjects are stored on the window.
            window.SetField("_leaveButton", ButtonWithLabel("Leave", window.transform, window.OnClickLeaveButton, out label).gameObject);
            window.SetField("_kickButton", ButtonWithLabel("Kick", window.transform, window.OnClickKickPlayerButton, out label).gameObject);
            window.SetField("_deleteButton", ButtonWithLabel("Delete", window.transform, window.OnClickDeleteClanButton, out label).gameObject);
            // Close goes through info.OpenMemberInfo(false) rather than deactivating the window
            // directly.
            ButtonWithLabel("Close", window.transform, () => info.OpenMemberInfo(false), out label);
        }

        /// <summary>
        /// Assembles a SelectionBox by setting its fields directly: a scroll rect whose viewport
        /// holds the options container, an option template, up and down buttons, and a change
        /// listener.
        /// </summary>
        private static SelectionBox ClanRoleBox(Transform parent, ClanMemberInfoUi window)
        {
            SelectionBox box = Create("RoleBox", parent, typeof(RectTransform), typeof(SelectionBox)).GetComponent<SelectionBox>();
            box._scrollRect = Create("Scroll", box.transform, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            box._scrollRect.viewport = Create("Viewport", box._scrollRect.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            box._dropdownContainer = Create("Options", box._scrollRect.viewport, typeof(RectTransform));
            // The option template sits under the box itself, not under the Options container.
            SelectBoxElement option = Create("Option", box.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(SelectBoxElement)).GetComponent<SelectBoxElement>();
            option._textField = Label("Text", option.transform);
            option._background = option.GetComponent<Image>();
            option._checkmark = Create("Checkmark", option.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // Clicking an option calls the box's OnElementClick with that option as argument.
            RowListen(option.gameObject, box, "OnElementClick", option);
            box._optionElementDefault = option.gameObject;
            Text label;
            box._upScrollButton = ButtonWithLabel("Up", box.transform, () => box.ScrollUp(true), out label).gameObject;
            box._downScrollButton = ButtonWithLabel("Down", box.transform, () => box.ScrollDown(true), out label).gameObject;
            // Each change of the selected role is passed to the member window's
            // OnRoleSelectionChanged.
            box._onChanged.AddListener(window.OnRoleSelectionChanged);
            return box;
        }

        /// <summary>
        /// The invite page's only input is the user id field; Invite calls InvitePlayer directly.
        /// </summary>
        private static void BuildSendInvite(Transform page)
        {
            SendInviteClanUi invite = page.gameObject.AddComponent<SendInviteClanUi>();
            invite.SetField("_inputField", InputWithLabel("UserId", page));
            Text label;
            ButtonWithLabel("Invite", page, invite.InvitePlayer, out label);
        }

        /// <summary>
        /// The sign-in screen's service buttons, the account-linking screen (one row per service and
        /// its close button) and, on the main panel, the sign-in button and the clans button.
        /// </summary>
        private static void BuildSignIn(Transform canvas)
        {
            Authorization authorization = canvas.GetComponent<Authorization>();
            Transform signIn = canvas.Find("Authorization");
            // The sign-in screen gets an AuthenticationBehaviour next to its three service
            // buttons.
            signIn.gameObject.AddComponent<AuthenticationBehaviour>();
            Text label;
            ButtonWithLabel("GooglePlay", signIn, authorization.AuthorizeAtGooglePlay, out label);
            // The Facebook button is always built, but it is left active only when
            // FacebookAuth.Enabled is true at build time.
            ButtonWithLabel("Facebook", signIn, authorization.AuthorizeAtFacebook, out label).gameObject.SetActive(FacebookAuth.Enabled);
            ButtonWithLabel("Guest", signIn, authorization.AuthorizeAsGuest, out label);

            Transform link = canvas.Find("LinkAccount");
            AuthorizationUi accounts = link.gameObject.AddComponent<AuthorizationUi>();
            // Each link row gets an object name, a service name and the service constant passed on
            // click.
            accounts.SetField("_googlePlay", LinkAccountRow(link, "GooglePlay", "Google Play", AuthorizationServiceUtils.GOOGLE_PLAY));
            accounts.SetField("_facebook", LinkAccountRow(link, "Facebook", "Facebook", AuthorizationServiceUtils.FACEBOOK));
            // LinkAccountUi sits on the same object as AuthorizationUi, and the screen's Close
            // button calls its Close.
            LinkAccountUi linkUi = link.gameObject.AddComponent<LinkAccountUi>();
            ButtonWithLabel("Close", link, linkUi.Close, out label);

            Transform main = canvas.Find("MainMenu");
            // Only the sign-in button's GameObject is stored on SocialSignUi; its click calls
            // SignIn.
            SocialSignUi social = Create("SocialSign", main, typeof(RectTransform), typeof(SocialSignUi)).GetComponent<SocialSignUi>();
            social.SetField("_signInButton", ButtonWithLabel("SignIn", social.transform, social.SignIn, out label).gameObject);
            MainMenuSocialNetworks networks = Create("SocialNetworks", main, typeof(RectTransform), typeof(MainMenuSocialNetworks)).GetComponent<MainMenuSocialNetworks>();
            // The game's own pages are not known here: each network's home page, one button each.
            foreach (string[] network in new[] { new[] { "Facebook", "https://www.facebook.com/" }, new[] { "VK", "https://vk.com/" } })
            {
                // reference is a new local on each pass, so each button's lambda captures its own
                // network and opens it by name; the list and the buttons follow the order of the
                // array.
                var reference = new SocialNetworkReference();
                reference.Name = network[0];
                reference.Url = network[1];
                networks._socialNetworks.Add(reference);
                ButtonWithLabel(network[0], networks.transform, () => networks.OpenSocialNetwork(reference.Name), out label);
                label.text = network[0];
            }
            // Like the clans panel's Close, this looks up the MainMenuUiState at click time and
            // switches to the Clans state.
            ButtonWithLabel("ClansButton", main, () => Object.FindObjectOfType<MainMenuUiState>().ChangeState(MainMenuUiState.UserInterfaceState.Clans), out label);
            Transform clanBadge = main.Find("Clans");
            // The clan badge is optional, so without a "Clans" child under MainMenu no ClanNameUi
            // is made; its label becomes a child of the badge, next to the ClanName object.
            if (clanBadge != null)
                Create("ClanName", clanBadge, typeof(RectTransform), typeof(ClanNameUi)).GetComponent<ClanNameUi>().SetField("_clanName", Label("Text", clanBadge));
        }

        /// <summary>
        /// name names the object, serviceName is stored as _serviceName, and authType is captured
        /// by the click lambda and passed to ClickButton; the button's label comes back through the
        /// out parameter and is stored as _buttonText.
        /// </summary>
        private static AuthorizationElement LinkAccountRow(Transform parent, string name, string serviceName, string authType)
        {
            AuthorizationElement row = Create(name, parent, typeof(RectTransform), typeof(AuthorizationElement)).GetComponent<AuthorizationElement>();
            row.SetField("_serviceName", serviceName);
            row.SetField("_statusText", Label("Status", row.transform));
            Text buttonText;
            ButtonWithLabel("Button", row.transform, () => row.ClickButton(authType), out buttonText);
            row.SetField("_buttonText", buttonText);
            return row;
        }

        /// <summary>The profile screen's achievements, Google Play friends and leaderboards.</summary>
        private static void BuildProfileSocial(Transform panel)
        {
            AchievementsPanel achievements = Create("Achievements", panel, typeof(RectTransform), typeof(AchievementsPanel)).GetComponent<AchievementsPanel>();
            Transform list = Create("List", achievements.transform, typeof(RectTransform), typeof(ToggleGroup)).transform;
            // Achievement rows are toggles inside the list's ToggleGroup.
            AchievementElement element = Create("Achievement", list, typeof(RectTransform), typeof(Toggle), typeof(AchievementElement)).GetComponent<AchievementElement>();
            element.SetField("_icon", Create("Icon", element.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            element.SetField("_title", Label("Title", element.transform));
            element.SetField("_progressText", Label("Progress", element.transform));
            element.SetField("_progressSlider", Create("Slider", element.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>());
            // Rows cloned from this template copy its state, so they start with their toggle off
            // as well.
            element.GetComponent<Toggle>().isOn = false;
            // The row calls its own OnSelectedItem with itself as argument.
            RowListen(element.gameObject, element, "OnSelectedItem", element);
            achievements.SetField("_achievementTemplate", element.GetComponent<RectTransform>());
            AchievementView view = Create("View", achievements.transform, typeof(RectTransform), typeof(AchievementView)).GetComponent<AchievementView>();
            // AchievementView's fields are set directly, without SetField.
            view.Title = Label("Title", view.transform);
            view.Description = Label("Description", view.transform);
            view.ProgressText = Label("Progress", view.transform);
            view.ProgressSlider = Create("Slider", view.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            view.Icon = Create("Icon", view.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            achievements.SetField("_achievementView", view);
            achievements.SetField("_loadingPanel", Create("Loading", achievements.transform, typeof(RectTransform)));
            achievements.SetField("_noAuthorizedPanel", SocialNotice("NoAuthorized", achievements.transform, "NotAuthorized"));

            FriendsPanel friends = Create("Friends", panel, typeof(RectTransform), typeof(FriendsPanel)).GetComponent<FriendsPanel>();
            // The friends panel's _type is AuthorizationService.GameCenter, while each leaderboard
            // panel below gets AuthorizationService.GooglePlay.
            friends.SetField("_type", AuthorizationService.GameCenter);
            Transform friendList = Create("List", friends.transform, typeof(RectTransform)).transform;
            FriendElement friend = Create("Friend", friendList, typeof(RectTransform), typeof(FriendElement)).GetComponent<FriendElement>();
            friend.Avatar = Create("Avatar", friend.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            friend.Nickname = Label("Nickname", friend.transform);
            friend.Status = Label("Status", friend.transform);
            friends.SetField("_friendTemplate", friend.GetComponent<RectTransform>());
            friends.SetField("_noFriendsPanel", SocialNotice("NoFriends", friends.transform, "NoFriends"));
            friends.SetField("_loadingPanel", Create("Loading", friends.transform, typeof(RectTransform)));
            friends.SetField("_noAuthorizedPanel", SocialNotice("NoAuthorized", friends.transform, "NotAuthorized"));

            // One panel per entry of Leaderboards, named after that entry and given the same
            // string as _leaderboardId; the five entries give five panels.
            foreach (string board in Leaderboards)
            {
                LeaderboardPanel leaderboard = Create(board, panel, typeof(RectTransform), typeof(LeaderboardPanel)).GetComponent<LeaderboardPanel>();
                leaderboard.SetField("_type", AuthorizationService.GooglePlay);
                leaderboard.SetField("_leaderboardId", board);
                Transform scores = Create("List", leaderboard.transform, typeof(RectTransform)).transform;
                ScoreElement score = Create("Score", scores, typeof(RectTransform), typeof(ScoreElement)).GetComponent<ScoreElement>();
                score.Avatar = Create("Avatar", score.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                score.Nickname = Label("Nickname", score.transform);
                score.Score = Label("Score", score.transform);
                leaderboard.SetField("_scoreTemplate", score.GetComponent<RectTransform>());
                leaderboard.SetField("_noScoresPanel", SocialNotice("NoScores", leaderboard.transform, "NoScores"));
                leaderboard.SetField("_loadingPanel", Create("Loading", leaderboard.transform, typeof(RectTransform)));
                leaderboard.SetField("_noAuthorizedPanel", SocialNotice("NoAuthorized", leaderboard.transform, "NotAuthorized"));
                // An empty "Facebook" child is created and handed over as _tempFacebookOnbject.
                leaderboard.SetField("_tempFacebookOnbject", Create("Facebook", leaderboard.transform, typeof(RectTransform)));
            }
        }

        /// <summary>
        /// A named object with a Text child showing the given text; it serves the not-signed-in,
        /// no-friends and no-scores notices.
        /// </summary>
        private static GameObject SocialNotice(string name, Transform parent, string text)
        {
            GameObject notice = Create(name, parent, typeof(RectTransform));
            Label("Text", notice.transform).text = text;
            return notice;
        }

        /// <summary>A row's button whose click calls target.method(argument), as the row prefab's persistent listener would.</summary>
        private static Button RowButton(string name, Transform row, Component target, string method, Component argument)
        {
            Button button = Create(name, row, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            // The button's label text is its own object name, such as "Accept".
            Label("Text", button.transform).text = name;
            RowListen(button.gameObject, target, method, argument);
            return button;
        }

        /// <summary>
        /// Stores the target, method name and argument on a RowCall added to the clickable object;
        /// each call adds a new RowCall, so an object listened to twice would carry two.
        /// </summary>
        private static void RowListen(GameObject clickable, Component target, string method, Component argument)
        {
            RowCall call = clickable.AddComponent<RowCall>();
            call.Target = target;
            call.Method = method;
            call.Argument = argument;
        }
    }
}
