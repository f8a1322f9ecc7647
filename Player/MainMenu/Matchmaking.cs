/*
 * Builds the matchmaking part of the main menu canvas. BuildMatchmaking finds the Multiplayer,
 * CustomGames and LoadingLevel children by name, adds the menu behaviours to them, and creates the
 * labels, images, pickers and buttons that those behaviours keep in their fields. The multiplayer
 * panel gets one selectable widget per game mode, plus Play and Custom Games buttons. The custom
 * games panel gets the new-game settings, a server list built around one hidden row template, and
 * a join-by-id form. MatchArrows and MatchToggle are the shared builders for the settings' arrow
 * pickers and toggles.
 */
using System.Collections.Generic;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Matchmaking: multiplayer panel, custom games, joining a room.</summary>
        static partial void BuildMatchmaking(Transform canvas);

        /// <summary>
        /// Both panel builders run before the loader is made. Each looks up its panel with
        /// canvas.Find, so the canvas must already hold children named Multiplayer and CustomGames;
        /// otherwise the builder gets null.
        /// </summary>
        static partial void BuildMatchmaking(Transform canvas)
        {
            BuildMultiplayerPanel(canvas.Find("Multiplayer"));
            BuildCustomGamesPanel(canvas.Find("CustomGames"));

            // The loading screen of the room's map (Photon_MainMenu looks its filler up while the screen is
            // still hidden), with the scene's tips.
            Transform loading = canvas.Find("LoadingLevel");
            // The loader sits on its own LevelLoader object under the canvas, but every field it
            // gets points into the LoadingLevel screen. Hiding or showing that screen therefore
            // does not deactivate the loader's object.
            MainMenuUiLevelLoader loader = Create("LevelLoader", canvas, typeof(RectTransform), typeof(AdviceBehaviour)).AddComponent<MainMenuUiLevelLoader>();
            loader._root = loading.GetComponent<RectTransform>();
            loader._mapNameText = Label("MapName", loading);
            loader._mapRoundTypeDescText = Label("RoundType", loading);
            loader._versionText = Label("Version", loading);
            // The splash is a new Image child of the loading screen, created beside the labels; no
            // sprite is assigned to it here.
            loader._mapSplashImage = Create("Splash", loading, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            loader._tipText = Label("Tip", loading);
        }

        /// <summary>The game modes (one widget each; All opens the custom games) and the start button.</summary>
        private static void BuildMultiplayerPanel(Transform panel)
        {
            // The panel behaviour goes on the Multiplayer object itself. Its text, image and
            // widget list fields are filled right after, and the Play and Custom Games buttons
            // below call into it.
            MainMenuUiMultiplayerPanelBehaviour multiplayer = panel.gameObject.AddComponent<MainMenuUiMultiplayerPanelBehaviour>();
            multiplayer.MatchNameText = Label("MatchName", panel);
            multiplayer.MatchDescriptionText = Label("MatchDescription", panel);
            multiplayer.MatchImage = Create("MatchImage", panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // The list starts empty, and the loop adds each mode's widget in turn, so it ends with
            // one entry per dictionary key: six in all.
            multiplayer.MatchWidgets = new List<UiMultiplayerGameWidget>();
            Transform modes = Create("Modes", panel, typeof(RectTransform)).transform;
            // Maps each room type to the text shown on its widget. The key also names the widget
            // object, so All becomes an object named All whose name text reads Custom Games.
            var names = new Dictionary<QuarkRoomType, string>
            {
                { QuarkRoomType.DeathMatch, "Death Match" }, { QuarkRoomType.TeamDeathMatch, "Team Death Match" },
                { QuarkRoomType.TeamSquad, "Team Squad" }, { QuarkRoomType.HardcoreSquad, "HARDCORE" },
                { QuarkRoomType.BombMode, "BombMode" }, { QuarkRoomType.All, "Custom Games" }
            };
            foreach (KeyValuePair<QuarkRoomType, string> mode in names)
            {
                // The widget object is named after the enum value, so TeamSquad gives an object
                // named TeamSquad. Besides the Image and Button it needs, it gets an Animator.
                GameObject go = Create(mode.Key.ToString(), modes, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator));
                UiMultiplayerGameWidget widget = go.AddComponent<UiMultiplayerGameWidget>();
                widget._roomType = mode.Key;
                widget._matchType = mode.Value;
                widget._mainImage = go.GetComponent<Image>();
                // Glow and Lock are children of the widget. The lock field keeps the Lock
                // GameObject itself rather than its Image.
                widget._glowImage = Create("Glow", go.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                widget._lockImage = Create("Lock", go.transform, typeof(RectTransform), typeof(Image));
                widget._levelRequirementLabel = Label("Level", go.transform);
                widget._matchNamteText = Label("Name", go.transform);
                // The name label shows the dictionary value, for example "Team Death Match" for
                // TeamDeathMatch.
                widget._matchNamteText.text = mode.Value;
                widget._matchDescriptionText = Label("Description", go.transform);
                // The description is the display name with Description appended, so the Team Squad
                // widget's text reads "Team SquadDescription".
                widget._matchDescriptionText.text = mode.Value + "Description";
                // A click on the widget's own Button calls its Select. The widget is added to
                // MatchWidgets only after this listener is attached.
                go.GetComponent<Button>().onClick.AddListener(widget.Select);
                multiplayer.MatchWidgets.Add(widget);
            }
            // One out variable serves both buttons. Each ButtonWithLabel call overwrites it, so
            // each button's text must be set before the next call.
            Text label;
            ButtonWithLabel("Play", panel, multiplayer.OnCallStartBattle, out label);
            label.text = "Play";
            ButtonWithLabel("CustomGames", panel, multiplayer.OnCustomGamesButtonPRessed, out label);
            label.text = "Custom Games";
        }

        /// <summary>A new custom game's settings and start button, the list of custom games, joining one by its id.</summary>
        private static void BuildCustomGamesPanel(Transform panel)
        {
            // The custom games behaviour goes on the CustomGames panel. Its pickers and toggles
            // live under a Settings child, while the server list and join form are separate
            // children of the panel.
            MainMenuUICustomGamesMenuBehaviour custom = panel.gameObject.AddComponent<MainMenuUICustomGamesMenuBehaviour>();
            Transform settings = Create("Settings", panel, typeof(RectTransform)).transform;
            // Five round types, kept in list order; each string serves as both the choice's name
            // and its shown text.
            custom.RoundTypeButton = MatchArrows("RoundType", settings, "Death Match", "Team Death Match", "Team Squad", "Hardcore Squad", "Bomb Mode");
            custom.TargetTypeButton = MatchArrows("Kills", settings, "10 Kills", "20 Kills", "30 Kills", "50 Kills");
            // The Wins picker is built like the Kills one but hidden at once, so only the Kills
            // target is visible when the panel is first shown.
            custom.TeamSquadTargetTypeButton = MatchArrows("Wins", settings, "3 Wins", "5 Wins", "8 Wins", "10 Wins");
            custom.TeamSquadTargetTypeButton.gameObject.SetActive(false);
            custom.TimeTypeButton = MatchArrows("Time", settings, "3 Min", "5 Min", "8 Min");
            // No choices are passed, so the map picker's Content gains no entries here.
            custom.GameMapButton = MatchArrows("Map", settings);
            custom.MaxPlayersButton = MatchArrows("MaxPlayers", settings, "4", "6", "8", "10", "12");
            custom.MapIcon = Create("MapIcon", settings, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            custom.HiddedServer = MatchToggle("Hidden", settings);
            custom.Autoshoot = MatchToggle("Autoshoot", settings);
            // This runs after MatchToggle, which turns every toggle off, so Autoshoot is the one
            // toggle that starts on.
            custom.Autoshoot.isOn = true;
            custom.Hardcore = MatchToggle("Hardcore", settings);
            custom.ChangeMap = MatchToggle("ChangeMap", settings);
            custom.OnlyKnife = MatchToggle("OnlyKnife", settings);
            custom.BombMode = MatchToggle("BombMode", settings);
            Text label;
            ButtonWithLabel("Start", settings, custom.OnTryStartGame, out label);
            label.text = "Start";

            // The list: a hidden row copied for each game shown; a tap on a row selects it.
            MainMenuUiFindGamesBehaviour find = Create("FindGames", panel, typeof(RectTransform)).AddComponent<MainMenuUiFindGamesBehaviour>();
            // The loading image and the Content rect are children of the FindGames object, as is
            // the Game row template below.
            find.ServerLoadingWidget = Create("Loading", find.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            find.ScrollContent = Create("Content", find.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            GameObject row = Create("Game", find.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            FindGamesServerItem item = row.AddComponent<FindGamesServerItem>();
            // Each row is wired to call find's SetSelected with that row's own
            // FindGamesServerItem.
            RowListen(row, find, "SetSelected", item);
            item.Background = row.GetComponent<Image>();
            item.SelectedColor = Color.yellow;
            item.Name = Label("Name", row.transform);
            item.Map = Label("Map", row.transform);
            item.MatchType = Label("MatchType", row.transform);
            item.CountOfPlayers = Label("Players", row.transform);
            item.ManuallyShoot = Create("ManuallyShoot", row.transform, typeof(RectTransform), typeof(Image));
            item.HardcoreMod = Create("Hardcore", row.transform, typeof(RectTransform), typeof(Image));
            item.AutoChangeMap = Create("AutoChangeMap", row.transform, typeof(RectTransform), typeof(Image));
            item.OnlyKnife = Create("OnlyKnife", row.transform, typeof(RectTransform), typeof(Image));
            // The row is hidden only after its labels and markers are attached. find then keeps it
            // as ScrollItem, the template for each listed game.
            row.SetActive(false);
            find.ScrollItem = row;
            // Refresh and Join keep their buttons in find's fields. The label variable is reused
            // from the settings' Start button and is set right after each call.
            find.ServerUpdateServerListButton = ButtonWithLabel("Refresh", find.transform, find.RefreshServerList, out label);
            label.text = "Refresh";
            find.JoinButton = ButtonWithLabel("Join", find.transform, find.Join, out label);
            label.text = "Join";

            // The join form is a third child of the panel: an input labeled RoomId and a Join
            // button that calls join.Join.
            MainMenuUiJoinGame join = Create("JoinGame", panel, typeof(RectTransform)).AddComponent<MainMenuUiJoinGame>();
            join.InputField = InputWithLabel("RoomId", join.transform);
            join.JoinButton = ButtonWithLabel("Join", join.transform, join.Join, out label);
            label.text = "Join";
        }

        /// <summary>An arrow picker: its label, the left and right arrows, its choices (name and text alike).</summary>
        private static ArrowButton MatchArrows(string name, Transform parent, params string[] choices)
        {
            // The picker object gets ArrowButton. Its Label child is created first, so at this
            // point it is the object's only child.
            ArrowButton arrows = Create(name, parent, typeof(RectTransform)).AddComponent<ArrowButton>();
            arrows.Label = Label("Label", arrows.transform);
            Text label;
            // Left is moved to the front, so once Right is added below, the child order is Left,
            // Label, Right.
            ButtonWithLabel("Left", arrows.transform, arrows.Previous, out label).transform.SetAsFirstSibling();
            label.text = "<";
            ButtonWithLabel("Right", arrows.transform, arrows.Next, out label);
            label.text = ">";
            // Each choice string becomes both Name and DisplayName. With no choices, Content gains
            // no entries.
            foreach (string choice in choices)
                arrows.Content.Add(new ArrowButtonContent { Name = choice, DisplayName = choice });
            return arrows;
        }

        /// <summary>
        /// Creates a toggle named after the setting, always off at first, with a Label child whose
        /// text is that same name; for example, Hidden reads Hidden. Callers that want a toggle on
        /// must set it after this returns.
        /// </summary>
        private static Toggle MatchToggle(string name, Transform parent)
        {
            Toggle toggle = Create(name, parent, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            toggle.isOn = false;
            Label("Label", toggle.transform).text = name;
            return toggle;
        }
    }
}
