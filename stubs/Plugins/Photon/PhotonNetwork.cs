// Stand-in for Photon PUN: PhotonNetwork, offline: a local server with one room, answers queued to the next frame, RPCs run locally.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// PUN's static API over a server that lives in this process. As with the real server, an
/// operation only sends a request: its answer (state change and callbacks) arrives on a later frame
/// through PhotonHandler while isMessageQueueRunning is true. Offline mode answers at once, as PUN
/// does. Callbacks go by name to every MonoBehaviour (see PhotonHandler.SendMonoMessage).
/// </summary>
public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    public static ServerSettings PhotonServerSettings = new ServerSettings();

    public static NetworkingPeer networkingPeer = new NetworkingPeer();

    public static bool autoJoinLobby = true;

    public static bool isMessageQueueRunning = true;

    private static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
    private static ConnectionState peerState = ConnectionState.Disconnected;
    private static PeerState state = PeerState.PeerCreated;
    private static bool isOfflineMode;
    private static bool isInsideLobby;

    // The server's one room (it lives on while a test's remote player stays in it) and whether the
    // local player is in it.
    private static Room serverRoom;
    private static bool inServerRoom;

    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static int lastUsedViewSubId;

    private static readonly List<Action> incoming = new List<Action>();
    private static int session;
    private static PhotonHandler handler;

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    public static Room room
    {
        get { return inServerRoom ? serverRoom : null; }
    }

    public static bool isMasterClient
    {
        get { return isOfflineMode || localPlayer.isMasterClient; }
    }

    public static bool connected
    {
        get { return isOfflineMode || peerState == ConnectionState.Connected; }
    }

    public static ConnectionState connectionState
    {
        get { return isOfflineMode ? ConnectionState.Connected : peerState; }
    }

    public static PeerState connectionStateDetailed
    {
        get { return state; }
    }

    public static bool insideLobby
    {
        get { return isInsideLobby; }
    }

    /// <summary>
    /// Seconds, from the engine's clock (PUN's offline time).
    /// </summary>
    public static double time
    {
        get { return Time.time; }
    }

    /// <summary>
    /// The round trip time in milliseconds; the server is in this process.
    /// </summary>
    public static int GetPing()
    {
        return 0;
    }

    /// <summary>
    /// Offline mode: connected at once (OnConnectedToMaster), rooms are entered at once.
    /// </summary>
    public static bool offlineMode
    {
        get { return isOfflineMode; }
        set
        {
            if (value == isOfflineMode)
            {
                return;
            }
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            session++;
            incoming.Clear();
            peerState = ConnectionState.Disconnected;
            inServerRoom = false;
            localPlayer.ChangeLocalId(-1);
            isOfflineMode = value;
            if (value)
            {
                state = PeerState.ConnectedToMaster;
                PhotonHandler.SendMonoMessage("OnConnectedToMaster");
            }
            else
            {
                state = PeerState.PeerCreated;
            }
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (peerState != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + peerState);
            return false;
        }
        if (isOfflineMode)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }
        peerState = ConnectionState.Connecting;
        state = PeerState.ConnectingToNameServer;
        Enqueue(ConnectedToServer);
        return true;
    }

    public static void Disconnect()
    {
        if (isOfflineMode)
        {
            isOfflineMode = false;
            DisconnectedCleanup(null);
            return;
        }
        if (peerState == ConnectionState.Disconnected)
        {
            Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed. State: " + state);
            return;
        }
        session++;
        peerState = ConnectionState.Disconnecting;
        state = PeerState.Disconnecting;
        Enqueue(delegate { DisconnectedCleanup(null); });
    }

    public static bool JoinLobby()
    {
        if (isOfflineMode || !IsOnMaster())
        {
            return false;
        }
        Enqueue(JoinedLobby);
        return true;
    }

    /// <summary>
    /// A null name gets a new unique name. Fails (OnPhotonCreateRoomFailed) when the server's room
    /// has that name already or StandIn.FailNextCreate is set.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (isOfflineMode)
        {
            return EnterOfflineRoom(roomName, roomOptions);
        }
        if (!IsReadyOnMaster("CreateRoom"))
        {
            return false;
        }
        EnqueueOnMaster(delegate
        {
            short code = StandIn.FailNextCreate;
            StandIn.FailNextCreate = 0;
            if (code == 0 && roomName != null && serverRoom != null && serverRoom.name == roomName)
            {
                code = ErrorCode.GameIdAlreadyExists;
            }
            if (code != 0)
            {
                PhotonHandler.SendMonoMessage("OnPhotonCreateRoomFailed", code, Message(code));
                return;
            }
            GoToGameServer(delegate
            {
                serverRoom = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions);
                EnterServerRoom();
                PhotonHandler.SendMonoMessage("OnCreatedRoom");
            });
        });
        return true;
    }

    /// <summary>
    /// Fails (OnPhotonJoinRoomFailed) unless the server's room has that name and is open and not
    /// full, or when StandIn.FailNextJoin is set.
    /// </summary>
    public static bool JoinRoom(string roomName)
    {
        if (isOfflineMode)
        {
            return EnterOfflineRoom(roomName, null);
        }
        if (!IsReadyOnMaster("JoinRoom"))
        {
            return false;
        }
        EnqueueOnMaster(delegate
        {
            short code = TakeJoinFailure();
            if (code == 0)
            {
                if (serverRoom == null || serverRoom.name != roomName)
                {
                    code = ErrorCode.GameDoesNotExist;
                }
                else if (!serverRoom.open)
                {
                    code = ErrorCode.GameClosed;
                }
                else if (IsFull(serverRoom))
                {
                    code = ErrorCode.GameFull;
                }
            }
            if (code != 0)
            {
                PhotonHandler.SendMonoMessage("OnPhotonJoinRoomFailed", code, Message(code));
                return;
            }
            GoToGameServer(EnterServerRoom);
        });
        return true;
    }

    /// <summary>
    /// Joins the server's room when it is visible, open and not full, else OnPhotonRandomJoinFailed.
    /// </summary>
    public static bool JoinRandomRoom()
    {
        if (isOfflineMode)
        {
            return EnterOfflineRoom("offline room", null);
        }
        if (!IsReadyOnMaster("JoinRandomRoom"))
        {
            return false;
        }
        EnqueueOnMaster(delegate
        {
            short code = TakeJoinFailure();
            if (code == 0 && (serverRoom == null || !serverRoom.visible || !serverRoom.open || IsFull(serverRoom)))
            {
                code = ErrorCode.NoRandomMatchFound;
            }
            if (code != 0)
            {
                PhotonHandler.SendMonoMessage("OnPhotonRandomJoinFailed", code, Message(code));
                return;
            }
            GoToGameServer(EnterServerRoom);
        });
        return true;
    }

    /// <summary>
    /// Leaves the room (OnLeftRoom), destroying what PhotonNetwork.Instantiate made, then goes back
    /// to the master server (OnJoinedLobby when autoJoinLobby, else OnConnectedToMaster).
    /// </summary>
    public static bool LeaveRoom()
    {
        if (isOfflineMode)
        {
            if (!inServerRoom)
            {
                return false;
            }
            LeftRoomCleanup();
            state = PeerState.ConnectedToMaster;
            return true;
        }
        if (state != PeerState.Joined)
        {
            Debug.LogWarning("Not sending leave operation. State is not 'Joined': " + state);
            return false;
        }
        state = PeerState.Leaving;
        Enqueue(delegate
        {
            LeftRoomCleanup();
            state = PeerState.ConnectingToMasterserver;
            Enqueue(ArriveOnMaster);
        });
        return true;
    }

    /// <summary>
    /// The rooms the lobby lists: the server's room while it is visible and the client is in the lobby.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        if (isInsideLobby && serverRoom != null && serverRoom.visible)
        {
            return new RoomInfo[] { serverRoom };
        }
        return new RoomInfo[0];
    }

    /// <summary>
    /// The master client makes a player leave the room: the local one leaves (LeaveRoom); a remote
    /// one is gone on the next frame (OnPhotonPlayerDisconnected).
    /// </summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return false;
        }
        if (!localPlayer.isMasterClient)
        {
            Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
            return false;
        }
        if (kickPlayer == null)
        {
            Debug.LogError("CloseConnection: No such player connected!");
            return false;
        }
        if (kickPlayer.isLocal)
        {
            return LeaveRoom();
        }
        Enqueue(delegate { RemoveRemotePlayer(kickPlayer); });
        return true;
    }

    /// <summary>
    /// Instantiates the prefab that Resources.Load finds by name, in the room only. Its PhotonViews
    /// get new view ids owned by the local player before the copy wakes up (as PUN sets them on the
    /// prefab), then its components get OnPhotonInstantiate.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (!connected || !inServerRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        int[] ids = new int[Math.Max(1, prefabViews.Length)];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = AllocateViewId(localPlayer.ID, ids, i);
        }
        GameObject go;
        try
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].SetIdQuietly(ids[i]);
            }
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].SetIdQuietly(0);
            }
        }
        PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
        if (goViews.Length == 0)
        {
            // A networked prefab always carries a PhotonView; the engine stand-in's blank asset does not.
            goViews = new PhotonView[] { go.AddComponent<PhotonView>() };
        }
        for (int i = 0; i < goViews.Length && i < ids.Length; i++)
        {
            goViews[i].viewID = ids[i];
        }
        instantiated.Add(go);
        PhotonHandler.SendToGameObject(go, "OnPhotonInstantiate", true, new PhotonMessageInfo(localPlayer, time, goViews[0]));
        return go;
    }

    /// <summary>
    /// Destroys a networked object (its owner or, for a scene object, the master client may).
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
        {
            return;
        }
        PhotonView[] targetViews = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (targetViews.Length == 0)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        if (inServerRoom && !targetViews[0].isMine)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + targetViews[0]);
            return;
        }
        foreach (PhotonView view in targetViews)
        {
            UnregisterView(view);
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>
    /// Runs the RPC at once on the view's GameObject when the target includes the local client;
    /// when it includes the other clients, StandIn.ReceivedByOthers hears it. Only in a room, as PUN.
    /// </summary>
    public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
            || target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer
            || (target == PhotonTargets.MasterClient && isMasterClient);
        if (local)
        {
            ExecuteRpc(view, methodName, parameters);
        }
        if ((target != PhotonTargets.MasterClient || !isMasterClient) && StandIn.ReceivedByOthers != null)
        {
            StandIn.ReceivedByOthers(view, methodName, parameters);
        }
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, bool encrypt, params object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        if (targetPlayer == null)
        {
            Debug.LogError("RPC to a null player: " + methodName);
            return;
        }
        if (targetPlayer.isLocal)
        {
            ExecuteRpc(view, methodName, parameters);
        }
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        if (localPlayer.ID == id)
        {
            return localPlayer;
        }
        PhotonPlayer found;
        if (inServerRoom && serverRoom.players.TryGetValue(id, out found))
        {
            return found;
        }
        return null;
    }

    internal static PhotonView FindView(int viewId)
    {
        PhotonView view;
        if (views.TryGetValue(viewId, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    internal static void RegisterView(PhotonView view)
    {
        PhotonView existing;
        if (views.TryGetValue(view.viewID, out existing) && !ReferenceEquals(existing, view) && existing != null)
        {
            Debug.LogError("PhotonView ID duplicate found: " + view.viewID + ". New: " + view + " old: " + existing);
        }
        views[view.viewID] = view;
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView existing;
        if (views.TryGetValue(view.viewID, out existing) && ReferenceEquals(existing, view))
        {
            views.Remove(view.viewID);
        }
    }

    /// <summary>
    /// Hands the queued answers to the game: those queued before this call, stopping when the
    /// message queue is paused (answers queued meanwhile wait for the next frame).
    /// </summary>
    internal static void DispatchIncoming()
    {
        int count = incoming.Count;
        while (count > 0 && incoming.Count > 0 && isMessageQueueRunning)
        {
            Action answer = incoming[0];
            incoming.RemoveAt(0);
            count--;
            answer();
        }
    }

    private static void Enqueue(Action answer)
    {
        int requestSession = session;
        incoming.Add(delegate
        {
            // A disconnect drops the answers to what was asked before it.
            if (requestSession == session)
            {
                answer();
            }
        });
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
    }

    /// <summary>
    /// The master server's answer to a room operation; dropped when an earlier answer already sent
    /// the client on to a game server.
    /// </summary>
    private static void EnqueueOnMaster(Action answer)
    {
        Enqueue(delegate
        {
            if (IsOnMaster())
            {
                answer();
            }
        });
    }

    private static void ConnectedToServer()
    {
        networkingPeer.CloudRegion = PhotonServerSettings.PreferredRegion;
        DisconnectCause? failure = StandIn.FailNextConnect;
        StandIn.FailNextConnect = null;
        if (failure.HasValue)
        {
            peerState = ConnectionState.Disconnected;
            state = PeerState.PeerCreated;
            PhotonHandler.SendMonoMessage("OnFailedToConnectToPhoton", failure.Value);
            PhotonHandler.SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        peerState = ConnectionState.Connected;
        state = PeerState.Authenticated;
        PhotonHandler.SendMonoMessage("OnConnectedToPhoton");
        ArriveOnMaster();
    }

    private static void ArriveOnMaster()
    {
        if (autoJoinLobby)
        {
            state = PeerState.Authenticated;
            Enqueue(JoinedLobby);
        }
        else
        {
            state = PeerState.ConnectedToMaster;
            PhotonHandler.SendMonoMessage("OnConnectedToMaster");
        }
    }

    private static void JoinedLobby()
    {
        isInsideLobby = true;
        state = PeerState.JoinedLobby;
        PhotonHandler.SendMonoMessage("OnJoinedLobby");
        PhotonHandler.SendMonoMessage("OnReceivedRoomListUpdate");
    }

    private static bool IsOnMaster()
    {
        return peerState == ConnectionState.Connected
            && (state == PeerState.Authenticated || state == PeerState.JoinedLobby || state == PeerState.ConnectedToMaster);
    }

    private static bool IsReadyOnMaster(string operation)
    {
        if (peerState == ConnectionState.Connected && (state == PeerState.JoinedLobby || state == PeerState.ConnectedToMaster))
        {
            return true;
        }
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    /// <summary>
    /// The master server sends the client on to the game server: it leaves the lobby
    /// (OnLeftLobby), and on the next frame enters the room, then gets OnJoinedRoom.
    /// </summary>
    private static void GoToGameServer(Action enterRoom)
    {
        state = PeerState.DisconnectingFromMasterserver;
        LeftLobbyCleanup();
        state = PeerState.ConnectingToGameserver;
        Enqueue(enterRoom);
        Enqueue(delegate
        {
            if (inServerRoom)
            {
                PhotonHandler.SendMonoMessage("OnJoinedRoom");
            }
        });
    }

    private static void EnterServerRoom()
    {
        if (serverRoom == null)
        {
            // The room was gone by the time the client reached the game server.
            state = PeerState.ConnectingToMasterserver;
            PhotonHandler.SendMonoMessage("OnPhotonJoinRoomFailed", (short)ErrorCode.GameDoesNotExist, Message(ErrorCode.GameDoesNotExist));
            Enqueue(ArriveOnMaster);
            return;
        }
        int id = serverRoom.nextActorId++;
        localPlayer.ChangeLocalId(id);
        serverRoom.players[id] = localPlayer;
        if (serverRoom.masterClientId == 0)
        {
            serverRoom.masterClientId = id;
        }
        inServerRoom = true;
        state = PeerState.Joined;
    }

    private static bool EnterOfflineRoom(string roomName, RoomOptions roomOptions)
    {
        if (inServerRoom)
        {
            Debug.LogError("In offline mode you still have to leave a room to enter another.");
            return false;
        }
        serverRoom = new Room(roomName, roomOptions);
        EnterServerRoom();
        PhotonHandler.SendMonoMessage("OnCreatedRoom");
        PhotonHandler.SendMonoMessage("OnJoinedRoom");
        return true;
    }

    private static void LeftLobbyCleanup()
    {
        if (isInsideLobby)
        {
            isInsideLobby = false;
            PhotonHandler.SendMonoMessage("OnLeftLobby");
        }
    }

    private static void LeftRoomCleanup()
    {
        bool wasInRoom = inServerRoom;
        if (inServerRoom)
        {
            inServerRoom = false;
            serverRoom.players.Remove(localPlayer.ID);
            if (serverRoom.players.Count == 0)
            {
                serverRoom = null;
            }
            else if (serverRoom.masterClientId == localPlayer.ID)
            {
                serverRoom.masterClientId = LowestActorId(serverRoom);
            }
        }
        localPlayer.ChangeLocalId(-1);
        foreach (GameObject go in instantiated)
        {
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        instantiated.Clear();
        if (wasInRoom)
        {
            PhotonHandler.SendMonoMessage("OnLeftRoom");
        }
    }

    private static void DisconnectedCleanup(DisconnectCause? cause)
    {
        if (cause.HasValue)
        {
            PhotonHandler.SendMonoMessage("OnConnectionFail", cause.Value);
        }
        LeftRoomCleanup();
        LeftLobbyCleanup();
        peerState = ConnectionState.Disconnected;
        state = PeerState.PeerCreated;
        PhotonHandler.SendMonoMessage("OnDisconnectedFromPhoton");
    }

    private static void RemoveRemotePlayer(PhotonPlayer gone)
    {
        if (serverRoom == null || gone.isLocal || !serverRoom.players.Remove(gone.ID))
        {
            return;
        }
        bool wasMaster = serverRoom.masterClientId == gone.ID;
        if (wasMaster)
        {
            serverRoom.masterClientId = LowestActorId(serverRoom);
        }
        if (serverRoom.players.Count == 0)
        {
            serverRoom = null;
            return;
        }
        if (inServerRoom)
        {
            PhotonHandler.SendMonoMessage("OnPhotonPlayerDisconnected", gone);
            if (wasMaster)
            {
                PhotonHandler.SendMonoMessage("OnMasterClientSwitched", serverRoom.players[serverRoom.masterClientId]);
            }
        }
    }

    private static int LowestActorId(Room r)
    {
        int lowest = 0;
        foreach (int id in r.players.Keys)
        {
            if (lowest == 0 || id < lowest)
            {
                lowest = id;
            }
        }
        return lowest;
    }

    private static bool IsFull(Room r)
    {
        return r.maxPlayers > 0 && r.playerCount >= r.maxPlayers;
    }

    private static short TakeJoinFailure()
    {
        short code = StandIn.FailNextJoin;
        StandIn.FailNextJoin = 0;
        return code;
    }

    private static string Message(int code)
    {
        switch (code)
        {
            case ErrorCode.GameIdAlreadyExists:
                return "A game with the specified id already exist.";
            case ErrorCode.GameFull:
                return "Game full";
            case ErrorCode.GameClosed:
                return "Game closed";
            case ErrorCode.NoRandomMatchFound:
                return "No match found";
            case ErrorCode.GameDoesNotExist:
                return "Game does not exist";
            default:
                return "Error " + code;
        }
    }

    private static int AllocateViewId(int ownerId, int[] taken, int takenCount)
    {
        for (int tries = 0; tries < MAX_VIEW_IDS; tries++)
        {
            lastUsedViewSubId = lastUsedViewSubId % (MAX_VIEW_IDS - 1) + 1;
            int id = ownerId * MAX_VIEW_IDS + lastUsedViewSubId;
            if (FindView(id) == null && Array.IndexOf(taken, id, 0, takenCount) < 0)
            {
                return id;
            }
        }
        throw new InvalidOperationException("AllocateViewID() failed. User " + ownerId + " is out of subIds, as all viewIDs are used.");
    }

    private static bool CanSendRpc(string methodName)
    {
        if (!connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return false;
        }
        if (!inServerRoom)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Calls the [PunRPC] methods named methodName of the components on the view's GameObject whose
    /// parameters take the arguments, with a trailing PhotonMessageInfo when the method has one.
    /// </summary>
    private static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
    {
        if (parameters == null)
        {
            parameters = new object[0];
        }
        int receivers = 0;
        int found = 0;
        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, time, view);
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            foreach (MethodInfo method in PhotonHandler.GetRpcMethods(behaviour.GetType()))
            {
                if (method.Name != methodName)
                {
                    continue;
                }
                found++;
                ParameterInfo[] declared = method.GetParameters();
                object[] arguments = null;
                if (declared.Length == parameters.Length && ArgumentsFit(declared, parameters))
                {
                    arguments = parameters;
                }
                else if (declared.Length == parameters.Length + 1 && declared[parameters.Length].ParameterType == typeof(PhotonMessageInfo)
                    && ArgumentsFit(declared, parameters))
                {
                    arguments = new object[parameters.Length + 1];
                    parameters.CopyTo(arguments, 0);
                    arguments[parameters.Length] = info;
                }
                if (arguments == null)
                {
                    continue;
                }
                receivers++;
                try
                {
                    method.Invoke(behaviour, arguments);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
            }
        }
        if (receivers == 0)
        {
            if (found == 0)
            {
                Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) property! Args: " + parameters.Length);
            }
            else
            {
                Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" that takes " + parameters.Length + " argument(s) of these types.");
            }
        }
    }

    private static bool ArgumentsFit(ParameterInfo[] declared, object[] arguments)
    {
        for (int i = 0; i < arguments.Length; i++)
        {
            if (!PhotonHandler.Accepts(declared[i].ParameterType, arguments[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Hooks for tests, standing in for the server and the other clients.
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// A non-zero code (see ErrorCode) makes the next JoinRoom or JoinRandomRoom fail with it.
        /// </summary>
        public static short FailNextJoin;

        /// <summary>
        /// A non-zero code (see ErrorCode) makes the next CreateRoom fail with it.
        /// </summary>
        public static short FailNextCreate;

        /// <summary>
        /// Set: the next connect fails with this cause (OnFailedToConnectToPhoton, OnDisconnectedFromPhoton).
        /// </summary>
        public static DisconnectCause? FailNextConnect;

        /// <summary>
        /// The other clients' side of an RPC sent to them (all or others): the view, the method and
        /// its arguments, for the stand-ins of those clients.
        /// </summary>
        public static Action<PhotonView, string, object[]> ReceivedByOthers;

        /// <summary>
        /// Another client enters the server's room now (OnPhotonPlayerConnected if the local player is in it).
        /// </summary>
        public static PhotonPlayer AddPlayer(string name)
        {
            if (serverRoom == null)
            {
                throw new InvalidOperationException("There is no room to add a player to.");
            }
            int id = serverRoom.nextActorId++;
            PhotonPlayer other = new PhotonPlayer(false, id, name);
            serverRoom.players[id] = other;
            if (serverRoom.masterClientId == 0)
            {
                serverRoom.masterClientId = id;
            }
            if (inServerRoom)
            {
                PhotonHandler.SendMonoMessage("OnPhotonPlayerConnected", other);
            }
            return other;
        }

        /// <summary>
        /// Back to the state at start: disconnected, no room, default settings, nothing queued.
        /// </summary>
        public static void Reset()
        {
            session++;
            incoming.Clear();
            views.Clear();
            instantiated.Clear();
            lastUsedViewSubId = 0;
            localPlayer = new PhotonPlayer(true, -1, string.Empty);
            peerState = ConnectionState.Disconnected;
            state = PeerState.PeerCreated;
            isOfflineMode = false;
            isInsideLobby = false;
            serverRoom = null;
            inServerRoom = false;
            autoJoinLobby = true;
            isMessageQueueRunning = true;
            PhotonServerSettings = new ServerSettings();
            networkingPeer = new NetworkingPeer();
            FailNextJoin = 0;
            FailNextCreate = 0;
            FailNextConnect = null;
            ReceivedByOthers = null;
            if (handler != null)
            {
                UnityEngine.Object.Destroy(handler.gameObject);
            }
            handler = null;
        }
    }
}
