/// <summary>
/// Ad mediation that also shows a standard advert when the player leaves a battle through the
/// pause menu.
/// </summary>
public class AdsMediationMainMenu : AdsMediationBehaviour
{
    public void OnPlayerWantExit()
    {
        ShowAds(AdType.STANDART, null);
    }
}
