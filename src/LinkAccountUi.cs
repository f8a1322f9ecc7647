/*
 * Closing this screen switches the main menu state back to MainMenu.
 */
using UnityEngine;

public class LinkAccountUi : MonoBehaviour
{
    private MainMenuUiState _uiState;

    private void Awake()
    {
        _uiState = FindObjectOfType<MainMenuUiState>();
    }


    public void Close()
    {
        _uiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
    }
}
