// Stands in for the battle scene's end-of-round sequence (its animations and their events), which no script starts.
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;

namespace LegionPlayer
{
    /// <summary>
    /// The round's course as the battle scene plays it: once the room resets (the round is over)
    /// the local player leaves the map and the round's end and result are shown, then the rewards
    /// window with the battle's rewards (RoomFinalStatistics); they go when the next round runs.
    /// </summary>
    public sealed class BattleRoundFlow : LegionBehaviour
    {
        private bool _roundOver;

        private void Start()
        {
            CoreModel.QuarkTournament.StateUpdated += OnStateUpdated;
            CoreModel.QuarkTournament.RoundFinished += OnRoundFinished;
        }

        private void OnDestroy()
        {
            if (CoreModel != null)
            {
                CoreModel.QuarkTournament.StateUpdated -= OnStateUpdated;
                CoreModel.QuarkTournament.RoundFinished -= OnRoundFinished;
            }
        }

        private void OnRoundFinished(List<Reward> rewards)
        {
            UIBattleInterface.instance.RoundStatusPanel.RewardsUi.OnRoundFinished(rewards);
        }

        private void OnStateUpdated(QuarkRoomState state)
        {
            RoundStatusUiBehaviour status = UIBattleInterface.instance.RoundStatusPanel;
            if (state == QuarkRoomState.Reset)
            {
                _roundOver = true;
                NetworkPlayer player = Utilities.GetCurrentPlayerController();
                if (player != null && !player.IsSpectator)
                    player.UnspawnPlayer();
                status.OnRoundEnd();
                status.FadeToFinalScreen();
            }
            else if (state == QuarkRoomState.Running && _roundOver)
            {
                _roundOver = false;
                status.FadeOutOfFinalStatistics();
                status.OnRoundStart();
            }
        }
    }
}
