/*
 * A multiplayer mode selection panel. Awake finds the UI state controller and the Photon menu.
 * Start selects the first match widget in list order whose requirement is fulfilled.
 * OnSelectWidget deselects the other widgets, shows the chosen mode's localized name, description
 * and image, and remembers the choice. OnCallStartBattle then starts that room type through
 * Photon_MainMenu, except that the All type opens the custom games state instead. ReturnBack goes
 * back to the main menu state.
 */
using System.Collections.Generic;

using CaltaTix.Legion.Quark;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class <c>MainMenuUiMultiplayerPanelBehaviour</c> is responsible for match's selector page (TDM, DM, etc.).
/// </summary>
/// <remarks>
/// This class contains only displays matches.
/// </remarks>
public class MainMenuUiMultiplayerPanelBehaviour : MainMenuUiPanelBase
{
    /// <summary>
    /// Found in Awake. Update throws if it is missing, and ReturnBack and the custom games switch
    /// rely on it.
    /// </summary>
    private MainMenuUiState _uiStateBehaviour;
    private Photon_MainMenu _photonMainMenu;

    //Center menu
    public List<UiMultiplayerGameWidget> MatchWidgets;

    /// <summary>
    /// Set only by OnSelectWidget and read by OnCallStartBattle, so a widget must be selected
    /// before a battle can start.
    /// </summary>
    private UiMultiplayerGameWidget _selectedMatch;

    //INFO

    public Text MatchNameText;
    public Text MatchDescriptionText;
    public Image MatchImage;

    private void Awake()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _photonMainMenu = FindObjectOfType<Photon_MainMenu>();
    }

    private void Start()
    {
        //Find unlock menus

        foreach (var match in MatchWidgets)
        {
            // Stops at the first widget that meets its requirement; if none does, nothing is
            // selected.
            if (match.IsRequirementFulfilled())
            {
                match.Select();

                break;
            }
        }
    }

    private void Update()
    {
        // This check runs every frame, so a missing state controller throws repeatedly.
        if (_uiStateBehaviour == null)
        {
            throw new System.NullReferenceException("MainMenuUiState controller is missed");
        }

        switch (_uiStateBehaviour.UiState)
        {
            case MainMenuUiState.UserInterfaceState.Multiplayer:
                break;
            default:
                break;
        }
    }
    
    public void OnCallStartBattle()
    {
        if (_photonMainMenu == null)
        {
            throw new System.NullReferenceException("Photon menu is missing");
        }

        // The All room type opens the custom games list instead of matchmaking.
        if (_selectedMatch.RoomType == QuarkRoomType.All)
        {
            OnCustomGamesButtonPRessed();

             return;
        }

        _photonMainMenu.PlayGame(_selectedMatch.RoomType);
    }

    public override void ReturnBack()
    {
        base.ReturnBack();

        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
    }

    public void OnSelectWidget(UiMultiplayerGameWidget newWidget)
    {
        // Every widget except the new one is deselected.
        foreach (var widget in MatchWidgets)
        {
            if (widget == newWidget)
            {
                continue;
            }

            widget.Deselect();
        }

        var roomType = newWidget.RoomType;
        string roomName = string.Empty;
        string roomDescription = string.Empty;
        // The info image reuses the widget's glow sprite.
        Sprite roomImage = newWidget._glowImage.sprite;

        // Room types not listed here leave the name and description empty.
        switch (roomType)
        {
            case QuarkRoomType.DeathMatch:
                roomName = I2.Loc.ScriptLocalization.Get("Death Match");
                roomDescription = I2.Loc.ScriptLocalization.Get("Death MatchDescription");
                break;
            case QuarkRoomType.TeamDeathMatch:
                roomName = I2.Loc.ScriptLocalization.Get("Team Death Match");
                roomDescription = I2.Loc.ScriptLocalization.Get("Team Death MatchDescription");
                break;
            case QuarkRoomType.TeamSquad:
                roomName = I2.Loc.ScriptLocalization.Get("Team Squad");
                roomDescription = I2.Loc.ScriptLocalization.Get("Team SquadDescription");
                break;
            case QuarkRoomType.HardcoreSquad:
                roomName = I2.Loc.ScriptLocalization.Get("HARDCORE");
                roomDescription = I2.Loc.ScriptLocalization.Get("HARDCOREDescription");
                break;
            case QuarkRoomType.BombMode:
                roomName = I2.Loc.ScriptLocalization.Get("BombMode");
                roomDescription = I2.Loc.ScriptLocalization.Get("BombModeDescription");
                break;
            case QuarkRoomType.All:
                roomName = I2.Loc.ScriptLocalization.Get("Custom Games");
                roomDescription = I2.Loc.ScriptLocalization.Get("CustomGameDescription");
                break;
        }

        MatchNameText.text = roomName;
        MatchDescriptionText.text = roomDescription;
        MatchImage.sprite = roomImage;

        _selectedMatch = newWidget;
    }

    public void OnCustomGamesButtonPRessed()
    {
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.CustomGames);
    }
}
