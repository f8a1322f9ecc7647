/// <summary>
/// Steps of the main menu's start-up, in the order MainMenuUiMainLoadingBehaviour passes them.
/// </summary>
public enum MainMenuLoadingStages
{
    Nothing,
    CheckInternet,
    WaitingRemoteGameConfig,
    WaitingAuthorization,
    WaitingRemoteGameData,
    WaitingRemoteRewards,
    WaitingShopData,
    WaitingProfile,
    ConnectionToPhotonServer,
    LoadingCompleted
}
