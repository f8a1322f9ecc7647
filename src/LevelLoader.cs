/*
 * Runs on the loading screen for a network match. It fills the loading UI with the current map and
 * room type, then waits for the tournament model to order creating or joining the room named in
 * CoreModel.QuarkTournament. Each order records the wanted action and performs it at once when
 * already in the Photon lobby; otherwise it joins the lobby first and OnJoinedLobby performs the
 * action afterwards. After a room is joined, it waits for PhotonNetwork.room, pauses the Photon
 * message queue and hands the map scene to an added LegionLevelLoader. A failed create falls back
 * to joining the same room name.
 */
using System;
using System.Collections;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;
using I2.Loc;

public class LevelLoader : LegionBehaviour, IPunCallbacks
{
    #region fields
    /// <summary>
    /// Pending-action flags; each command handler sets one and clears the other, so the latest
    /// command wins.
    /// </summary>
    private bool _createRoom;
    private bool _joinRoom;
    #endregion

    private void Start()
    {
        var map = MapManager.CurrentMap;
        // Stored here so that OnJoinedRoom later loads this map's scene.
        CoreModel.LoadMapName = map.ResourceName;
        // Throws if no MainMenuUiLevelLoader exists, which happens before the room commands are
        // subscribed.
        SetLoadingLevelInfo(map, MapManager.CurrentRoomType);

        CoreModel.QuarkTournament.CreateRoom += OnCreateRoomCommand;
        CoreModel.QuarkTournament.JoinRoom += OnJoinRoomCommand;
    }

    private void OnDestroy()
    {
        // Mirrors the subscriptions in Start so the model keeps no handlers of a destroyed loader.
        CoreModel.QuarkTournament.CreateRoom -= OnCreateRoomCommand;
        CoreModel.QuarkTournament.JoinRoom -= OnJoinRoomCommand;
    }

    private void OnJoinRoomCommand()
    {
        _joinRoom = true;
        _createRoom = false;
        // Already in the lobby, so act now; otherwise the action runs from OnJoinedLobby.
        if (PhotonNetwork.insideLobby)
            CreateOrJoinRoom();
        else
            PhotonNetwork.JoinLobby();
    }

    private void OnCreateRoomCommand()
    {
        _createRoom = true;
        _joinRoom = false;
        if (PhotonNetwork.insideLobby)
            CreateOrJoinRoom();
        else
            PhotonNetwork.JoinLobby();
    }

    private IEnumerator MoveToGameScene(string level)
    {
        // Checks once per frame until Photon reports the room.
        while (PhotonNetwork.room == null)
        {
            yield return 0;
        }
        // With the queue paused, Photon stops dispatching incoming network messages until the flag
        // is set true again.
        PhotonNetwork.isMessageQueueRunning = false;
        OnLoadScene(level);
    }

    private void OnLoadScene(string level)
    {
        var loader = gameObject.AddComponent<LegionLevelLoader>();
        loader.LoadLevel(level);
    }

    private void SetLoadingLevelInfo(CaltaTix.Legion.Dom.Map map, QuarkRoomType type)
    {
        var loader = FindObjectOfType<MainMenuUiLevelLoader>();
        if (loader != null)
            loader.SetInfo(map, type);
        else
            throw new NullReferenceException("level loader is null!");
    }

    private void CreateRoom()
    {
        // Room capacity comes from the current map's player count cast to byte, so a count of 256
        // would become 0.
        PhotonNetwork.CreateRoom(CoreModel.QuarkTournament.RoomName, new RoomOptions() { maxPlayers = (byte)MapManager.CurrentMap.MaxPlayersCount}, null);
    }

    private void JoinRoom()
    {
        PhotonNetwork.JoinRoom(CoreModel.QuarkTournament.RoomName);
    }

    private void CreateOrJoinRoom()
    {
        if(_createRoom)
        {
            CreateRoom();
        }
        else if(_joinRoom)
        {
            JoinRoom();
        }
        else
        {
            // Reached only when neither flag is set; OnJoinedLobby returns early in that case, so
            // this comes from a direct call.
            throw new InvalidOperationException("No comands create or join room");
        }
    }

    #region IPunCallbacks
    public void OnJoinedLobby()
    {
        // A lobby join that no create or join command caused is ignored.
        if (!_joinRoom && !_createRoom)
        {
            return;
        }
           
        CreateOrJoinRoom();      
    }

    public void OnJoinedRoom()
    {
        StartCoroutine(MoveToGameScene(CoreModel.LoadMapName));
    }

    /// <summary>
    /// A failed create falls back to joining the room with the same name.
    /// </summary>
    public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        JoinRoom();
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {

    }

    /// <summary>
    /// This and the following callbacks are empty implementations required by IPunCallbacks.
    /// </summary>
    public void OnCreatedRoom()
    {

    }

    public void OnConnectedToPhoton()
    {
    }

    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
    }

    public void OnLeftLobby()
    {
    }

    public void OnLeftRoom()
    {
    }

    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
    }

    public void OnDisconnectedFromPhoton()
    {
    }

    public void OnConnectionFail(DisconnectCause cause)
    {
    }

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
    }

    public void OnReceivedRoomListUpdate()
    {

    }

    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }

    public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
    }

    public void OnConnectedToMaster()
    {
    }

    public void OnPhotonMaxCccuReached()
    {
    }

    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }

    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
    }

    public void OnUpdatedFriendList()
    {
    }

    public void OnCustomAuthenticationFailed(string debugMessage)
    {
    }

    public void OnCustomAuthenticationResponse(System.Collections.Generic.Dictionary<string, object> data)
    {
    }

    public void OnWebRpcResponse(ExitGames.Client.Photon.OperationResponse response)
    {
    }

    public void OnOwnershipRequest(object[] viewAndPlayer)
    {
    }

    public void OnLobbyStatisticsUpdate()
    {
    }
    #endregion
}
