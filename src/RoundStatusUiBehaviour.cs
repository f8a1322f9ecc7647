/*
 * Drives the in-battle round status UI. Each frame it shows the waiting-for-players panel only
 * while too few players are present, the battle is neither started nor finished and the observer
 * panel is closed. It also updates the end-round menu, which shows winner, mode, timers and the
 * next map. Public callbacks play the round start, round end and subround sounds, trigger the
 * round-end animation and fade into or out of the final statistics screen. Start must run first,
 * because it finds the audio system, battle interface, observer panel and score UI that later
 * calls use, and it begins a once-a-second room session counter.
 */
using System.Collections;
using System.Linq;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;
using Utilities = CaltaTix.Legion.Utilities;

public class RoundStatusUiBehaviour : LegionBehaviour
{
    public GameObject RoundNotStartedUiRoot;
    public GameObject RoundEndedUiRoot;
    public GameObject RoundCompleteUiMenu;
    public RewardsUi RewardsUi;
    public ChestsUi ChestsUi;
    public AudioClip RoundStartAudio;
    public AudioClip RoundEndAudio;
    public AudioClip SubroundEndAudio;
    public AudioClip TeamWin;
    public AudioClip TeamLoose;

    /// <summary>
    /// Tabs are switched on one after another by ShowTabs. TabsTime[i] is the pause in seconds
    /// after tab i.
    /// </summary>
    public Toggle[] Tabs;
    public float[] TabsTime;

    public Text RoundCompletedMenuOptionsText;
    public Text RoundCompleteMenuBeginningTimer;
    public Text RoundCompleteMenuRoundWinnerTypeText;
    public Text RoundCompleteMenuWinnedPlayerText;
    public Text RoundCompleteMenuNextRoundLabel;
    public Text RoundCompleteBonusLabel;
    public Text RoundCompleteMenuTDMWinnedPlayerText;
    public Image RoundCompleteMenuTDMWinnedrImage;

    /// <summary>
    /// The last sound started for a round event; it is checked so round sounds do not overlap.
    /// </summary>
    private AudioSource _playingRoundSource;
    private UIBattleInterface _battleInterface;
    private InterfacePanel _observerPanel;
    private PW_AudioSys _audioSystem;
    private ScoreUiBehaviour _scoreUi;
    private CanvasGroup _scoreCanvasGroup;

    private void Start()
    {
        _audioSystem = FindObjectOfType<PW_AudioSys>();
        _battleInterface = FindObjectOfType<UIBattleInterface>();
        _observerPanel = _battleInterface.GetPanel("ObservePanel");
        _scoreUi = FindObjectOfType<ScoreUiBehaviour>();
        _scoreCanvasGroup = _scoreUi.GetComponent<CanvasGroup>();
        
        UpdateRoundStatus(false);
        HideRoundStatusPanels();
        HideEndRoundStatistics();
        RoundCompleteBonusLabel.text = string.Empty;
        // Calls UpdateRoomSession immediately and then once every second, so the profile's room
        // session count grows by one per second.
        InvokeRepeating("UpdateRoomSession", 0, 1f);
    }

    private void UpdateRoomSession()
    {
        CoreModel.Profile.IncrementRoomSession();
    }

    private void Update()
    {
        var isState = Utilities.IsConnectedInGameRoom();

        if (!isState)
        {
            return;
        }

        var hasFinishedBattle = false;
        var quarkTournament = CoreModel.QuarkTournament;
        if (quarkTournament != null)
        {
            // True once the tournament has started or finished; either one keeps the waiting panel
            // hidden.
            hasFinishedBattle = quarkTournament.IsStarted || quarkTournament.IsFinished;
        }

        var requirePlayerStatus = isState && !_observerPanel.PanelGameObject.GetActive();
        UpdateRoundStatus(!Utilities.IsEnoughPlayers() && !hasFinishedBattle && requirePlayerStatus);

        UpdateEndRounMenu();
    }

    private void UpdateEndRounMenu()
    {
        // Visible unless the final menu is open and the local player is a spectator. In every
        // other case the score UI is shown and the rest of the method is skipped, so the end-round
        // texts below are only refreshed for a spectator with the menu open.
        var isVisible = !RoundCompleteUiMenu.GetActive() || !Utilities.CurrentPlayer.IsSpectator;
        _scoreCanvasGroup.alpha = isVisible ? 1f : 0f;
        
        if (isVisible)
        {
            return;
        }

        var premium = CoreModel.GetRewardOfType(RewardType.Premium);

        string bonus = string.Empty;
        // The premium line is added only when a Premium reward exists, the game is not custom and
        // the profile has premium. Its Experience value is shown as a percentage.
        if (premium != null && !CoreModel.QuarkTournament.IsCustomGame)
        {
            var bonusExp = premium.Experience;
            if (CoreModel.Profile.HavePremium())
            {
                bonus += " <color=white>" + ScriptLocalization.Get("PREMIUM") + "</color> +" + bonusExp + "%";
            }
        }

        RoundCompleteBonusLabel.text = bonus;
        
        _battleInterface.CloseAllPanels(new[] { "PauseMenu", "SettingsPanel" });
        _battleInterface.ScoresPanel.EnableScorePanel(false);
        
        var roomManager = CoreModel.QuarkTournament;
        var remainingSeconds = roomManager.RemainingSeconds;
        var remainingTime = System.TimeSpan.FromSeconds(remainingSeconds);

        if (roomManager.RequireTeams)
        {
            var team = CoreModel.QuarkTournament.Winner;
            // A winner of -1 is a tie. Otherwise a winner equal to the local team shows the win
            // text, and any other value shows the lose text.
            var isTie = team == -1;
            var isPlayerTeam = team == CoreModel.LocalQuarkPlayer.Team;
            var win = ScriptLocalization.Get("TeamWin");
            var lose = ScriptLocalization.Get("TeamLose");
            var tie = ScriptLocalization.Get("TeamTie");

            RoundCompleteMenuTDMWinnedPlayerText.text = isTie ? tie : isPlayerTeam ? win : lose;
        }
        else if (roomManager.Winner > 0)
        {
            var winnerId = roomManager.Winner;
            if (!roomManager.IsPlayerInQuarkRoom(winnerId))
            {
                roomManager.Winner = roomManager.CalculateWinner();
                winnerId = roomManager.Winner;
            }
            var winner = roomManager.GetRoomPlayer(winnerId);
            RoundCompleteMenuWinnedPlayerText.text = ScriptLocalization.Get("BestPlayerLabel") + ": " 
                                                    + "\r\n<size=100><color=white>" + winner.NameWithClan + "</color></size>";
        }
        else
        {
            RoundCompleteMenuWinnedPlayerText.text = string.Empty;
        }

        var roundTimeToEnd = System.TimeSpan.FromSeconds((int)CoreModel.QuarkTournament.RoundTime);
        var gameType = ScriptLocalization.Get(Utilities.GetRoundTypeLocalizationString(CoreModel.QuarkTournament.GameType));
        // Formats as minutes and two-digit seconds, so 125 s shows "2:05". TimeSpan.Minutes leaves
        // out whole hours, so 3725 s also shows "2:05".
        RoundCompletedMenuOptionsText.text = ScriptLocalization.Get("GameMode") + " - " + gameType + ". " + ScriptLocalization.Get("Time") + " - " + string.Format("{0}:{1:00}", roundTimeToEnd.Minutes, roundTimeToEnd.Seconds);
		RoundCompleteMenuBeginningTimer.text = string.Format("{0}:{1:00}", remainingTime.Minutes, remainingTime.Seconds); 

        // The current map is found by matching its resource name. The label names the next map
        // only when it differs from the current one; otherwise, or when no match is found, it
        // shows the start countdown text.
        var currentMap = CoreModel.StaticGameData.MapTemplates.Values.FirstOrDefault(map => map.ResourceName == CoreModel.LoadMapName);
        if (currentMap != null && currentMap.Id != CoreModel.QuarkTournament.NextMapId)
        {
            var next = CoreModel.StaticGameData.GetMapTemplate(CoreModel.QuarkTournament.NextMapId);
            RoundCompleteMenuNextRoundLabel.text = ScriptLocalization.Get("NextMap") + " <color=orange>" + ScriptLocalization.Get(next.Name) + "</color>:";

        }
        else
        {
            RoundCompleteMenuNextRoundLabel.text = ScriptLocalization.Get("Game STARTS IN");
        }
    }

    private void UpdateRoundStatus(bool requiredPlayerStatus)
    {
		// The waiting panel also stays hidden while the scores panel is open.
		RoundNotStartedUiRoot.gameObject.SetActive(requiredPlayerStatus && !_battleInterface.ScoresPanel.GetEnabled());
    }

    private void HideRoundStatusPanels()
    {
        RoundEndedUiRoot.gameObject.SetActive(false);
    }

    private void ShowRoundWin()
    {
        RoundEndedUiRoot.gameObject.SetActive(true);
    }

    public void OnRoundStart()
    {
        // Without an audio system or start clip the method returns before the panels are hidden.
        if (_audioSystem == null || RoundStartAudio == null)
        {
            return;
        }
        
        HideRoundStatusPanels();
        // A new start sound plays only if nothing was played before or the earlier sound has
        // stopped.
        if (_playingRoundSource == null ||
            (_playingRoundSource != null && !_playingRoundSource.isPlaying))
        {
            _playingRoundSource = _audioSystem.Play(RoundStartAudio, transform, 1.0f);

        }
    }

    public void OnRoundEnd()
    {
        // The RoundEndAudio check also guards the team branch, even though that branch plays
        // TeamWin or TeamLoose instead.
        if (_audioSystem == null || RoundEndAudio == null)
        {
            return;
        }
        ShowRoundWin();
        var animator = RoundEndedUiRoot.GetComponent<Animator>();
        animator.SetTrigger("RoundCompleted");

        var winner = CoreModel.QuarkTournament.Winner;
        var myTeam = CoreModel.LocalQuarkPlayer.Team;
        if (CoreModel.QuarkTournament.RequireTeams)
        {
            // Team modes compare the winner with the local team. Any value that does not match
            // plays the losing clip.
            if (winner == myTeam)
            {
                if (_playingRoundSource == null ||
                (_playingRoundSource != null && !_playingRoundSource.isPlaying))
                {
                    _playingRoundSource = _audioSystem.Play(TeamWin, transform, 1.0f);
                }
            }
            else
            {
                if (_playingRoundSource == null ||
                (_playingRoundSource != null && !_playingRoundSource.isPlaying))
                {
                    _playingRoundSource = _audioSystem.Play(TeamLoose, transform, 1.0f);

                }
            }
        }
        else
        {
            if (_playingRoundSource == null ||
                (_playingRoundSource != null && !_playingRoundSource.isPlaying))
            {
                _playingRoundSource = _audioSystem.Play(RoundEndAudio, transform, 1.0f);

            }
        }
    }

    public void OnEpiloguePreEnd(float fadeTime = 2.0f)
    {
        // Fades in over half of fadeTime, so the default of 2 s gives a 1 s fade.
        ScreenFade.FadeIn(fadeTime / 2f);
    }

    public void FadeToFinalScreen()
    {
        ScreenFade.FadeOut(1f);
        ShowEndRoundStatistics();
    }

    public void FadeOutOfFinalStatistics()
    {
        ScreenFade.FadeOut(0.3f);
        HideEndRoundStatistics();
    }

    public void ShowEndRoundStatistics()
    {
        RoundCompleteUiMenu.gameObject.SetActive(true);
        StartCoroutine(ShowTabs());
    }

    private IEnumerator ShowTabs()
    {
        // Tabs are switched on in order with a pause after each. Tabs beyond the length of
        // TabsTime are switched on without waiting.
        for (int i = 0; i < Tabs.Length; i++)
        {
            Tabs[i].isOn = true;
            if (i < TabsTime.Length)
            {
                yield return new WaitForSeconds(TabsTime[i]);
            }
        }
    }

    public void HideEndRoundStatistics()
    {
        RoundCompleteUiMenu.gameObject.SetActive(false);
    }

    public void OnSubroundFinished()
    {
        // Subround results use CalculateWinnerSubround rather than the tournament's stored Winner.
        // They play without checking whether an earlier round sound is still playing.
        if (_audioSystem == null || RoundEndAudio == null)
        {
            return;
        }
        int winner = CoreModel.QuarkTournament.CalculateWinnerSubround();
        int myTeam = CoreModel.LocalQuarkPlayer.Team;
        if (winner == myTeam)
        {
             _playingRoundSource = _audioSystem.Play(TeamWin, transform, 1.0f);
        }
        else
        {
            _playingRoundSource = _audioSystem.Play(TeamLoose, transform, 1.0f);

        }
    }
}
