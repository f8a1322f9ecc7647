/*
 * Lets the player pick a team. ChangeTeam sends the choice to Quark and hides the panel, while
 * Update lights the marker for team 0 or team 1 every frame from the local player's current team.
 */
using CaltaTix.Legion;
using UnityEngine;

public class ChangeTeamUiPanel : LegionBehaviour {
    [SerializeField]
    private GameObject _team1Selected;
    [SerializeField]
    private GameObject _team2Selected;

    public void ChangeTeam(int teamID) {
        CoreModel.Quark.ChangeTeam(teamID);
        gameObject.SetActive(false);
    }

    private void OnDisable() {
        gameObject.SetActive(false);
    }

    private void Update() {
        _team1Selected.SetActive(CoreModel.LocalQuarkPlayer.Team == 0);
        _team2Selected.SetActive(CoreModel.LocalQuarkPlayer.Team == 1);
    }
}
