/// <summary>
/// The premium menu panel (premium account, chests, in-app and ads offers on a TabPanel beside
/// it); going back returns to the main menu.
/// </summary>
public class MainMenuUiPremiumMenuBehaviour : MainMenuUiPanelBase
{
    private MainMenuUiState _uiState;

    private void Awake()
    {
        _uiState = FindObjectOfType<MainMenuUiState>();
    }

    public override void ReturnBack()
    {
        base.ReturnBack();
        _uiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
    }
}
