/*
 * Fills the scoreboard table every frame while the room is ready. Modes without teams get a single
 * sorted list; team modes put the local team on the left and the opposite team on a right part
 * that appears only when that team has players. Rows are clones of _firstTableElement, added or
 * destroyed to match the player count, and each row is then given its player and refreshed.
 * Clicking a row swaps the table for that player's battle profile.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreUiTable : LegionBehaviour
{
    public GameObject _table;
    public GameObject _rightTable;
    public GameObject _rightPart;
    public GameObject _firstTableElement;
    public PlayerBattleProfileUI _battleProfileUi;

    public GameObject _manuallyShoot;
    public GameObject _hardcoreMode;
    public GameObject _autoChangeMap;
    public GameObject _knifeOnly;

    public Text _gameTitle;
    public Text _playerCountLabel;
    public Text _serverName;

    private List<QuarkRoomPlayer> _playerTeammates;
    private List<QuarkRoomPlayer> _oppositeTeammates;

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

    void Start()
    {
        // Hidden at start; UpdateTwoTeamTable shows it again when the other team has players.
        _rightPart.SetActive(false);
    }

    void Update()
    {
        if (!CoreModel.QuarkTournament.IsRoomReady)
        {
            return;
        }

        if (_playerCountLabel != null)
        {
            _playerCountLabel.text = CoreModel.QuarkTournament.Players.Length.ToString();
        }

        if (_gameTitle != null)
        {
            _gameTitle.text = I2.Loc.ScriptLocalization.Get(Utilities.GetRoundTypeLocalizationString(CoreModel.QuarkTournament.GameType));
        }

        // RequireTeams picks the layout; the optional labels and flags below are null-checked, so
        // a table prefab can leave them unassigned.
        if (CoreModel.QuarkTournament.RequireTeams)
        {
            UpdateTwoTeamTable();
        }
        else
        {
            UpdateSingleColoumnTable();
        }
        if (_serverName != null)
        {
            _serverName.text = RoomName;
        }
        if (_manuallyShoot != null)
        {
            _manuallyShoot.SetActive(CoreModel.QuarkTournament.IsManuallyShoot);
        }
        if (_hardcoreMode != null)
        {
            _hardcoreMode.SetActive(CoreModel.QuarkTournament.IsHardcoreMod);
        }
        if (_autoChangeMap != null)
        {
            _autoChangeMap.SetActive(CoreModel.QuarkTournament.IsAutoChangeMap);
        }
        if (_knifeOnly != null)
        {
            _knifeOnly.SetActive(CoreModel.QuarkTournament.IsOnlyKnife);
        }

    }

    private void UpdateSingleColoumnTable()
    {
        _rightPart.SetActive(false);

        QuarkRoomPlayer[] players = CoreModel.QuarkTournament.Players;
        if (players.Length > 1)
        {
            // Sorts the array returned by Players in place, in PlayerTableSort order.
            Array.Sort(players, PlayerTableSort);
        }
        SetPlayers(_table, players);
    }

    private void UpdateTwoTeamTable()
    {
        int teamPlayer = CoreModel.LocalQuarkPlayer.Team;
        int teamOpposite = CoreModel.QuarkTournament.GetTeamOppositeTo(teamPlayer);

        _playerTeammates = CoreModel.QuarkTournament.GetTeam(teamPlayer);
        _playerTeammates.Sort(PlayerTableSort);
        SetPlayers(_table, _playerTeammates.ToArray());

        _oppositeTeammates = CoreModel.QuarkTournament.GetTeam(teamOpposite);
        bool activeRightPart = _oppositeTeammates.Count > 0;
        _rightPart.SetActive(activeRightPart);
        if (activeRightPart)
        {
            _oppositeTeammates.Sort(PlayerTableSort);
            SetPlayers(_rightTable, _oppositeTeammates.ToArray());
        }
    }

    /// <summary>
    /// Comparison for Sort: more kills first, then fewer deaths, then lower Id. Two players with 10
    /// kills each and 3 and 5 deaths give 0 on kills, then 3 - 5 = -2, so the player with 3 deaths
    /// comes first.
    /// </summary>
    private int PlayerTableSort(QuarkRoomPlayer first, QuarkRoomPlayer second)
    {
        int killsA = first.KillCount;
        int kilssB = second.KillCount;
        int toRet = kilssB - killsA;
        if (toRet == 0)
        {
            int deaths1 = first.DeathCount;
            int deaths2 = second.DeathCount;
            toRet = deaths1 - deaths2; ;
        }
        if (toRet == 0)
        {
            toRet = first.Id - second.Id;
        }
        return toRet;
    }

    private void SetPlayers(GameObject coloumn, QuarkRoomPlayer[] players)
    {
        SetRowCount(coloumn, players.Length);

        int playerIndex = 0;
        // Destroy takes effect at the end of the frame, so rows removed by SetRowCount are still
        // enumerated here; the index check skips them instead of reading past the players array.
        foreach (Transform child in coloumn.transform)
        {
            if (playerIndex >= players.Length)
            {
                continue;
            }

            QuarkRoomPlayer qPlayer = players[playerIndex++];
            ScoreUiTableElement element = child.GetComponent<ScoreUiTableElement>();

            element.Data = qPlayer;
            element.UpdateData();

            child.gameObject.SetActive(true);
        }
    }

    private void SetRowCount(GameObject coloumn, int count)
    {
        Transform container = coloumn.transform;
        int currentCount = container.childCount;
        if (currentCount == count)
        {
            return;
        }

        // currentCount stays fixed during the loop, so every pass either adds or removes. Going
        // from 6 rows to 4 destroys children 5 and then 4, which are the last ones.
        int difference = Math.Abs(count - currentCount);
        for (int i = 0; i < difference; ++i)
        {
            if (currentCount < count)
            {

                GameObject element = Instantiate<GameObject>(_firstTableElement);
                // Passing false keeps the template's local layout values instead of preserving its
                // world position.
                element.transform.SetParent(container, false);
            }
            else if (currentCount > count)
            {
                int toDestroyIndex = currentCount - 1 - i;
                GameObject toDestroy = container.GetChild(toDestroyIndex).gameObject;
                Destroy(toDestroy);
            }
        }
    }


    public void OnPlayerClicked(ScoreUiTableElement element)
    {
        // The table hides itself while the profile is shown; OnEnable hides the profile again when
        // the table comes back.
        _battleProfileUi.SetPlayer(element.Data);
        _battleProfileUi.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if (_battleProfileUi != null)
        {
            _battleProfileUi.gameObject.SetActive(false);
        }
    }
}
