/*
 * Collects custom-match settings from arrow buttons and toggles and turns them into a room request
 * for the Photon main menu. Start fills the map selector from the static map templates and hooks
 * the map and round-type callbacks. Changing the round type decides which of the two target-type
 * selectors is visible. OnTryStartGame later reads whichever one is active. It maps the selected
 * display strings to a room type, a time in seconds, a kill or win target and a player count, then
 * passes them to PlayCustomGame.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUICustomGamesMenuBehaviour : MainMenuUiPanelBase
{
    MainMenuUiState _uiStateBehaviour;
    private Photon_MainMenu _photonMainMenu;

    public ArrowButton RoundTypeButton;
    public ArrowButton TargetTypeButton;
    public ArrowButton TeamSquadTargetTypeButton;
    public ArrowButton TimeTypeButton;
    public ArrowButton GameMapButton;
    public ArrowButton MaxPlayersButton;

    public Image MapIcon;

    public Toggle HiddedServer;
    public Toggle Autoshoot;
    public Toggle Hardcore;
    public Toggle ChangeMap;
    public Toggle OnlyKnife;

    public Toggle BombMode;

    void Awake()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _photonMainMenu = FindObjectOfType<Photon_MainMenu>();
    }

    void Start()
    {
        // These callbacks are wired before the map list is filled, so any change event raised
        // while filling or selecting can reach OnMapChanged.
        GameMapButton.OnContenChanged = OnMapChanged;
        RoundTypeButton.OnContenChanged = OnRoundTypeChanged;

        // Fail fast with an explicit exception rather than a generic null dereference in the loop
        // below.
        if (CoreModel.StaticGameData.MapTemplates == null)
        {
            throw new System.NullReferenceException("no map templates!");
        }

        foreach (var map in CoreModel.StaticGameData.MapTemplates.Values)
        {
            // Each entry keeps the whole template in Map, so OnMapChanged and OnTryStartGame can
            // read its Id without a second lookup by name.
            GameMapButton.Content.Add(new ArrowButtonContent
            {
                Name = map.ResourceName,
                DisplayName = map.Name,
                Map = map
            });
        }
        GameMapButton.SelectFirst();
    }

    private void OnRoundTypeChanged(ArrowButtonContent arrowButtonContent)
    {
        // Spaces are stripped and case is ignored, so "Bomb Mode" parses as BombMode. A name with
        // no matching enum member makes Enum.Parse throw.
        var roundType =
            (QuarkRoomType) System.Enum.Parse(typeof(QuarkRoomType),
                arrowButtonContent.Name.Replace(" ", string.Empty), true);

        // The two conditions are exact complements, so exactly one target selector is visible:
        // squad-style modes (TeamSquad, HardcoreSquad, BombMode) use the team selector, all others
        // use the plain one.
        TeamSquadTargetTypeButton.gameObject.SetActive(roundType == QuarkRoomType.TeamSquad || roundType == QuarkRoomType.HardcoreSquad || roundType == QuarkRoomType.BombMode);
        TargetTypeButton.gameObject.SetActive(roundType != QuarkRoomType.TeamSquad && roundType != QuarkRoomType.HardcoreSquad && roundType != QuarkRoomType.BombMode);
    }


    public void OnMapChanged(ArrowButtonContent content)
    {
        // The template is fetched again by Id from the static data, not taken from content.Map.
        var map = CoreModel.StaticGameData.GetMapTemplate(content.Map.Id);

		var res = "MapIcons/" + map.ResourceName;

		// Resources.Load returns null when no sprite exists at "MapIcons/<ResourceName>", which
		// leaves the icon empty.
		var sprite = Resources.Load<Sprite>(res);

        MapIcon.sprite = sprite;
    }

    public override void ReturnBack()
    {
        base.ReturnBack();
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.Multiplayer);
    }

    public void OnTryStartGame()
    {
        var roundType = RoundTypeButton.GetSelectedContent().Name;

        var gameTime = 0;
        // Time is in seconds, e.g. "5 Min" gives 5*60 = 300; any unlisted label falls back to 480.
        switch (TimeTypeButton.GetSelectedContent().Name)
        {
            case "3 Min":
                gameTime = 3*60;
                break;
            case "5 Min":
                gameTime = 5*60;
                break;
            case "8 Min":
                gameTime = 8*60;
                break;
            default:
                gameTime = 8*60;
                break;
        }

        var gameMap = GameMapButton.GetSelectedContent().Map;

		var hiddenServer = HiddedServer.isOn;
        var autoshoot = Autoshoot.isOn;
        var hardcore = Hardcore.isOn;
        var changemap = ChangeMap.isOn;
        var onlyKnife = OnlyKnife.isOn;
        var isBombMode = false; ;

        // Any round name not matched below, including plain death match, stays DeathMatch.
        QuarkRoomType qRoomType = QuarkRoomType.DeathMatch;
        if (roundType == "Team Death Match")
        {
            qRoomType = QuarkRoomType.TeamDeathMatch;
        }
        else if (roundType == "Team Squad")
        {
            qRoomType = QuarkRoomType.TeamSquad;
        }
        else if (roundType == "Hardcore Squad")
        {
            qRoomType = QuarkRoomType.HardcoreSquad;
        }
        else if (roundType == "Bomb Mode")
        {
            // Bomb mode is sent as a TeamSquad room with the separate isBombMode flag set, not as
            // its own room type.
            qRoomType = QuarkRoomType.TeamSquad;
            isBombMode = true;
        }

        int winOrKills = 5;
        // Relies on OnRoundTypeChanged having shown exactly one selector; the visible one supplies
        // the target label.
        var activeTargetType = TargetTypeButton.gameObject.activeSelf ? TargetTypeButton : TeamSquadTargetTypeButton;

        // Kill and win labels share one integer, e.g. "20 Kills" gives 20 and "3 Wins" gives 3;
        // any other label gives 10, so the initial 5 is always overwritten.
        switch (activeTargetType.GetSelectedContent().Name)
        {
            case "10 Kills":
                winOrKills = 10;
                break;
            case "20 Kills":
                winOrKills = 20;
                break;
            case "30 Kills":
                winOrKills = 30;
                break;
            case "50 Kills":
                winOrKills = 50;
                break;
            case "3 Wins":
                winOrKills = 3;
                break;
            case "5 Wins":
                winOrKills = 5;
                break;
            case "8 Wins":
                winOrKills = 8;
                break;
            case "10 Wins":
                winOrKills = 10;
                break;
            default:
                winOrKills = 10;
                break;
        }

        // The selected label must be a plain integer, otherwise int.Parse throws a
        // FormatException.
        var maxPlayers = int.Parse(MaxPlayersButton.GetSelectedContent().Name);

        // The hidden-server and autoshoot toggles are passed inverted, while the other toggles
        // pass their state unchanged.
        var gameConfig = new RoomParams(gameMap.Id,gameTime, maxPlayers, !hiddenServer, !autoshoot, hardcore, changemap, onlyKnife, isBombMode, 30);
        _photonMainMenu.PlayCustomGame(qRoomType, winOrKills, gameConfig);
    }

}
