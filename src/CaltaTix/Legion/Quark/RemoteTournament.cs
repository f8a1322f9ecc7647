/*
 * Mirrors a server-side match room on the client and re-raises the server's room events as typed
 * C# events. The constructor subscribes HandleEvent to QuarkAccess.RoomEvent. HandleEvent changes
 * the held QuarkRoom and its derived caches, then raises the matching event and finally
 * RoomUpdated. A RoomData event replaces the room and rebuilds the player array, team lists,
 * photon-id lookup and team frag totals, while join and leave events rebuild only the player
 * caches. Kill, Respawn, NotifyRoomLoaded and SentBombActionToServer forward to QuarkAccess.
 * Winner, time and score queries read the cached state, so they need a RoomData event to have
 * arrived first.
 */
using Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;

namespace CaltaTix.Legion.Quark
{

    public class RemoteTournament {
        private QuarkAccess _server;
        private QuarkRoom _room;
        /// <summary>
        /// Kill events index this by the killer's team. In team deathmatch, UpdateTeamFrags
        /// replaces it with Scores minus its first element, e.g. Scores [50, 12, 9] gives [12, 9].
        /// </summary>
        private int[] _teamFragScores = new int[3];
        private QuarkRoomPlayer[] _playersArray;
        private Dictionary<int, QuarkRoomPlayer> _photonIdPlayers;
        private Dictionary<int, List<QuarkRoomPlayer>> _teams;
        /// <summary>
        /// Unity time at which room data arrived or the round went to Running; RemainingSeconds
        /// counts the round from here.
        /// </summary>
        private float _roomUpdatedTimestamp;
        /// <summary>
        /// Unity time of the switch to Reset; RemainingSeconds counts the intermission from here.
        /// </summary>
        private float _roomFinishedTimestamp;
        private float _gameResetSecondsMax = 5;
        /// <summary>
        /// Team keys in dictionary order from the last cache rebuild; only UpatePlayersCache writes
        /// it, PlayerChangeTeam does not.
        /// </summary>
        private int[] _teamIds;

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does not
        /// throw a null reference.
        /// </summary>
        public event Action RoomUpdated = () => {};
        public event Action<List<Reward>> RoundFinished = (rewards) => {};
        public event Action<List<ChestReward>> ChestsReceived = (chests) => {};
        public event Action SubroundFinished = () => {};
        public event Action SubroundRestarted = () => {};
        public event Action<DateTime> TotalRespawn = (invincibleExpireDate) => {};
        public event Action<QuarkRoomState> StateUpdated = (state) => {};
        public event Action<int, DateTime> PlayerSpawned = (profileId, invincibleExpireDate) => {};
        public event Action<QuarkRoomPlayer, QuarkRoomPlayer, int, int> OnKill = (killer, victim, weapon, killEvent) => {};
        public event Action<QuarkRoomPlayer> OnPlayerJoined = (player) => {};
        public event Action<QuarkRoomPlayer> OnPlayerLeft = (player) => {};
        public event Action CreateRoom = () => {};
        public event Action JoinRoom = () => {};
        public event Action PlayerCheatDisconnect = () => {};
        public event Action<BombActionType, int, int, float> OnBombAction = (bombActionType, playerId, position, timerSecs) => {};

        /// <summary>
        /// The room stays null until the first RoomData event, so room-dependent members fail or
        /// return defaults before then.
        /// </summary>
        public RemoteTournament(QuarkAccess server) {
            _server = server;
            _server.RoomEvent += HandleEvent;
        }

        /// <summary>
        /// One shared list returned by GetTeam for unknown teams in every instance; callers must
        /// not add to it.
        /// </summary>
        private static List<QuarkRoomPlayer> _emptyTeam = new List<QuarkRoomPlayer>();

        public QuarkRoom Room { 
            get { return _room; }
        }

        public int RoundTime { 
            get; set;
        }

        /// <summary>
        /// Reads _room without a null check, so it needs a loaded room; the same holds for
        /// IsCustomGame, GameType, GameLogic, Status and RoomName.
        /// </summary>
        public int MaxRoundTime { 
            get { return _room.Params.MaxRoundTime; }
        }

        /// <summary>
        /// After the room enters Running this is -1; on Reset it holds a player id in deathmatch,
        /// or a team index in team modes, with -1 for a team tie.
        /// </summary>
        public int Winner { 
            get; set; 
        }

        public int NextMapId {
            get; private set;
        }
        public int MaxPlayersCount {
            get { return _room.Params.MaxUsersCount; }
        }
        public bool IsStarted {
            get {
                return _room != null && _room.Status == QuarkRoomState.Running;
            }
        }
        public bool IsFinished {
            get {
                return _room != null && _room.Status == QuarkRoomState.Reset;
            }
        }
        public bool IsSubroundFinished {
            get; private set;
        }
        public bool IsWaitingForStart {
            get {
                return _room != null && _room.Status == QuarkRoomState.Wait;
            }
        }
        public bool RequireTeams {
            get {
                return _room != null && _room.IsTeamsRequired;
            }
        }
        public bool IsRespawnAllowed { 
            get; private set;
        }
        public bool UnexpectedError { get; set; }
        public bool IsRoomReady {
            get {
                return _room != null;
            }
        }
        public bool IsCustomGame {
            get { return _room.IsCustom; }
        }
        public bool IsManuallyShoot {
            get { return _room != null && _room.Params.IsManualShoot; }
        }
        public bool IsHardcoreMod {
            get { return _room != null && _room.Params.IsHardcoreMode; }
        }
        public bool IsAutoChangeMap {
            get { return _room != null && _room.Params.IsAutoChangeMap; }
        }
        public bool IsOnlyKnife {
            get { return _room != null && _room.Params.IsOnlyKnife; }
        }
        public QuarkRoomType GameType {
            get { return _room.RoomType; }
        }
        public QuarkRoomLogic GameLogic {
            get { return _room.RoomLogic; }
        }
        public QuarkRoomState Status {
            get { return _room.Status; }
        }

        /// <summary>
        /// Compares the event against each known kind in turn, applies at most one branch, and then
        /// raises RoomUpdated. If a branch throws, its own event and RoomUpdated are not raised.
        /// The state branches write _room.Status, so they need a loaded room.
        /// </summary>
        private void HandleEvent(RoomEvent roomEvent, SimpleJSON.JSONNode rawData) {
            if (roomEvent == RoomEvent.UnexpectedError) {
                UnexpectedError = true;
            } else if (roomEvent == RoomEvent.StateToWait) {
                _room.Status = QuarkRoomState.Wait;
                StateUpdated(_room.Status);
            } else if (roomEvent == RoomEvent.StateToRunning) {
                _room.Status = QuarkRoomState.Running;
                _roomUpdatedTimestamp = UnityEngine.Time.time;
                // Clears the previous result so IsPlayerWinner does not match a stale winner while
                // the round runs.
                Winner = -1;
                StateUpdated(_room.Status);
            } else if (roomEvent == RoomEvent.StateToReset) {
                // Round time and next map are stored before the winner is computed, so
                // StateUpdated handlers see all three. An unsupported game logic throws from
                // CalculateWinner before StateUpdated fires.
                RoundTime = rawData["seconds"].AsInt;
                NextMapId = rawData["map_id"].AsInt;
                _room.Status = QuarkRoomState.Reset;
                _roomFinishedTimestamp = UnityEngine.Time.time;
                Winner = CalculateWinner();
                StateUpdated(_room.Status);
            } else if (roomEvent == RoomEvent.RoundFinished) {
                IsSubroundFinished = true;
                // Subround scores replace the room scores wholesale; the team-squad winner and
                // score queries read them from here.
                _room.Scores = rawData["room_type_data"].Deserialize<List<int>>();
                SubroundFinished();
            } else if (roomEvent == RoomEvent.StartRound) {
                IsSubroundFinished = false;
                // Clears the per-subround elimination mark; IsActive is left alone and is restored
                // only by PlayerRespawn.
                for (int i = 0; i < _playersArray.Length; i++) {
                    _playersArray[i].IsWasted = false;
                }
                SubroundRestarted();
            } else if (roomEvent == RoomEvent.PlayerJoined) {
                QuarkRoomPlayer newPlayer = rawData.Deserialize<QuarkRoomPlayer>();
                // A duplicate id throws before OnPlayerJoined. The caches are rebuilt only after
                // the handlers run, so during OnPlayerJoined Players and GetTeam still lack the
                // newcomer, but GetRoomPlayer finds them.
                if (!_room.Players.ContainsKey(newPlayer.Id)) {
                    _room.Players.Add(newPlayer.Id, newPlayer);
                } else {
                    throw new InvalidOperationException("Player " + newPlayer.Name + "(" + newPlayer.Id + ") already exists in room");
                }
                OnPlayerJoined(newPlayer);
                UpatePlayersCache();
            } else if (roomEvent == RoomEvent.PlayerLeft) {
                int id = rawData["id"].AsInt;
                // Handlers get the player before removal, so they can still read it; an id not in
                // the room throws from the dictionary indexer.
                OnPlayerLeft(_room.Players[id]);
                _room.Players.Remove(id);
                UpatePlayersCache();
            } else if (roomEvent == RoomEvent.PlayerKill) {
                int killerId = rawData["user_id"].AsInt;
                int victimId = rawData["killed_user_id"].AsInt;
                int weaponId = rawData["weapon_id"].AsInt;
                int killEvent = rawData["kill_event"].AsInt;

                QuarkRoomPlayer killer = GetRoomPlayer(killerId);
                QuarkRoomPlayer victim = GetRoomPlayer(victimId);
                // Credits a frag only for a kill of a non-ally other than oneself, so suicides and
                // team kills only add a death. Outside team modes IsAllies is false, so every kill
                // of another player counts. Example: a team 1 player kills a team 0 player, which
                // adds one to the killer's KillCount and to _teamFragScores[1].
                if (!IsAllies(killer, victim) && killer.Id != victim.Id) {
                    killer.KillCount++;
                    _teamFragScores[killer.Team]++;
                }
                victim.DeathCount++;
                // The victim stays inactive until PlayerRespawn and counts as wasted until
                // StartRound; GetAliveCount excludes them meanwhile.
                victim.IsActive = false;
                victim.IsWasted = true;
                OnKill(killer, victim, weaponId, killEvent);
            } else if (roomEvent == RoomEvent.RoomData) {
                // Replaces the whole room rather than merging, then rebuilds the caches and frag
                // totals that most queries depend on.
                QuarkRoom newRoom = rawData.Deserialize<QuarkRoom>();
                _room = newRoom;
                _roomUpdatedTimestamp = UnityEngine.Time.time;
                UpatePlayersCache();
                UpdateTeamFrags();
            } else if (roomEvent == RoomEvent.PlayerRespawn) {
                int playerId = rawData["id"].AsInt;
                // A missing expiry field falls back to timestamp 0 before conversion; TotalRespawn
                // does the same.
                long invincibleExpireDateSeconds = rawData["invincible_expire_at"] != null ? rawData["invincible_expire_at"].AsLong : 0;
                DateTime invincibleExpireDate = Utilities.UnixTimeStampToDateTime(invincibleExpireDateSeconds);
                // The id here is a room player id (the Players key), not a photon id; an unknown
                // id throws.
                _room.Players[playerId].IsActive = true;
                PlayerSpawned(playerId, invincibleExpireDate);
            } else if (roomEvent == RoomEvent.RoomFinalStatistics) {
                List<Reward> rewards = rawData.Deserialize<List<Reward>>();
                RoundFinished(rewards);
            }
            else if (roomEvent == RoomEvent.Disconnected) {
                // Uses the matchmaking singleton's disconnect when it exists, otherwise
                // disconnects Photon directly.
                if (PW_Matchmaking.Instance != null) {
                    PW_Matchmaking.Instance.SafeDisconnect();
                } else {
                    PhotonNetwork.Disconnect();
                }
            } else if (roomEvent == RoomEvent.RespawnAllowed) {
                // Stays true until Respawn sends a request.
                IsRespawnAllowed = true;
            } else if (roomEvent == RoomEvent.PlayerChangedTeam) {
                int playerId = rawData["id"].AsInt;
                int teamId = rawData["team"].AsInt;
                PlayerChangeTeam(playerId, teamId);
            } else if (roomEvent == RoomEvent.TotalRespawn) {
                long invincibleExpireDateSeconds = rawData["invincible_expire_at"] != null ? rawData["invincible_expire_at"].AsLong : 0;
                DateTime invincibleExpireDate = Utilities.UnixTimeStampToDateTime(invincibleExpireDateSeconds);
                TotalRespawn(invincibleExpireDate);
            } else if (roomEvent == RoomEvent.RoomCreate) {
                CreateRoom();
            } else if (roomEvent == RoomEvent.RoomLoaded) {
                JoinRoom();
            } else if (roomEvent == RoomEvent.DroppedChests) {
                List<ChestReward> chests = rawData.Deserialize<List<ChestReward>>();
                ChestsReceived(chests);
            } else if (roomEvent == RoomEvent.PlayerCheatDisconnect)
            {
                PlayerCheatDisconnect();
            } else if (roomEvent == RoomEvent.BombAction)
            {
                HandleBombActionEvent(rawData);
            }
            RoomUpdated();
        }

        /// <summary>
        /// Groups players by their Team value into fresh lists and maps each PhotonId to its
        /// player, with the last one kept if two share an id. Throws when the room has no players
        /// table.
        /// </summary>
        private void UpatePlayersCache() {
            if (_room.Players == null) {
                throw new System.InvalidOperationException("Players table not initialized or deserialized");
            }
            _playersArray = _room.Players.Values.ToArray();
            _teams = new Dictionary<int, List<QuarkRoomPlayer>>();
            _photonIdPlayers = new Dictionary<int, QuarkRoomPlayer>();
            for (int i = 0; i < _playersArray.Length; i++) {
                QuarkRoomPlayer player = _playersArray[i];
                int team = player.Team;
                if (!_teams.ContainsKey(team)) {
                    _teams.Add(team, new List<QuarkRoomPlayer>());
                }
                _teams[team].Add(player);
                _photonIdPlayers[player.PhotonId] = player;
            }
            _teamIds = _teams.Keys.ToArray();
        }

        /// <summary>
        /// Only team deathmatch keeps frag totals here. Scores[0] holds the target score
        /// (GetPointsLeftToEnd reads it that way), and each later entry is a team total. Example:
        /// [50, 12, 9] gives frags [12, 9].
        /// </summary>
        private void UpdateTeamFrags() {
            if (_room.RoomLogic != QuarkRoomLogic.TeamDeathMatch) {
                return;
            }
            _teamFragScores = new int[_room.Scores.Count - 1];
            for (int i = 0; i < _teamFragScores.Length; i++) {
                _teamFragScores[i] = _room.Scores[i + 1];
            }
        }
        
        /// <summary>
        /// Does nothing if the player is already in the target team's list. Otherwise it adds the
        /// player there (creating the list), removes them from the old team's list, drops that list
        /// if it becomes empty, and finally updates Team. The old team's key must exist in _teams.
        /// _playersArray holds the same player objects, so they see the new Team without a rebuild.
        /// </summary>
        private void PlayerChangeTeam(int playerID, int teamID) {
            if (_teams.ContainsKey(teamID) == false || _teams [teamID].Any (player => player.Id.Equals (playerID)) == false) {
                int oldTeamID = _room.Players [playerID].Team;
                if (_teams.ContainsKey (teamID) == false)
                    _teams.Add (teamID, new List<QuarkRoomPlayer>(){ _room.Players[playerID] });
                else
                    _teams [teamID].Add(_room.Players[playerID]);
                if (_teams [oldTeamID].Any (player => player.Id.Equals (playerID))) {
                    _teams [oldTeamID].Remove (_room.Players[playerID]);
                    if (_teams [oldTeamID].Count == 0)
                        _teams.Remove (oldTeamID);
                }
                _room.Players [playerID].Team = teamID;
            }
        }

        /// <summary>
        /// Only sends the request; local kill and death counters change only when a PlayerKill
        /// event is handled.
        /// </summary>
        public void Kill(int weaponId, int userId, List<int> assists, int killEvent, string droppedWeaponHash, int dropId) {
            _server.RoomKill(weaponId, userId, assists, killEvent, droppedWeaponHash, dropId);
        }

        public void Respawn() {
            _server.RoomRespawn();
            // Clears the flag right after sending, so another respawn waits for a new
            // RespawnAllowed event.
            IsRespawnAllowed = false;
        }

        public void NotifyRoomLoaded(int photonUserId)
        {
            _server.NotifyRoomLoaded(photonUserId);
        }

        /// <summary>
        /// Drops the room, but the player array, team lists and photon lookup keep their last
        /// values until the next RoomData event rebuilds them.
        /// </summary>
        public void Reset()
        {
            UnexpectedError = false;
            _room = null;
            IsSubroundFinished = false;
        }

        public QuarkRoomPlayer[] Players {
            get { return _playersArray; }
        }

        /// <summary>
        /// Throws InvalidOperationException when there is no room, no players table, or no such id;
        /// IsRoomPlayerExists tests the same three cases and returns false instead.
        /// </summary>
        public QuarkRoomPlayer GetRoomPlayer(int id) {
            
            if (_room == null) {
                throw new System.InvalidOperationException("Room not initialized");
            }
            Dictionary<int, QuarkRoomPlayer> players = _room.Players;
            if (players == null) {
                throw new System.InvalidOperationException("Players table not initialized or deserialized");
            }
            if (!players.ContainsKey(id)) {
                throw new System.InvalidOperationException("No player with id " + id);
            }
            return players[id];
        }

        public bool IsRoomPlayerExists(int id) {

            if (_room == null) {
                return false;
            }
            Dictionary<int, QuarkRoomPlayer> players = _room.Players;
            if (players == null) {
                return false;
            }
            return players.ContainsKey(id);
        }

        /// <summary>
        /// Looks up the photon-id cache, so a player is found only after the cache rebuild that
        /// follows their join event.
        /// </summary>
        public QuarkRoomPlayer GetRoomPlayerByPhotonId(int photonId) {
            if (!IsRoomReady) {
                throw new System.InvalidOperationException("Room is not loaded yet.");
            }
            if (!_photonIdPlayers.ContainsKey(photonId)) {
                throw new System.InvalidOperationException("Can not find player with id " + photonId);
            }
            return _photonIdPlayers[photonId];
        }

        public bool IsPlayerInQuarkRoom(int photonId) {
            if (!IsRoomReady) {
                return false;
            }
            return _photonIdPlayers.ContainsKey(photonId);
        }
        public int RoomId {
            get { return _room == null ? 0 : _room.Id; }
        }
        public string RoomName {
            get { return CreateRoomName(_room.Id, _room.IsCustom); }
        }
        /// <summary>
        /// Example: room 42 gives "42_c" when custom and "42_r" otherwise.
        /// </summary>
        public static string CreateRoomName(int roomId, bool isCustom) {
            return roomId.ToString() + "_" + (isCustom ? "c" : "r");
        }

        /// <summary>
        /// Returns the live cached list, so changes to it change the cached team.
        /// </summary>
        public List<QuarkRoomPlayer> GetTeam(int teamId) {
            if (!_teams.ContainsKey(teamId)) {
                return _emptyTeam;
            }
            return _teams[teamId];
        }

        /// <summary>
        /// Returns the first team id in _teamIds that differs from the given one, or -1 when there
        /// is none. Example: _teamIds [0, 1] and team 0 gives 1.
        /// </summary>
        public int GetTeamOppositeTo(int team) {
            for (int i = 0; i < _teamIds.Length; i++)
            {
                int teamId = _teamIds[i];
                if (teamId != team) {
                    return teamId;
                }
            }
            return -1;
        }

        /// <summary>
        /// A switch is allowed when only one team exists, or when the other team has strictly fewer
        /// players. Example: with 4 players in the player's team and 3 in the other, the player may
        /// switch; with 3 and 3 they may not.
        /// </summary>
        public bool CanChangeTeam(QuarkRoomPlayer player) {
            int otherTeam = GetTeamOppositeTo(player.Team);
            bool result = _teams.Count == 1 || (
              IsRoomReady
              && _teams.ContainsKey(otherTeam) && _teams.ContainsKey(player.Team)
              && _teams[otherTeam].Count < _teams[player.Team].Count
            );
            return result;
        }

        public int RemainingSeconds {
            get {
                // Returns 0 with no room or while waiting for start; the result is clamped at 0
                // below.
                if (!IsRoomReady || IsWaitingForStart) {
                    return 0;
                }
                int seconds;
                if (IsFinished) {
                    seconds = (int)(_roomFinishedTimestamp + _room.MaxIntermissionTime - UnityEngine.Time.time);
                } else {
                    // The round countdown subtracts time elapsed locally plus the time already
                    // elapsed when the room data arrived. Example: MaxRoundTime 600, 100 seconds
                    // elapsed on arrival and 30 seconds since the timestamp gives 600 - (30 + 100)
                    // = 470.
                    seconds = MaxRoundTime - ((int)UnityEngine.Time.time - (int)_roomUpdatedTimestamp + _room.TimeElaplsedOnArrival);
                }
                return seconds < 0 ? 0 : seconds;
            }
        }

        /// <summary>
        /// Outside team modes nobody is an ally, not even a player with themselves.
        /// </summary>
        public bool IsAllies(QuarkRoomPlayer one, QuarkRoomPlayer two) {
            if (!RequireTeams) {
                return false;
            }
            return one.Team == two.Team;
        }

        public int CalculateWinner() {
            if (GameLogic == QuarkRoomLogic.DeathMatch) {
                return GetDeathMatchWinner();
            } else if (GameLogic == QuarkRoomLogic.TeamDeathMatch) {
                return GetTeamDeathMatchWinner();
            } else if (GameLogic == QuarkRoomLogic.TeamSquad) {
                return GetTeamSquadWinner();
            }
            throw new NotSupportedException(Utilities.Format("Game mode {0} not supported", GameLogic));
        }

        /// <summary>
        /// Team 0 wins if any of its players is still active, otherwise team 1; throws when there
        /// is no team 0 list.
        /// </summary>
        public int CalculateWinnerSubround() {
            return _teams[0].Any(player => player.IsActive) ? 0 : 1;
        }

        /// <summary>
        /// Picks the highest KillCount; the comparison is strict, so a tie keeps the earlier player
        /// in the array. Needs at least one player in the cache.
        /// </summary>
        private int GetDeathMatchWinner() {
            QuarkRoomPlayer winner = _playersArray[0];
            if (_playersArray.Length == 1) {
                return winner.Id;
            }
            for (int i = 0; i < _playersArray.Length; i++) {
                QuarkRoomPlayer player = _playersArray[i];
                if (player.KillCount > winner.KillCount) {
                    winner = player;
                }
            }
            return winner.Id;
        }

        /// <summary>
        /// Compares only the first two frag totals. Example: [12, 9] gives team 0 and [9, 9] gives
        /// -1; more than two totals throw.
        /// </summary>
        private int GetTeamDeathMatchWinner() {
            int[] frags = _teamFragScores;
            if (frags.Length > 2) {
                throw new NotSupportedException("3 or more teams are not supported");
            }
            if (frags[0] == frags[1]) {
                return -1;
            } else if (frags[0] > frags[1]) {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Unlike team deathmatch, here Scores[0] and Scores[1] are the two team scores themselves.
        /// Example: [3, 5] gives team 1.
        /// </summary>
        private int GetTeamSquadWinner() {
            List<int> scores = _room.Scores; 
            if (scores.Count > 2) {
                throw new NotSupportedException("3 or more teams are not supported");
            }
            if (scores[0] == scores[1]) {
                return -1;
            } else if (scores[0] > scores[1]) {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Team squad returns 0. The other modes take Scores[0] as the target. Example: target 50
        /// and best score 12 leave 38, clamped at 0 once the target is passed.
        /// </summary>
        public int GetPointsLeftToEnd() {
            if (GameLogic == QuarkRoomLogic.TeamSquad) {
                return 0;
            }
            int maxScoreToWin = _room.Scores[0];
            if (GameLogic == QuarkRoomLogic.DeathMatch) {
                int scoreLeft = maxScoreToWin - GetBestPlayerScore();
                return scoreLeft < 0 ? 0 : scoreLeft;
            } else if (GameLogic == QuarkRoomLogic.TeamDeathMatch) {
                int scoreLeft = maxScoreToWin - GetBestTeamFragScore();
                return scoreLeft < 0 ? 0 : scoreLeft;
            }
            throw new NotSupportedException("Does not support mode " + GameLogic);
        }

        /// <summary>
        /// Starts at 0, so an empty player list gives 0.
        /// </summary>
        public int GetBestPlayerScore() {
            int result = 0;
            for (int i = 0; i < _playersArray.Length; i++) {
                QuarkRoomPlayer player = _playersArray[i];
                if (player.KillCount > result) {
                    result = player.KillCount;
                }
            }
            return result;
        }

        public int GetBestTeamFragScore() {
            int[] frags = _teamFragScores;
            int result = 0;
            for (int i = 0; i < frags.Length; i++) {
                if (frags[i] > result) {
                    result = frags[i];
                }
            }
            return result;
        }

        /// <summary>
        /// A player counts only when active and not marked wasted in the current subround.
        /// </summary>
        public int GetAliveCount(List<QuarkRoomPlayer> players) {
            int result = 0;
            for (int i = 0; i < players.Count; i++) {
                if (!players[i].IsWasted && players[i].IsActive) {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Team squad returns 0 for a team index outside Scores; team deathmatch checks bounds;
        /// other modes always give 0.
        /// </summary>
        public int GetTeamScore(int teamId) {
            if (GameLogic == QuarkRoomLogic.TeamSquad) {
                return _room.Scores.ElementAtOrDefault(teamId);
            } else if (GameLogic == QuarkRoomLogic.TeamDeathMatch && teamId >= 0 && _teamFragScores.Length > teamId) {
                return _teamFragScores[teamId];
            }
            return 0;
        }

        public bool IsPlayerWinner(int playerId) {
            if (RequireTeams) {
                // In team modes Winner holds a team index, so the player's team is compared;
                // otherwise it holds a player id. Throws for an unknown player.
                QuarkRoomPlayer player = GetRoomPlayer(playerId);
                return player.Team == Winner;
            }
            return playerId == Winner;
        }

        /// <summary>
        /// Reads the event kind from "bomb_event" and any extra values from the nested "params"
        /// object, then raises OnBombAction.
        /// </summary>
        public void HandleBombActionEvent(SimpleJSON.JSONNode rawData) {
            BombActionType bombActionType = (BombActionType)rawData["bomb_event"].AsInt;
            // -1 marks fields the given bomb event does not carry: only PickBomb sets the player
            // and only PlantBomb sets position and seconds.
            int offenderId = -1;
            float timerSecs = -1;
            int pos = -1;

            if (bombActionType == BombActionType.PickBomb) {
                offenderId = rawData["params"]["user_id"].AsInt;
            }
            if (bombActionType == BombActionType.PlantBomb) {
                pos = rawData["params"]["position"].AsInt;
                timerSecs = rawData["params"]["seconds"].AsFloat;
            }
            OnBombAction(bombActionType, offenderId, pos, timerSecs);
        }
        /// <summary>
        /// The setpoint index defaults to -1 when the action has no setpoint.
        /// </summary>
        public void SentBombActionToServer(BombActionType bombActionType, int setpointIndex = -1)
        {
            _server.SendBombModeEvent(bombActionType, setpointIndex);
        }
    }
}
