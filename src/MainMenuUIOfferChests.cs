/*
 * Shows the player's chest count against the configured cap each frame, as rich text. A button
 * handler switches the menu to the chest bonus state.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;


public class MainMenuUIOfferChests : LegionBehaviour
{
    public Text _chestValueText;

    public void OpenChests()
    {
        var menu = FindObjectOfType<MainMenuUiState>();
        menu.ChangeState(MainMenuUiState.UserInterfaceState.ChestBonus);
    }

    void Update()
    {
        // Skipped until a profile is loaded, so the text keeps its previous value until then.
        if (CoreModel.Profile != null)
        {
            _chestValueText.text = "<color=orange>" + CoreModel.Profile.CurrentChestCount()+"</color>"+ " <size=18>/ "+CoreModel.GameConfig.Project.ChestsMaximumCap+"</size>";
        }
    }
}
