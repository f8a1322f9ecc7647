/*
 * Drives the in-match score HUD: the round clock, the frags-left line, team scores, per-player
 * alive icons in Team Squad and the bomb panel. Start waits for the room, builds the icons and
 * subscribes to RoomUpdated. After that, team scores change only on room events, while Update
 * redraws the clock every frame. A timer set by StartBombTimer replaces the round clock until
 * ClearBombTimer is called.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreUiBehaviour : LegionBehaviour
{
    public GameObject _scorePanel;
    public Text _gameTimeField;
    public Text _gameFragsField;

    [SerializeField]
    [Header("Settings for Team Death Match:")]
    private GameObject _tdmPanel;
    [SerializeField]
    private Text _tdmTeam1Score;
    [SerializeField]
    private Text _tdmTeam2Score;

    [Header("Settings for Team Squad:")]
    [SerializeField]
    private GameObject _teamSquadPanel;
    [SerializeField]
    private Text _team1Score;
    [SerializeField]
    private Text _team2Score;
    [SerializeField]
    private RectTransform _team1IconPlayerTemplate;
    [SerializeField]
    private RectTransform _team2IconPlayerTemplate;
    [SerializeField]
    private Color _playerColorIcon = Color.blue;
    [SerializeField]
    private Color _oppositeColorIcon = Color.red;
    [SerializeField]
    private Color _disabledColorIcon = Color.gray;
    /// <summary>
    /// Built once in GenerateScoreIcons; UpdateTeamScores only recolors, shows or hides them, so
    /// their count caps how many players per side can be shown.
    /// </summary>
    private List<GameObject> _playerIcons = new List<GameObject>();
    private List<GameObject> _oppositeIcons = new List<GameObject>();

    [Header("Settings for Bomb:")]
    [SerializeField]
    private GameObject _bombPanel;
    [SerializeField]
    private GameObject _bombTeam1Image;
    [SerializeField]
    private GameObject _bombTeam2Image;

    private List<QuarkRoomPlayer> _playerTeammates;
    private List<QuarkRoomPlayer> _oppositeTeammates;

    private LeaklessString _roundTimeString = new LeaklessString(32);
    private LeaklessString _roundFragString = new LeaklessString(32);

    private bool _isBombTimer = false;
    private float _bombTimerLeft = 0;
    private int _lastFragsLeft = -1;

    private string _roomName = string.Empty;
    private string RoomName
    {
        get
        {
            if (_roomName == string.Empty)
            {
                _roomName = "<color=white>" + I2.Loc.ScriptLocalization.Get("ServerId") + ": </color> " + CoreModel.QuarkTournament.RoomId;
            }
            return _roomName;
        }
    }

    /// <summary>
    /// Coroutine so it can wait for the room: if the connection state is at or before JoinedLobby
    /// in the enum's order, the whole HUD object is switched off and nothing else runs.
    /// </summary>
    private IEnumerator Start()
    {
        if (PhotonNetwork.connectionStateDetailed <= PeerState.JoinedLobby)
        {
            gameObject.SetActive(false);
            yield break;
        }

        // Polls once a frame, because icon generation needs MaxPlayersCount and the scores need
        // team data from a ready room.
        while (!CoreModel.QuarkTournament.IsRoomReady)
        {
            yield return null;
        }

        EnableScorePanel(false, 0);
        GenerateScoreIcons();
        UpdateTeamScores();
        // Subscribed after the first UpdateTeamScores, so later refreshes come from room events;
        // OnDestroy removes the handler.
        CoreModel.QuarkTournament.RoomUpdated += OnRoomUpdated;
    }

    private void GenerateScoreIcons()
    {
        // Integer division, so a room of 10 gives 5 icons per side and a room of 9 gives 4.
        int coloumnCount = CoreModel.QuarkTournament.MaxPlayersCount / 2;

        for (int i = 0; i < coloumnCount; i++)
        {
            RectTransform iconPlayer = Instantiate(_team1IconPlayerTemplate) as RectTransform;
            iconPlayer.gameObject.SetActive(true);
            // The one-argument SetParent keeps the world transform, which can alter the local
            // scale, so the scale is reset to one next.
            iconPlayer.SetParent(_team1IconPlayerTemplate.parent);
            iconPlayer.localScale = Vector3.one;
            _playerIcons.Add(iconPlayer.gameObject);
        }

        for (int i = 0; i < coloumnCount; i++)
        {
            RectTransform iconPlayer = Instantiate(_team2IconPlayerTemplate) as RectTransform;
            iconPlayer.gameObject.SetActive(true);
            iconPlayer.SetParent(_team2IconPlayerTemplate.parent);
            iconPlayer.localScale = Vector3.one;
            _oppositeIcons.Add(iconPlayer.gameObject);
        }
    }

    private void OnRoomUpdated()
    {
        // Room events can arrive while the room is not ready; team data is then skipped until a
        // later event.
        if (!CoreModel.QuarkTournament.IsRoomReady)
        {
            return;
        }
        UpdateTeamScores();
    }

    public void EnableDisableScorePanel()
    {
        _scorePanel.SetActive(!_scorePanel.GetActive());
    }

    /// <summary>
    /// With time above 0, the panel is set to state and then toggled once after time seconds, so
    /// EnableScorePanel(true, 5) shows it for five seconds. Invoke finds the method by its name
    /// string, so renaming EnableDisableScorePanel breaks this without a compile error.
    /// </summary>
    public void EnableScorePanel(bool state, float time = 0)
    {
        _scorePanel.SetActive(state);
        if (time > 0)
        {
            Invoke("EnableDisableScorePanel", time);
        }
    }

    public bool GetEnabled()
    {
        return _scorePanel.gameObject.activeSelf;
    }

    private void Update()
    {
        if (!CoreModel.QuarkTournament.IsRoomReady)
        {
            return;
        }

        UpdateRoundTime();

        if (Utilities.IsMobilePlatform() == false)
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                _scorePanel.SetActive(!_scorePanel.GetActive());
            }
        }
    }

    private void UpdateRoundTime()
    {
        if (_isBombTimer)
        {
            // Counts down by frame time and clamps at zero, so the shown time stops at zero
            // instead of going negative.
            _bombTimerLeft -= Time.deltaTime;
            _bombTimerLeft = _bombTimerLeft > 0 ? _bombTimerLeft : 0;
            TimeSpan t = TimeSpan.FromSeconds(_bombTimerLeft);

            string justTime = _roundTimeString
                .Clear()
                .Append(t.Minutes)
                .Append(':')
                .Append(t.Seconds, 2)
                .ToString();

            _gameTimeField.text = justTime;
        }
        else
        {
            float secs = CoreModel.QuarkTournament.RemainingSeconds;
            // Casting to long drops the fraction, so 75.9 remaining seconds shows as 1 minute 15
            // seconds.
            TimeSpan t = TimeSpan.FromSeconds((long)secs);
            string justTime;
            string fragsText;
            if (CoreModel.QuarkTournament.GameLogic == QuarkRoomLogic.TeamSquad)
            {
                justTime = _roundTimeString
                .Clear()
                .Append(t.Minutes)
                .Append(':')
                .Append(t.Seconds, 2)
                .ToString();

                fragsText = _roundFragString.ToString();
            }
            else
            {
                justTime = _roundTimeString
                .Clear()
                .Append(t.Minutes)
                .Append(':')
                .Append(t.Seconds, 2)
                .ToString();

                fragsText = CreateFragString();
            }
            _gameTimeField.text = justTime;
            _gameFragsField.text = fragsText;
        }
    }

    public void StartBombTimer(float secTime)
    {
        _isBombTimer = true;
        _bombTimerLeft = secTime;
        _gameTimeField.color = Color.red;
        _gameTimeField.fontSize = 30;
    }

    public void ClearBombTimer()
    {
        _isBombTimer = false;
        _gameTimeField.color = Color.white;
        _gameTimeField.fontSize = 25;
    }

    private string CreateFragString()
    {
        int pointsLeftToEnd = CoreModel.QuarkTournament.GetPointsLeftToEnd();
        // Rebuilds the localized text only when the count changes, and uses it as a format string
        // with the count as argument 0; other frames return the cached buffer.
        if (_lastFragsLeft != pointsLeftToEnd)
        {
            _roundFragString = _roundFragString.Clear()
                    .Append(string.Format(I2.Loc.ScriptLocalization.Get("frags left"), pointsLeftToEnd));
            _lastFragsLeft = pointsLeftToEnd;
        }
        return _roundFragString.ToString();
    }

    /// <summary>
    /// Team Squad fills scores and icons, Team Death Match fills only the two scores, and other
    /// modes hide both panels. In both team modes the local player's team goes on the first side.
    /// </summary>
    private void UpdateTeamScores()
    {
        RemoteTournament room = CoreModel.QuarkTournament;
        if (room.GameLogic == QuarkRoomLogic.TeamSquad)
        {
            int teamPlayer = CoreModel.LocalQuarkPlayer.Team;
            int teamOpposite = room.GetTeamOppositeTo(teamPlayer);

            _oppositeTeammates = room.GetTeam(teamOpposite);
            _playerTeammates = room.GetTeam(teamPlayer);

            _team1Score.text = room.GetTeamScore(teamPlayer).ToString();
            _team2Score.text = room.GetTeamScore(teamOpposite).ToString();
            // Icons are filled by count, not by player. With 5 icons, 3 teammates and 2 alive,
            // icons 0 and 1 get the team color, icon 2 the disabled color, and icons 3 and 4 are
            // hidden.
            int playerAlive = room.GetAliveCount(_playerTeammates);
            for (int i = 0; i < _playerIcons.Count; i++)
            {
                if (i < _playerTeammates.Count)
                {
                    if (_playerIcons[i].activeSelf == false)
                        _playerIcons[i].SetActive(true);
                    _playerIcons[i].GetComponent<Image>().color = i < playerAlive ? _playerColorIcon : _disabledColorIcon;
                }
                else if (_playerIcons[i].activeSelf)
                    _playerIcons[i].SetActive(false);
            }

            int oppositeAlive = room.GetAliveCount(_oppositeTeammates);
            for (int i = 0; i < _oppositeIcons.Count; i++)
            {
                if (i < _oppositeTeammates.Count)
                {
                    if (_oppositeIcons[i].activeSelf == false)
                        _oppositeIcons[i].SetActive(true);
                    _oppositeIcons[i].GetComponent<Image>().color = i < oppositeAlive ? _oppositeColorIcon : _disabledColorIcon;
                }
                else if (_oppositeIcons[i].activeSelf)
                    _oppositeIcons[i].SetActive(false);
            }
        }
        else if (room.GameLogic == QuarkRoomLogic.TeamDeathMatch)
        {
            int teamPlayer = CoreModel.LocalQuarkPlayer.Team;
            int teamOpposite = room.GetTeamOppositeTo(teamPlayer);
            _tdmTeam1Score.text = room.GetTeamScore(teamPlayer).ToString();
            _tdmTeam2Score.text = room.GetTeamScore(teamOpposite).ToString();
        }

        _teamSquadPanel.SetActive(room.GameLogic == QuarkRoomLogic.TeamSquad); 
        _tdmPanel.SetActive(room.GameLogic == QuarkRoomLogic.TeamDeathMatch);

        // The bomb panel shows only while a bomb round is running; team 0 sees the first bomb
        // image and every other team sees the second.
        if (room.GameType == QuarkRoomType.BombMode && 
            room.Status == QuarkRoomState.Running)
        {
            bool isTeam1 = CoreModel.LocalQuarkPlayer.Team == 0;
            _bombPanel.SetActive(true);
            _bombTeam1Image.SetActive(isTeam1);
            _bombTeam2Image.SetActive(!isTeam1);
        }
        else
        {
            _bombPanel.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added does nothing for a C# event, so this also holds
        // when Start returned early.
        CoreModel.QuarkTournament.RoomUpdated -= OnRoomUpdated;
    }
}
