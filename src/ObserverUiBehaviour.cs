/*
 * Runs the observer screen shown between lives. It builds one selection entry per non-empty kit,
 * picks a kit automatically, lets the player switch observed cameras or players, and manages
 * respawning. Each frame, once the room is ready, it recomputes whether respawn is allowed and
 * updates either the play button or the reason respawn is blocked. It also starts a 15 second
 * countdown that then attempts a respawn on its own. Respawning plays a sound, fades the screen,
 * calls the tournament respawn and logs the chosen primary weapon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// serves Observer mode UI
/// </summary>
public class ObserverUiBehaviour : LegionBehaviour {
    public ObserverEquipBehaviour _observerEquipBehaviour;

    private const float _killLogShift = 255f;

    public RectTransform KitTemplate;

    public Button RespawnButton;
    public Text RespawnButtonText;
    public Text RespawnFillingText;

    public AudioClip PlaySound;
    public AudioClip SwitchSound;
    public AudioClip ClassSelectionChangeSound;

    [SerializeField]
    private GameObject _changeTeamPanel;
    [SerializeField]
    private Button _changeTeamButton;

    [SerializeField] private RectTransform _killLogUI;

    private Vector3 _initialKillLogPosision;

    private readonly List<ObserverUiCharacterSelection> _kitSelections = new List<ObserverUiCharacterSelection>();

    private NetworkPlayer _player;

    private bool CanRespawn { get; set; }


    private ObserverBehaviour _observe;

    private const float _forceSpawnCountdownTotal = 15f;
    private const float _forceSpawnTeamSquadTotal = 5f;

    /// <summary>
    /// _respawnProcess blocks a second respawn sequence while one is running; _isForceSpawnBegan
    /// allows a single countdown per life and is cleared after each respawn.
    /// </summary>
    private bool _respawnProcess;
    private float _forceSpawnTime;
    private bool _isForceSpawnBegan;

    private NetworkPlayer Player {
        get {
            if (_player == null) {
                _player = Utilities.GetCurrentPlayerController();
            }
            return _player;
        }
    }

    private void Awake() {
        _observe = FindObjectOfType<ObserverBehaviour>();
        KitTemplate.gameObject.SetActive(false);

        // Captured in Awake, which runs before the first OnEnable, so the stored position is the
        // unshifted one that OnEnable offsets and OnDisable restores.
        _initialKillLogPosision = _killLogUI.localPosition;
    }

    private void Start() {
        ReloadKitList();

        AutoSelectCharacterOnStart();
    }

    private void OnEnable() {
        ScreenFade.FadeOut(1.5f);

        // On the first enable this runs before Start has built the kit list, so it does nothing
        // then; later enables reselect from the existing entries.
        AutoSelectCharacterOnStart();

        _killLogUI.localPosition = _initialKillLogPosision + Vector3.right * _killLogShift;
    }

    private void OnDisable() {
        _killLogUI.localPosition = _initialKillLogPosision;
    }

    private void ReloadKitList() {
        for (var kitId = 0; kitId < CoreModel.Profile.KitList.Count; kitId++) {
            if (CoreModel.Profile.KitList[kitId].IsEmpty()) {
                continue;
            }

            // Clones start inactive because the template was hidden in Awake. Activating one runs
            // its OnEnable before Kit is set, and the Kit setter then refreshes it. The loop index
            // is kept as the kit id, so non-empty kits 0 and 2 yield entries for 0 and 2.
            var item = Instantiate(KitTemplate);
            item.SetParent(KitTemplate.parent);
            item.localScale = Vector3.one;
            item.gameObject.SetActive(true);
            var selection = item.GetComponent<ObserverUiCharacterSelection>();
            selection.Kit = kitId;
            _kitSelections.Add(selection);
        }
    }

    private void AutoSelectCharacterOnStart() {
        foreach (var selection in _kitSelections) {
            selection.UpdateKit();
        }

        // Preference order: an entry that is already selected, then the first usable kit, then the
        // first entry of any kind; with no entries nothing is selected.
        var kit = _kitSelections.FirstOrDefault(selection => selection.IsSelected);
        if (kit == null) {
            kit = _kitSelections.FirstOrDefault(selection => !selection.IsKitBroken());
        }
        if (kit == null) {
            kit = _kitSelections.FirstOrDefault();
        }
        if (kit != null) {
            kit.OnSelection();
        }
    }

    public void OnKitSelected(int kitId) {
        CoreModel.PlayerBattleState.SetKit(kitId);

        // Every entry is cleared here, including the caller; OnSelection sets its own flag only
        // after this returns, so the caller ends up as the selected one.
        foreach (var selection in _kitSelections) {
            selection.Deselect();
        }

        if (ClassSelectionChangeSound != null) {
            PW_AudioSys.instance.Play(ClassSelectionChangeSound, transform, 1f, 1f);
        }

        if (_observerEquipBehaviour != null) {
            _observerEquipBehaviour.OnSelection();
        }
    }

    void Update() {
        if (!CoreModel.QuarkTournament.IsRoomReady) {
            return;
        }

        Screen.lockCursor = false;

        UpdatePlayButton();
        UpdateChangeTeamButton();

        TryBeginForceSpawn();
    }

    private void TryBeginForceSpawn() {
        if (CanRespawn && !_isForceSpawnBegan) {
            _isForceSpawnBegan = true;
            StartCoroutine(ForceSpawnCoroutine(_forceSpawnCountdownTotal));
        }
    }

    private IEnumerator ForceSpawnCoroutine(float forceSpawnTime) {
        // Deadline in game time: the loop yields each frame until it passes, and UpdatePlayButton
        // reads the same value for its countdown text.
        _forceSpawnTime = Time.time + forceSpawnTime;
        while (_forceSpawnTime > Time.time) {
            yield return false;
        }

        // CallRespawnButton rechecks CanRespawn, so no respawn happens if respawning became
        // disallowed during the wait.
        CallRespawnButton();
    }

    private bool CanUseCurrentKit() {
        Kit kit = CoreModel.PlayerBattleState.CurrentKit;
        return kit.CanUseKitAt(CoreModel);
    }

    private void UpdatePlayButton() {
        var room = CoreModel.QuarkTournament;
        var player = CoreModel.LocalQuarkPlayer;

        // Expands to: not team squad and either respawn allowed and not finished, or waiting for
        // start; or team squad with exactly one player while waiting for start. For example, a
        // team squad room with two players waiting for start cannot respawn.
        CanRespawn = !((room.GameLogic == QuarkRoomLogic.TeamSquad || !room.IsRespawnAllowed || room.IsFinished) &&
                       (room.GameLogic == QuarkRoomLogic.TeamSquad || !room.IsWaitingForStart)) ||
                     room.GameLogic == QuarkRoomLogic.TeamSquad && room.Players.Length == 1 && room.IsWaitingForStart;

        RespawnButton.gameObject.SetActive(CanRespawn);
        RespawnFillingText.gameObject.SetActive(!CanRespawn);
        if (CanRespawn) {
            var date = ScriptLocalization.Get("BATTLE");
            if (room.IsFinished) {
                var remainingSeconds = room.RemainingSeconds;
                var timeSpan = TimeSpan.FromSeconds((long)remainingSeconds);
                // Only the seconds component is shown, so 75 remaining seconds display as 15.
                date = timeSpan.Seconds.ToString();
            } else if (_isForceSpawnBegan && _forceSpawnTime > Time.time) {
                var t = _forceSpawnTime - Time.time;
                var timeSpan = TimeSpan.FromSeconds((long)t);
                // Countdown label while the forced spawn is pending; 9.6 seconds left truncates to
                // 9.
                date = ScriptLocalization.Get("BATTLE") + " " + timeSpan.Seconds;
            }

            RespawnButtonText.text = date;
        } else {
            var empty = ScriptLocalization.Get("ErrorBattleCannotSpawn");
            // Reason priority: finished or waiting rooms ask for a restart, team squad rounds
            // report a running round, and anything else gets the generic spawn error.
            if (room.IsFinished || room.IsWaitingForStart) {
                empty = ScriptLocalization.Get("ErrorRestartGame");
            } else if (room.GameLogic == QuarkRoomLogic.TeamSquad) {
                empty = ScriptLocalization.Get("ErrorRoundIsRun");
            }

            RespawnFillingText.text = empty;
        }
    }

    private void UpdateChangeTeamButton() {
        _changeTeamButton.gameObject.SetActiveFast(CoreModel.QuarkTournament.RequireTeams &&
                                                   CoreModel.QuarkTournament.IsCustomGame);
        _changeTeamButton.interactable =
            CoreModel.QuarkTournament.CanChangeTeam(CoreModel.LocalQuarkPlayer);
    }

    public void CallRespawnButton() {
        if (!CanRespawn) {
            return;
        }

        if (Player == null) {
            throw new InvalidOperationException("No player found");
        }

        StartCoroutine(RespawnCalling());
    }

    private IEnumerator RespawnCalling() {
        // Repeated calls from the button or the forced countdown end here while a sequence is
        // running.
        if (_respawnProcess) {
            yield break;
        }

        _respawnProcess = true;

        if (PlaySound != null && PW_AudioSys.instance != null) {
            PW_AudioSys.instance.Play(PlaySound, transform, 1f, 1f);
        }

        // 2.5 seconds pass before the respawn request: 1 second for the sound, then 1.5 seconds
        // for the fade-in.
        yield return new WaitForSeconds(1f);
        ScreenFade.FadeIn(1.5f);
        yield return new WaitForSeconds(1.5f);

        if (Player == null) {
            throw new InvalidOperationException("No player found");
        }

        CoreModel.QuarkTournament.Respawn();
        LogWeaponChooseEvent();
        _respawnProcess = false;

        _isForceSpawnBegan = false;

        // If the local player is still inactive 2 seconds after the request, the screen fades back
        // out so the observer view is visible again.
        yield return new WaitForSeconds(2f);
        if (!CoreModel.LocalQuarkPlayer.IsActive) {
            ScreenFade.FadeOut(1.5f);
        }
    }

    private void LogWeaponChooseEvent() {
        var kit = CoreModel.PlayerBattleState.CurrentKit;
        int weaponId = kit.GetIdAt(WeaponSlot.Primary);
        var profile = CoreModel.Profile.GetWeapon(weaponId);
        LegionAnalytics.LogChooseWeaponInBattle(profile, CoreModel);
    }

    public void CallNextObserveCamera() {
        if (_observe == null) {
            Debug.LogError("Observer controller is missing");
            return;
        }
        if (PW_AudioSys.instance != null) {
            PW_AudioSys.instance.Play(SwitchSound, transform, 1f, 1f);
        }
        _observe.NextObserve();
    }

    public void CallPrevObserveCamera() {
        if (_observe == null) {
            Debug.LogError("Observer controller is missing");
            return;
        }

        if (PW_AudioSys.instance != null) {
            PW_AudioSys.instance.Play(SwitchSound, transform, 1f, 1f);
        }

        _observe.PrevObserve();
    }

    public void CallNextObserverPlayer() {
        if (_observe == null) {
            Debug.LogError("Observer controller is missing");
            return;
        }
        if (PW_AudioSys.instance != null) {
            PW_AudioSys.instance.Play(SwitchSound, transform, 1f, 1f);
        }
        _observe.NextPlayerObserver();
    }

    public void ChangeTeamOpenWindow() {
        var messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        messageBox.ShowMessageBox(ScriptLocalization.Get("CHANGE TEAM"),
            ScriptLocalization.Get("change_team_description"),
            MainMenuUiMessageBoxType.MessageChoose, SwitchTeam, true);
    }

    private void SwitchTeam() {
        var player = CoreModel.LocalQuarkPlayer;
        // Toggles between teams 0 and 1; any team other than 0 maps to 0.
        int newTeam = player.Team == 0 ? 1 : 0;
        CoreModel.Quark.ChangeTeam(newTeam);
    }
}
