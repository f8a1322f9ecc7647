using UnityEngine;

/// <summary>
/// The main menu's player panel with its back button: Back, and the Escape key, ask the open
/// menu panels to return, stopping at the first one that leaves the current screen, so one press
/// goes back one screen. DisableEscape blocks the key while a loading box or the menu tutorial
/// runs.
/// </summary>
public class MainMenuUiPlayerPanelBehaviour : MonoBehaviour
{
    public static bool DisableEscape;

    private MainMenuUiState _uiState;

    private void Awake()
    {
        _uiState = FindObjectOfType<MainMenuUiState>();
    }

    private void Update()
    {
        if (!DisableEscape && Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }

    public void Back()
    {
        MainMenuUiState.UserInterfaceState screen = _uiState != null ? _uiState.UiState : MainMenuUiState.UserInterfaceState.Nothing;
        foreach (MainMenuUiPanelBase panel in FindObjectsOfType<MainMenuUiPanelBase>())
        {
            if (!panel.isActiveAndEnabled)
            {
                continue;
            }
            panel.ReturnBack();
            if (_uiState != null && _uiState.UiState != screen)
            {
                return;
            }
        }
    }
}
