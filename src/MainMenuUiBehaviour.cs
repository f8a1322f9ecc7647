/*
 * Every frame, maps the current state of MainMenuUiState to a panel id and opens that panel.
 * Panels not listed as the target's addition panels are closed. A screen fade runs only when a
 * panel is opened from a closed state, and never on the first open after the state's fade-out flag
 * was cleared. MainMenuUiState must exist in the scene, or every Update throws.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;

public class MainMenuUiBehaviour : LegionBehaviour
{
    /// <summary>
    /// Passed to ScreenFade.FadeOut whenever OpenPanel fades in a closed panel.
    /// </summary>
    public const float FADEOUTSPEED = 1f;

    private MainMenuUiState _uiStateBehaviour;

    public List<MainMenuUiPanel> PanelsList;

    protected void Awake()
    {
            _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();   
    }

    void Update()
    {
        UpdateState();
    }

    void UpdateState()
    {
        if (_uiStateBehaviour == null)
        {
            throw new NullReferenceException("MainMenuUiState controller is missed");
        }

        // Used as the fade flag for this frame's open and then set back to true, so a state change
        // made with the flag false opens its panel without a fade once.
        var fadeoutChangeState = _uiStateBehaviour.GetFadeoutChangeState();

        // States missing from the switch leave this empty. GetPanelById then logs an error and
        // OpenPanel throws.
        var ui = string.Empty;
        switch (_uiStateBehaviour.UiState)
        {
            case MainMenuUiState.UserInterfaceState.Connection:
                ui = "LoadingMain";
                break;
            case MainMenuUiState.UserInterfaceState.MainMenu:
                ui = "MainMenu";
                break;
            case MainMenuUiState.UserInterfaceState.PlayGame:
                ui = "LoadingLevel";
                break;
            case MainMenuUiState.UserInterfaceState.Multiplayer:
                ui = "Multiplayer";
                break;
            case MainMenuUiState.UserInterfaceState.WeaponCustomization:
                ui = "WeaponCustomization";
                break;
            case MainMenuUiState.UserInterfaceState.WeaponShop:
                ui = "WeaponShop";
                break;
            case MainMenuUiState.UserInterfaceState.WeaponPreview:
                ui = "WeaponPreview";
                break;
            case MainMenuUiState.UserInterfaceState.Inventory:
                ui = "Inventory";
                break;
            case MainMenuUiState.UserInterfaceState.Settings:
                ui = "Settings";
                break;
            case MainMenuUiState.UserInterfaceState.Statistics:
                ui = "ProfileMenu";
                break;
            case MainMenuUiState.UserInterfaceState.CustomGames:
                ui = "CustomGames";
                break;
            case MainMenuUiState.UserInterfaceState.PremiumMenu:
                ui = "PremiumMenu";
                break;
            case MainMenuUiState.UserInterfaceState.DialyRewards:
                ui = "DailyBonus";
                break;
            case MainMenuUiState.UserInterfaceState.ChestBonus:
                ui = "ChestBonus";
                break;
            case MainMenuUiState.UserInterfaceState.Authorization:
                ui = "Authorization";
                break;
            case MainMenuUiState.UserInterfaceState.LinkAccount:
                ui = "LinkAccount";
                break;
            case MainMenuUiState.UserInterfaceState.CustomizationUI:
                ui = "CustomizationUI";
                break;
            case MainMenuUiState.UserInterfaceState.Clans:
                ui = "Clans";
                break;
        }

        // Runs every frame even with no state change, so panels already open or closed get the
        // same OpenPanel or ClosePanel call again each frame.
        OpenPanel(ui, true, fadeoutChangeState);

        if (!fadeoutChangeState)
        {
            _uiStateBehaviour.SetFadeoutChangeState(true);
        }
    }

    void CloseAllPanels(bool force = true)
    {
        foreach (var panel in PanelsList)
        {
            panel.ClosePanel(force);
        }
    }

        /// <summary>
        /// Linear search by the panel's own id, returning the first match. If none matches it logs
        /// an error and returns null rather than throwing.
        /// </summary>
        public MainMenuUiPanel GetPanelById(string panelId)
        {
            foreach (var panel in PanelsList)
            {
                if (panel.GetPanelId() == panelId)
                {
                    return panel;
                }
            }

            Debug.LogError("Cant find ui panel by name: " + panelId);
            return null;
        }

    MainMenuUiPanel OpenPanel(string panelId, bool closeAllOtherPanels = true, bool fadeOut = true, bool force = false)
    {
            MainMenuUiPanel panelToOpen = GetPanelById(panelId);

            if (panelToOpen == null)
            {
                throw new NullReferenceException("Currend panel by ID: " + panelId + " is null");
            }

            foreach (var panel in PanelsList)
            {

                // With closeAllOtherPanels false, every panel falls into the else branch and is
                // opened, not just the target.
                if (panel.GetPanelId() != panelId && closeAllOtherPanels)
                {
                    bool isAdditionWindow = false;

                    // A panel whose GameObject appears in the target's AdditionPanels is opened
                    // alongside the target instead of closed.
                    foreach (var item in panelToOpen.AdditionPanels)
                    {
                        if(item.gameObject == panel.Panel.gameObject)
                        {
                            panel.OpenPanel(force);
                            isAdditionWindow = true;
                        }
                    }

                    if(!isAdditionWindow)
                        panel.ClosePanel(force);
                }
                else
                {

                    // Fades only when the panel's state reports false, so an already open panel is
                    // not faded again on every frame.
                    if (fadeOut && !panel.GetPanelState())
                    {
                        ScreenFade.FadeOut(FADEOUTSPEED);
                    }

                    panel.OpenPanel(force);
                }
            }

            return panelToOpen;
    }

    
}
