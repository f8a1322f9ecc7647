/*
 * Holds the current main menu screen as an enum, plus a flag saying whether screen changes should
 * use a fadeout. ChangeState first stores the flag, then sets the state. After that it logs an
 * analytics view event for six of the screens. The analytics call depends only on the resulting
 * state, so it also fires when the requested state equals the current one. The UiState setter
 * calls OnUiStateChanged only on a real change.
 */
using UnityEngine;
using DG.Tweening;
using CaltaTix.Legion;

public class MainMenuUiState : MonoBehaviour
{
    public enum UserInterfaceState
    {
        Nothing,
        Connection,
        MainMenu,
        Multiplayer,
        PlayGame,
        WeaponCustomization,
        WeaponShop,
        WeaponPreview,
        Inventory,
        Settings,
        Statistics,
        CustomGames,
        PremiumMenu,
        DialyRewards,
        ChestBonus,
        Authorization,
        LinkAccount,
        CustomizationUI,
        Clans
    }
    UserInterfaceState uiState;
    /// <summary>
    /// Default true; every ChangeState call overwrites it, and other code reads it through
    /// GetFadeoutChangeState.
    /// </summary>
    bool _changeStateWithFadeout = true;
    public UserInterfaceState UiState
    {
        get { return uiState; }
        set
        {
            // Setting the same value is a no-op, so OnUiStateChanged never runs twice for one
            // state.
            if (value == uiState)
            {
                return;
            }
            else
            {
                uiState = value;
                OnUiStateChanged(uiState);
            }
        }
    }

    void OnUiStateChanged(UserInterfaceState newState)
    {
    }

    public bool DebugModule = true;

    public void ChangeState(UserInterfaceState newState, bool changeStateWithFadeout = true)
    {
        SetFadeoutChangeState(changeStateWithFadeout);
        UiState = newState;

        if (UiState == UserInterfaceState.Multiplayer)
        {
            LegionAnalytics.LogViewGametypes();
        }
        else if (UiState == UserInterfaceState.PremiumMenu)
        {
            LegionAnalytics.LogViewPremiumShop();
        }
        else if (UiState == UserInterfaceState.Statistics)
        {
            LegionAnalytics.LogViewProfile();
        }
        else if (UiState == UserInterfaceState.WeaponShop)
        {
            LegionAnalytics.LogViewWeapon();
        }
        else if (UiState == UserInterfaceState.WeaponCustomization)
        {
            LegionAnalytics.LogViewGadget();
        }
        else if (UiState == UserInterfaceState.Settings)
        {
            LegionAnalytics.LogViewSettings();
        }
        
        if (!DebugModule)
            return;
    }

    public void SetFadeoutChangeState(bool changeStateWithFadeout)
    {
        _changeStateWithFadeout = changeStateWithFadeout;
    }
    public bool GetFadeoutChangeState()
    {
        return _changeStateWithFadeout;
    }
}
