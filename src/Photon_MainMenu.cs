/*
 * Main menu controller for getting from Photon connection into a game scene. Once core data is
 * loaded, OnUpdate keeps autoconnecting with a version string built from the config. Joining the
 * lobby sets ReadyToPlay, which gates the PlayGame and PlayCustomGame requests to the core model.
 * The Quark JoinedRoom event then starts JoinOrCreatePhoton, which resolves the map, creates or
 * joins the matching Photon room and shows the loading UI with an entry timeout. Photon's room
 * callbacks run MoveToGameScene, which pauses the message queue and adds a LegionLevelLoader.
 * Errors, failed joins and timeouts leave both the Photon and Quark rooms and return to the menu
 * with a message.
 */
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Photon_MainMenu : PhotonBase
{
    /// <summary>
    /// Set by the first instance to awake; any later instance destroys its own game object.
    /// </summary>
    public static Photon_MainMenu instance;

    private MainMenuUiState _uiStateBehaviour;
    
    private MainMenuUiMessageBox _messageBox;
    public bool _generateRandomName;
    public bool _useCustomServer;

    public AudioClip LoadingCompletedSound;

    public enum MatchTypeInfo
    {
        TDM,
        DM
    }

    public MatchTypeInfo DefaultGameType = MatchTypeInfo.DM;

    [HideInInspector] public string LoadedLevel = string.Empty;

    //Флаг преднастройки сервера имен.
    private bool isInitialized;
    public bool ReadyToPlay { get; set; }

    public float EnterTimeMax = 2f;
    protected float EnterTime;
    protected bool EnterProcess;

    public override void OnAwake()
    {
        base.OnAwake();
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();

        // Subscribes to the Quark room-join and error events; OnDestroy removes the same two
        // handlers.
        _legionCoreHolder.CoreModel.Quark.JoinedRoom += HandleQuarkRoomJoined;
        _legionCoreHolder.CoreModel.Quark.OnError += OnError;
    }

    private void OnError(QuarkError quarkError, string message)
    {
    // Only these two error kinds abort the entry: the timeout is cleared, both rooms are left, and
    // the menu returns with the message.
    if(quarkError==QuarkError.CannotConnectRoom||quarkError==QuarkError.CannotRoomLoad)
            {
                _roomEnterBeginTimestamp = 0;

                PhotonNetwork.LeaveRoom();
                _legionCoreHolder.CoreModel.Quark.LeaveRoom();
                ShowMenu();

                ShowRoomErrorMessage($"Room error: {message}");
            }
    }

    public override void OnStart()
    {
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.Connection);
    }

    public override void OnUpdate()
    {
        // Connecting waits for loaded data, because the app id, region and version all come from
        // the game config.
        if (_legionCoreHolder.CoreModel.IsDataLoadComplete)
        {
            StaticGameConfig gameConfig = _legionCoreHolder.CoreModel.GameConfig;

            string version = gameConfig.Server.Version;
            string serverName = gameConfig.Server.ServerName;
            
            // The version is the config version and server name joined by an underscore, e.g. 1.2
            // and eu give 1.2_eu.
            PhotonBase_Autoconnect(_useCustomServer, version + "_" + serverName); //Попробовать конектиться в отсутствие коннекта

        }

        // Zero means no room entry is pending. Otherwise, once _roomEnterTimeoutSeconds pass
        // without reaching scene load, loading is abandoned. Example: entry began at time 100 with
        // the default 30, so BreakeLoading runs once Time.time passes 130.
        if (_roomEnterBeginTimestamp != 0 && _roomEnterBeginTimestamp + _roomEnterTimeoutSeconds < Time.time)
        {
            _roomEnterBeginTimestamp = 0;
            BreakeLoading();
        }

    }

    public override void OnConnectionCompleted()
    {
        base.OnConnectionCompleted();

        // Read through IsInitialized.
        isInitialized = true;

        if (PW_AudioSys.instance != null)
        {
            PW_AudioSys.instance.Play(LoadingCompletedSound, Camera.main.transform, 1, 1, true, false, false);
        }
    }

    public override void OnConnectionBanned(string reason)
    {
        base.OnConnectionBanned(reason);
        Debug.LogWarning("On Connection Banned");
    }

    public override void OnConnectionFailed()
    {
        base.OnConnectionFailed();
        Debug.LogWarning("On Connection Failed");
    }

    public void PlayGame()
    {
        // Each play entry point checks CanStartPlay first and shows a localized error box instead
        // of requesting a room.
        if(!CheckAndPopError()){
            return;
        }

        _legionCoreHolder.CoreModel.JoinQuarkRoom(QuarkRoomType.All);
    }

    public void PlayGame(QuarkRoomType roomType)
    {
        if (!CheckAndPopError())
        {
            return;
        }

        _legionCoreHolder.CoreModel.JoinQuarkRoom(roomType);
    }

    public void PlayCustomGame(QuarkRoomType gameMode, int score, RoomParams @params)
    {
        if (!CheckAndPopError())
        {
            return;
        }

        _legionCoreHolder.CoreModel.CreateCustomQuarkRoom(gameMode, score, @params);
    }

    public void JoinCustomGame(int customGameId)
    {
        // This entry point calls the core model directly, without the CanStartPlay check.
        _legionCoreHolder.CoreModel.JoinCustomQuarkRoom(customGameId);
    }

    bool CheckAndPopError(){
        if (!CanStartPlay())
        {
            _messageBox.ShowMessageBox(ScriptLocalization.Get("Error"), ScriptLocalization.Get("CantConnectError"), MainMenuUiMessageBoxType.Message, null, true);
            return false;
        }
        return true;
    }

    bool CanStartPlay(){
        // ReadyToPlay is set on lobby join and on return to the menu, and cleared when a room is
        // joined or created.
        return ReadyToPlay && PhotonNetwork.connected && PhotonNetwork.insideLobby && _legionCoreHolder.CoreModel.IsDataLoadComplete;
    }

    private void OnJoinedRoom()
    {
        // Photon calls this by name after joining a room; clearing ReadyToPlay stops new room
        // requests while the scene loads.
        ReadyToPlay = false;

        Model model = _legionCoreHolder.CoreModel;
        StartCoroutine(MoveToGameScene(model.LoadMapName));
    }

   

    private void OnJoinedLobby()
    {
        ReadyToPlay = true;
    }

    void OnCreatedRoom()
    {
        Model model = _legionCoreHolder.CoreModel;
        string level = model.LoadMapName;
        // The map name is set by JoinOrCreatePhoton; if it is empty, this throws instead of
        // loading.
        if (string.IsNullOrEmpty(model.LoadMapName))
        {
            throw new InvalidOperationException("Model.LoadMapName is null or empty");
        }
        ReadyToPlay = false;
        StartCoroutine(MoveToGameScene(level));
    }

    private IEnumerator MoveToGameScene(string level)
    {
        // Waits frame by frame until Photon reports a current room.
        while (PhotonNetwork.room == null)
        {
            yield return 0;
        }
        // Pauses Photon message dispatch so incoming network messages are held during the scene
        // change.
        PhotonNetwork.isMessageQueueRunning = false;
        EnterTime = EnterTimeMax;
        OnLoadScene(level);

    }

    void OnLoadScene(string level)
    {
        LoadedLevel = level;
        EnterProcess = true; //отметим
        EnterTime = EnterTimeMax; //добавим еще 2 сек на ожидание до фактической загрузки сцены через loadlevel
        LegionLevelLoader loader = gameObject.AddComponent<LegionLevelLoader>();
        loader.LoadLevel(level);

        // Scene loading has begun, so the entry timeout is disarmed.
        _roomEnterBeginTimestamp = 0;
    }

    public void OfflineJoin(string level)
    {
        //Этот метод исключительно для сцены моббита, без него не запустится игра!
        OnLoadScene(level);
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    void HandleQuarkRoomJoined(CreateRoomRequest request)
    {
        // Kept so that OnPhotonJoinRoomFailed can report a failed non-custom room back to Quark.
        _lastJoinRequest = request;
        StartCoroutine(JoinOrCreatePhoton(request));
    }

    IEnumerator JoinOrCreatePhoton(CreateRoomRequest request)
    {
        while (!CanStartPlay()) yield return null;

        // Runs only once CanStartPlay holds; a map id of 0 falls back to map 1.
        int mapId = request.MapId;
        int roomId = request.RoomId;

        if (mapId == 0)
        {
            mapId = 1;
        }

        Model model = _legionCoreHolder.CoreModel;

        CaltaTix.Legion.Dom.Map map = model.StaticGameData.GetMapTemplate(mapId);

        model.LoadMapName = map.ResourceName;

        string photonRoomId = RemoteTournament.CreateRoomName(roomId, request.IsCustom);

        //Для режима турнира спавним в два раза больше игроков
        int maxPlayersCount = request.IsCustom ? request.MaxUsersCount : map.MaxPlayersCount*2;

        // Custom rooms use the request's user count, while others double the map's count (a map of
        // 8 gives 16); the byte cast wraps values above 255. When Quark marks the Photon room as
        // not yet made, it is created; otherwise it is joined. A false return shows an error and
        // ends without loading.
        if (request.IsNotCreatedAtPhoton)
        {
            if (!PhotonNetwork.CreateRoom(photonRoomId, new RoomOptions() { maxPlayers = (byte) maxPlayersCount }, null))
            {
                ShowRoomErrorMessage(ScriptLocalization.Get("PhotonErrorCantCreateRoom"));
                yield break;
            }
        }
        else
        {
            if (!PhotonNetwork.JoinRoom(photonRoomId))
            { 
                ShowRoomErrorMessage(ScriptLocalization.Get("PhotonErrorCantJoinRoom"));
                yield break;
            }
        }
        // Reached once the create or join request is sent; shows the loading UI and arms the entry
        // timeout.
        ShowLoaing(map, request.RoomType);

    }

    private CreateRoomRequest _lastJoinRequest;

    private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        PhotonNetwork.LeaveRoom();
        _legionCoreHolder.CoreModel.Quark.LeaveRoom();

        // Photon passes the error code as a short in the first element.
        short errorCode = (short) codeAndMsg[0];
        // A missing or full non-custom room is reported to Quark through NotifyRoomFailed and the
        // menu is left as it is. Every other case returns to the menu with an error.
        if (errorCode == ErrorCode.GameDoesNotExist || errorCode == ErrorCode.GameFull)
        {
            if (_lastJoinRequest != null && !_lastJoinRequest.IsCustom)
            {
                int roomId = _lastJoinRequest.RoomId;
                QuarkRoomType roomType = _lastJoinRequest.RoomType;

                _legionCoreHolder.CoreModel.Quark.NotifyRoomFailed(roomId, roomType, errorCode);
                return;
            }
        }

        ShowMenu();
        ShowRoomErrorMessage(ScriptLocalization.Get("PhotonErrorGameIsFull") + " " + codeAndMsg[0]);
    }

    private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        PhotonNetwork.LeaveRoom();
        _legionCoreHolder.CoreModel.Quark.LeaveRoom();

        ShowMenu();
        ShowRoomErrorMessage(ScriptLocalization.Get("PhotonErrorGameIsFull") + " " + codeAndMsg[0]);
    }

    private float _roomEnterBeginTimestamp = 0;
    public float _roomEnterTimeoutSeconds = 30;

    public void ShowLoaing(CaltaTix.Legion.Dom.Map map, QuarkRoomType type)
    {
        // Keeps the first timestamp when loading is shown again, so repeated calls do not extend
        // the timeout.
        if (_roomEnterBeginTimestamp == 0)
        {
            _roomEnterBeginTimestamp = Time.time;
        }

        if (_uiStateBehaviour != null)
        {
            _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.PlayGame);
        }

        SetLoadingLevelInfo(map, type);
    }

    private void BreakeLoading()
    {
        PhotonNetwork.LeaveRoom();
        _legionCoreHolder.CoreModel.Quark.LeaveRoom();

        ShowMenu();
        ShowRoomErrorMessage(ScriptLocalization.Get("PhotonErrorJoinTimeExpired"));
    }

    void ShowMenu()
    {
        // A zero timestamp disarms the entry timeout checked in OnUpdate.
        _roomEnterBeginTimestamp = 0;

        ReadyToPlay = true;
        if (_uiStateBehaviour != null)
        {
            _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
        }
    }

    /// <summary>
    ///     Передача инфы об уровне, который в данный момент загружается в менеджер отображения
    /// </summary>
    /// <param name="map"></param>
    /// <param name="type"></param>
    void SetLoadingLevelInfo(CaltaTix.Legion.Dom.Map map, QuarkRoomType type)
    {
        // Throws when the scene has no MainMenuUiLevelLoader, so ShowLoaing needs one present.
        MainMenuUiLevelLoader loaderUi = FindObjectOfType<MainMenuUiLevelLoader>();
        if (loaderUi != null)
        {
            loaderUi.SetInfo(map, type);
        }
        else
        {
            throw new NullReferenceException("level loader is null!");
        }
    }

    /// <summary>
    ///     Ошибка при входе в игровую комнату
    /// </summary>
    /// <param name="message"></param>
    void ShowRoomErrorMessage(string message)
    {
        _messageBox.ShowMessageBox(ScriptLocalization.Get("PhotonErrorCantJoinRoom"), message, MainMenuUiMessageBoxType.Message, null, true);
    }

    /// <summary>
    /// Проверяет, существует ли комната с таким именем
    /// </summary>
    /// <param name="roomName"></param>
    /// <returns></returns>
    private bool IsRoomExists(string roomName)
    {
        // Linear search of Photon's lobby room list for an exact name match.
        RoomInfo[] infos = PhotonNetwork.GetRoomList();
        foreach (var roomInfo in infos)
        {
            if (roomInfo.name == roomName)
            {
                return true;
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        // Removes the handlers added in OnAwake.
        _legionCoreHolder.CoreModel.Quark.JoinedRoom -= HandleQuarkRoomJoined;
        _legionCoreHolder.CoreModel.Quark.OnError -= OnError;
    }
}
