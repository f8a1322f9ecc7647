/*
 * Base MonoBehaviour for Photon connection handling. Unity's Awake, Start and Update forward to
 * virtual OnAwake, OnStart and OnUpdate hooks that subclasses override. Awake turns on automatic
 * lobby joining, and turns on offline mode when flagged. OnAwake then finds the core holder that
 * PhotonBase_Connect later reads the server config from. PhotonBase_Autoconnect is called every
 * frame (the main menu subclass calls it from OnUpdate). While Photon is disconnected, it retries
 * PhotonBase_Connect once per PhotonBase_reConnectionTime seconds. Once connected, it reports
 * completion a single time through the OnConnectionCompleted hook.
 */
using System;
using UnityEngine;

public class PhotonBase : Photon.MonoBehaviour
{
    protected CaltaTix.Legion.LegionCoreHolder _legionCoreHolder;

    public bool PhotonBase_isOfflineMode;
    public bool PhotonBasePlayCustomGameWhenJoinFailed;

    [Range(0, 8)]
    public int PhotonBase_ServerIdx;
    
    public bool PhotonBase_autoReconnect = true;

    [Range(2, 32)]
    public int PhotonBase_MaxPlayers = 16;

    [Range(1f, 5f)]
    public float PhotonBase_reConnectionTime = 1.0F;

    public string PhotonBase_connectSettings = "1.0";

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredString BANPASS = "BANPASS_PLACEHOLDER";

    public virtual void OnConnectionBanned(string reason)
    {
        
    }

    public virtual void OnConnectionFailed()
    {
        
    }

    public virtual void OnConnectionCompleted()
    {
        
    }

    public virtual void OnConnectionTry()
    {
        
    }
    
    public virtual void OnAwake()
    {
        // Overrides must call this base so that _legionCoreHolder is set before PhotonBase_Connect
        // or subclass code uses it.
        _legionCoreHolder = FindObjectOfType<CaltaTix.Legion.LegionCoreHolder>();
    }

    public virtual void OnStart()
    {
        
    }

    public virtual void OnUpdate()
    {
        
    }

    void Awake()
    {
        PhotonNetwork.autoJoinLobby = true;

        // This only ever switches offline mode on; a false flag leaves PhotonNetwork.offlineMode
        // as it was.
        if (PhotonBase_isOfflineMode) PhotonNetwork.offlineMode = PhotonBase_isOfflineMode;

        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        OnUpdate();
    }

    private bool _parametrsSended;

    private float _time;

    public void PhotonBase_Autoconnect(bool useCustomServer, string version)
    {
        if (!PhotonNetwork.connected && PhotonBase_autoReconnect)
        {
            // Reset on every disconnected frame, so the completion callback fires again after the
            // next successful connection.
            _parametrsSended = false;

            if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                // Time accumulates only while the state is fully Disconnected. Example: with
                // reConnectionTime 1 at 60 fps, a retry starts roughly every 61 frames.
                _time += Time.deltaTime;

                if (_time > PhotonBase_reConnectionTime)
                {
                    _time = 0;

                    try
                    {
                        PhotonBase_Connect(useCustomServer, version); //Выполнять подключение вручную 
                    }
                    
                    catch (Exception ex)
                    {
                        // A throwing connect attempt is only logged; the timer was already reset,
                        // so the next retry waits a full interval.
                        Debug.Log(ex);
                    }
                }
            }
        }
        else if (!_parametrsSended)
        {
            // Runs on the first frame the retry branch no longer applies; the flag set below keeps
            // later frames from repeating it.
            ConnectionCompleted(); //Вызвать подключение окончательное

            _parametrsSended = true; //Флаг, что данные отосланы (однократно!)
        }
    }

    public void PhotonBase_Connect(bool useCustomServer, string version)
    {
        DebugModule("Try connect to photon " + version);

        CaltaTix.Legion.Dom.StaticGameConfig config = _legionCoreHolder.CoreModel.GameConfig;
        CaltaTix.Legion.Dom.ServerConfig server = config.Server;
        // The app id and preferred region come from the loaded game config. They are written into
        // Photon's server settings before ConnectUsingSettings, which reads them.
        PhotonNetwork.PhotonServerSettings.AppID = server.PhotonId;

        PhotonNetwork.PhotonServerSettings.PreferredRegion = server.PhotonRegion;
        PhotonNetwork.ConnectUsingSettings(version);
        
        OnConnectionTry();
    }

    /// <summary>
    /// Photon calls this by method name when a connection fails; it forwards to the
    /// OnConnectionFailed hook.
    /// </summary>
    private void OnFailedToConnectToPhoton(object parameters)
    {
        DebugModule("Photon connect failed " + parameters.ToString());
        OnConnectionFailed();
    }

    void ConnectionCompleted()
    {
        DebugModule("Photon connected");
        OnConnectionCompleted();
    }

    public void DebugModule(string str)
    {
    }

}
