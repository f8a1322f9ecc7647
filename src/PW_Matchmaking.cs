/*
 * Manages the Photon side of a match scene and ties it to the Quark tournament room. Start reports
 * the local Photon player ID as loaded and listens for Quark players leaving, whom the master
 * client then drops from Photon. Update connects once; Photon's callbacks then join a random room
 * or create one, and the first frame inside a room spawns the networked player and the game mode.
 * Leaving the room or lobby and losing the connection each lead to the main menu, which is loaded
 * at most once.
 */
#region

using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using Photon;
using UnityEngine;
using System.Linq;
using CaltaTix.Legion.Quark;

#endregion

public class PW_Matchmaking : LegionBehaviour
{
    public static PW_Matchmaking Instance;

    public bool AutoConnect = true;

    public byte Version = 1;

    private bool _connectInUpdate = true;
    private bool _isJoinedRoom;
    private bool _isConnected;
    private bool _playerWasCreated;
    private bool _loadingMainMenu;
    /// <summary>
    /// Set by SafeDisconnect so that OnLeftRoom can tell a requested disconnect from a lost
    /// connection. It is cleared again in OnDisconnectedFromPhoton.
    /// </summary>
    private bool _isExpectedDisconnect;

    private void Awake()
    {
        Instance = this;
    }

    public virtual void Start()
    {
        if (PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            PhotonNetwork.isMessageQueueRunning = true;
            _isConnected = true;
        }

        CoreModel.QuarkTournament.NotifyRoomLoaded(PhotonNetwork.player.ID);

        CoreModel.QuarkTournament.OnPlayerLeft += OnQuarkPlayerLeft;
    }

    void OnDestroy()
    {
        CoreModel.QuarkTournament.OnPlayerLeft -= OnQuarkPlayerLeft;
    }

    void OnQuarkPlayerLeft(QuarkRoomPlayer quarkRoomPlayer)
    {
        // If it is currently a master client kick the player from the photon network
        if (PhotonNetwork.player.isMasterClient)
        {
            PhotonPlayer photonPlayer = PhotonPlayer.Find(quarkRoomPlayer.PhotonId);
            if (photonPlayer != null)
            {
                // CloseConnection is a master-client operation in Photon. A player no longer found
                // in Photon is skipped.
                PhotonNetwork.CloseConnection(photonPlayer);               
            }
        }
    }

    public virtual void Update()
    {

        // Room entry is detected by polling PhotonNetwork.room rather than through the
        // OnJoinedRoom callback, so it also fires when the scene starts already inside a room. The
        // flag limits it to once.
        if (_isJoinedRoom == false && PhotonNetwork.room != null)
        {
            OnJoinedRoom1();
            _isJoinedRoom = true;
        }

        // #Critical, we must first and foremost connect to Photon Online Server.
        if (_isConnected == false && _connectInUpdate && AutoConnect && !PhotonNetwork.connected)
        {
            _connectInUpdate = false;

            // Photon only matches clients with the same game version string, e.g. Version 1 in
            // level 3 gives "1.3". _connectInUpdate makes this a single attempt.
            PhotonNetwork.ConnectUsingSettings(Version + "." + Application.loadedLevel);
        }
    }

    private bool IsSyncedWithAllNetworkPlayers()
    {
        foreach (NetworkPlayer player in NetworkPlayer.PlayerList)
        {
            if (player.IsSynced == false)
            {
                return false;
            }
        }

        return true;
    }

    public virtual void OnConnectedToMaster()
    {

        if (PhotonNetwork.networkingPeer.AvailableRegions != null)
        {
            Debug.LogWarning(
                "List of available regions counts " + PhotonNetwork.networkingPeer.AvailableRegions.Count + ". First: " +
                PhotonNetwork.networkingPeer.AvailableRegions[0] + " \t Current Region: " + PhotonNetwork.networkingPeer.CloudRegion);
        }

        PhotonNetwork.JoinRandomRoom();
    }

    public virtual void OnPhotonRandomJoinFailed()
    {
        // #Critical: We failed to join a random room, maybe none exists or they are all full. No worries, we create a new room.
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.maxPlayers = 8;
        // A null name lets the server assign one, and the room holds at most 8 players.
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }


    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
    }

    public void OnJoinedRoom1()
    {
        CreatePlayerObject();
        CreateGameMode();
        _loadingMainMenu = false;
    }

    private void CreatePlayerObject()
    {
        if (_playerWasCreated)
        {
            return;
        }

        GameObject player = PhotonNetwork.Instantiate("NetworkFPSPlayer", Vector3.zero, Quaternion.identity, 0);
        player.SetActive(true);
        _playerWasCreated = true;
    }

    private void CreateGameMode()
    {
        var tmp = PrefabService.LoadPrefab("GameMode"); 

        Instantiate(tmp, Vector3.zero, Quaternion.identity);
    }

    public void OnJoinedLobby()
    {
    }


    public void OnDisconnectedFromPhoton()
    {
        if (CoreModel.QuarkTournament.IsRoomReady)
        {
            CoreModel.LeaveQuarkRoom();
        }
       
        _isExpectedDisconnect = false;
        // Skipped when a menu load is already under way, e.g. one started by OnLeftRoom before the
        // disconnect arrives.
        if (!_loadingMainMenu)
        {
            GoToMainMenu();
        }
    }

    public void OnLeftRoom()
    {
        // Leaving a room during a map change is not treated as leaving the match.
        if (MapManager.IsMapChanging)
        {
            return;
        }

        // The state message is queued only for an unrequested loss of Photon while Quark is still
        // connected.
        if (CoreModel.Quark.IsConnected && !_isExpectedDisconnect)
        {
           LegionStateMachine stateMachine = FindObjectOfType<LegionStateMachine>();
            stateMachine.AddStateMessage(LegionStateMessageType.DISCONNECT_FROM_PHOTON, LegionState.MAINMENU);
        }


        CoreModel.LeaveQuarkRoom();
        GoToMainMenu(); 
    }

    public void OnLeftLobby()
    {
        CoreModel.LeaveQuarkRoom();
        GoToMainMenu();
    }
    private void OnApplicationPause(bool pause)
    {
        // In the editor and the Windows player, a pause does not disconnect. Elsewhere the match
        // is dropped as an expected disconnect.
        if (pause && !Application.isEditor)
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return;
            }
            SafeDisconnect();
        }
    }

    public void ExitToMainMenu()
    {
        SafeDisconnect();
    }

    protected void GoToMainMenu()
    {
        // Several callbacks can fire for one exit, e.g. OnLeftRoom then OnDisconnectedFromPhoton,
        // and only the first loads the scene.
        if (_loadingMainMenu)
        {
            return;
        }
        _loadingMainMenu = true;
        Application.LoadLevel("MainMenu");
    }

    public void SafeDisconnect()
    {
        _isExpectedDisconnect = true;
        PhotonNetwork.Disconnect();
    }
}
