/*
 * Ties one networked player to Photon: the owning client runs the first-person controller (MSPFps)
 * and turns its events (shooting, reloading, weapon changes, grenades, medkits, hits) into RPCs,
 * while every other client replays them on a third-person doll. OnPhotonSerializeView streams the
 * owner's spectator flag, transform, movement, health, armor, crouch, velocity and invincibility.
 * Remote copies push these into a 20-slot timestamped buffer, and Update plays that buffer back
 * 0.33 s in the past, extrapolating when data runs out. Damage arrives as a Hit RPC on all
 * clients, but only the owner applies it to CoreModel.PlayerBattleState; on death the owner runs
 * OnDeath locally and then broadcasts it. Spawning goes through a two-phase SpawnPlayer RPC, and
 * unspawning moves the player into a spectator/observer camera; bomb plant and diffuse actions are
 * toggled through a HUD button and completed through MSPFps events.
 */
using System;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class NetworkPlayer : LegionBehaviour, IPunObservable
{
    public delegate void EventSomePlayerShoot(WeaponTemplate weaponTemplate, Vector3 direction, float spread, int count);
    /// <summary>
    /// OnEventSomePlayerShoot, OnEventSomePlayerReload, OnEventSomePlayerChangeWeapon and
    /// OnPlayerHealing start with an empty handler, so raising them with no subscribers does
    /// nothing instead of throwing.
    /// </summary>
    public event EventSomePlayerShoot OnEventSomePlayerShoot = (wt, v3, f, i) => { };
    public event Action OnEventSomePlayerReload = () => { };
    public event Action<Vector3> OnDropBomb;
    public event Action<WeaponTemplate> OnEventSomePlayerChangeWeapon = wt => { };
    public event Action OnPlayerHealing = () => { };

    /// <summary>
    /// Health and Armor read _health and _armor, which are filled only when a remote copy reads the
    /// stream; the owner serializes CoreModel.PlayerBattleState values instead.
    /// </summary>
    public int Health { get { return _health; } }
    public int Armor { get { return _armor; } }

    /// <summary>
    /// Seconds BeginUnspawn waits after the local player's death before switching it to spectator
    /// mode; being static, it is shared by every player.
    /// </summary>
    public static float RespawnTime = 7;
    /// <summary>
    /// Inverted and passed to the line-of-sight Linecast in EnableKillCam, so these layers are not
    /// tested when deciding whether to zoom on the killer.
    /// </summary>
    public LayerMask KillCameraLayerIgnore;

    public CharacterController ControllerScript;
	public GameObject ThirdPersonCharacter;

	/// <summary>
	/// Public, but Awake always overwrites it with the MSPFps found on ControllerScript.
	/// </summary>
	public MSPFps _fps;
    public CrouchingController _crouchingController;
	public ThirdPersonController _remoteDollController;
    public TargetibleObject _thisTarget;

    private PlayerMinimapThirdPerson _minimapThirdPerson;
    private UIBattleInterface _interface;
    private ObserverBehaviour _observers;
    private PW_SpawnSystem _spawnSystem;

    /// <summary>
    /// Quark player ids of everyone who damaged the local player during this life, without
    /// duplicates and without the local player; cleared on a fresh spawn and passed to OnDeath as
    /// the assist list.
    /// </summary>
    private readonly List<int> _assists = new List<int>();
    private int _health;
    private int _armor;
    /// <summary>
    /// When false, the owner streams zero movement and velocity and skips the camera-pitch
    /// adjustment; it is false from the start of a fresh spawn until the echoed SpawnPlayer RPC
    /// arrives.
    /// </summary>
    private bool _isSyncTransform = true;
    /// <summary>
    /// Makes OnDeath run its death logic once per life on the owner; it is set after the death
    /// broadcast and reset by SpawnPlayer.
    /// </summary>
    private bool _isDeathTriggered;
    private PhotonView _networkView;
    private InputHandler _inputHandler;
    private bool _isSpectatorValue;
    private bool _isInvincible;
    /// <summary>
    /// Value of _isInvincible seen at the previous Update, so OnInvincibleValueChanged fires once
    /// per flip rather than every frame.
    /// </summary>
    private bool _isInvincibleTemp;
    /// <summary>
    /// True while the kill camera is running; LocalStateVisible then leaves the first-person object
    /// alone, and every IsSpectator assignment clears it.
    /// </summary>
    private bool _followKiller;
    private bool _isCrouching;
    private Transform _thisTransform;
    /// <summary>
    /// Time the enemy marker was last triggered; Update shows the doll's marker while Time.time
    /// minus this is within EnemyMarkerTime.
    /// </summary>
    private float _enemyTitleTime;
    /// <summary>
    /// The owner counts as invincible while Time.time is below this value. Spawning sets it to now
    /// plus InvincibleSeconds, and shooting sets it to now, which ends invincibility at the first
    /// shot.
    /// </summary>
    private float _invincibleExperieTime;
    private NetworkPlayer _killerPlayer;
    private Coroutine _beginUnspawnCoroutine;
    /// <summary>
    /// Number of filled entries in _stateBuffer, capped at its length of 20; Update only searches
    /// this many.
    /// </summary>
    private int _timestampCount;
    /// <summary>
    /// Holds every enabled NetworkPlayer, maintained by OnEnable and OnDisable; Find searches it by
    /// Photon owner id.
    /// </summary>
    public static readonly List<NetworkPlayer> PlayerList = new List<NetworkPlayer>();
    public bool HasBomb { get; set; }

    public void DisplayMessage(string s)
    {
        _fps.DisplayMessage(s);
    }

    public void ClearMessages()
    {
        // Each link is checked, so a missing interface or panel makes this a no-op.
        if (_fps != null)
            if (_fps.PlayerInterfaceController != null)
                if (_fps.PlayerInterfaceController.PlayerPanel != null)
                {
                    _fps.PlayerInterfaceController.PlayerPanel.PopupMessage.ClearMessages();
                }
    }


    public void StartBombTimer(float secs)
    {
        // No null checks here, unlike ClearMessages, so _fps and its interface must exist; that
        // only holds on the owning client.
        _fps.PlayerInterfaceController.ScoresPanel.StartBombTimer(secs);
    }

    public void ClearBombTimer()
    {
        _fps.PlayerInterfaceController.ScoresPanel.ClearBombTimer();
    }

    [PunRPC]
    public void PickBomb()
    {
        // HasBomb is set on every copy that receives the RPC, so any client's OnDeath can raise
        // OnDropBomb. The owner shows the HUD icon, and the other copies show the bomb on the
        // doll's back.
        HasBomb = true;
        
        if (photonView.isMine)
        {
            _fps.PlayerInterfaceController.PlayerPanel.HasBombIcon.SetActive(true);
        }
        else
        {
            _remoteDollController.EnableBombOnBack = true;
        }
    }

    [PunRPC]
    public void RemoveBomb()
    {
        // Also called directly by ForceSpawn and UnspawnPlayer, so the UI and doll are
        // null-checked before use.
        HasBomb = false;
        
        if (photonView.isMine)
        {
            if (_fps != null)
                if (_fps.PlayerInterfaceController != null)
                    if (_fps.PlayerInterfaceController.PlayerPanel != null)
                    {
                        _fps.PlayerInterfaceController.PlayerPanel.HasBombIcon.SetActive(false);
                    }
        }
        else
        {
            if (_remoteDollController != null)
            {
                _remoteDollController.EnableBombOnBack = false;
            }
        }
    }

    /// <summary>
    /// State for the plant/diffuse flow: the callback to report completion, the toggle for the
    /// shared action button, and the set-point index handed back to the plant callback.
    /// </summary>
    private Action<NetworkPlayer, int> _bombPlantCallback;
    private Action<NetworkPlayer> _bombDiffuseCallback;
    private bool _isBombOperating;
    private int _setPointInd;

    public bool IsBombPlantEnabled { get; set; }

    /// <summary>
    /// Arms planting at set point setPointInd. Completion arrives through _fps.OnBombPlanted, and
    /// the HUD button toggles start and cancel. DisableBombPlant removes both subscriptions.
    /// </summary>
    public void EnableBombPlan(Action<NetworkPlayer, int> callback, int setPointInd)
    {
        IsBombPlantEnabled = true;
        _bombPlantCallback = callback;
        _setPointInd = setPointInd;
        _fps.OnBombPlanted += _fps_OnBombPlanted;

        _fps.PlayerInterfaceController.PlayerItemDetectorPanel.ShowBombAction();
        _fps.PlayerInterfaceController.PlayerItemDetectorPanel.OnBombActionClick += PlayerItemDetectorPanel_OnBombSetupClick;
    }
    
    /// <summary>
    /// One button does both jobs. The first press starts a 5.5-second plant and tells other clients
    /// to animate it; a press while planting cancels and stops the animation elsewhere.
    /// </summary>
    private void PlayerItemDetectorPanel_OnBombSetupClick()
    {
        if (_isBombOperating)
        {
            _fps.CancelPlantBomb();
            _isBombOperating = false;
            
            NetworkView.RPC("PlantBomb3PersonStop", PhotonTargets.Others);
        }
        else
        {
            _fps.BeginPlantBomb(5.5f);
            _isBombOperating = true;
            
            NetworkView.RPC("PlantBomb3PersonStart", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Same toggle as the plant handler, applied to diffusing, with the same 5.5-second duration
    /// and matching start/stop RPCs.
    /// </summary>
    private void PlayerItemDetectorPanel_OnBombDiffuseClick()
    {
        if (_isBombOperating)
        {
            _fps.CancelDiffuseBomb();
            _isBombOperating = false;
            
            NetworkView.RPC("DiffuseBomb3PersonStop", PhotonTargets.Others);
        }
        else
        {
            _fps.BeginDiffuseBomb(5.5f);
            _isBombOperating = true;
            
            NetworkView.RPC("DiffuseBomb3PersonStart", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Can be called whether or not planting was enabled. It cancels any plant in progress and
    /// detaches the handlers, touching the UI only if the panel still exists. It always sends the
    /// stop RPC so remote dolls leave the plant animation.
    /// </summary>
    public void DisableBombPlant()
    {
        IsBombPlantEnabled = false;
        _bombPlantCallback = null;

        if (_fps != null)
        {
            _fps.OnBombPlanted -= _fps_OnBombPlanted;
            _fps.CancelPlantBomb();
            
            if(_fps.PlayerInterfaceController != null && _fps.PlayerInterfaceController.PlayerItemDetectorPanel != null)
            {
                _fps.PlayerInterfaceController.PlayerItemDetectorPanel.HideBombAction();
                _fps.PlayerInterfaceController.PlayerItemDetectorPanel.OnBombActionClick -= PlayerItemDetectorPanel_OnBombSetupClick;
            }
            
            _isBombOperating = false;
        }

        NetworkView.RPC("PlantBomb3PersonStop", PhotonTargets.Others);
    }

    public bool IsBombDiffuseEnabled { get; set; }

    public void EnableBombDiffuse(Action<NetworkPlayer> callback)
    {
        IsBombDiffuseEnabled = true;
        _bombDiffuseCallback = callback;
        _fps.OnBombDiffused += _fps_OnBombDiffused;

        _fps.PlayerInterfaceController.PlayerItemDetectorPanel.ShowBombAction();
        _fps.PlayerInterfaceController.PlayerItemDetectorPanel.OnBombActionClick += PlayerItemDetectorPanel_OnBombDiffuseClick;
    }

    /// <summary>
    /// The callback runs first, while _bombDiffuseCallback is still set; DisableBombDiffuse then
    /// clears it and detaches the handlers.
    /// </summary>
    private void _fps_OnBombDiffused()
    {
        _bombDiffuseCallback.Invoke(this);
        _isBombOperating = false;
        DisableBombDiffuse();
    }

    public void DisableBombDiffuse()
    {
        IsBombDiffuseEnabled = false;
        _bombDiffuseCallback = null;

        if (_fps != null)
        {
            _fps.OnBombDiffused -= _fps_OnBombDiffused;
            _fps.CancelDiffuseBomb();
            
            if(_fps.PlayerInterfaceController != null && _fps.PlayerInterfaceController.PlayerItemDetectorPanel != null)
            {
                _fps.PlayerInterfaceController.PlayerItemDetectorPanel.HideBombAction();
                _fps.PlayerInterfaceController.PlayerItemDetectorPanel.OnBombActionClick -= PlayerItemDetectorPanel_OnBombDiffuseClick;
            }
            
            _isBombOperating = false;
        }

        NetworkView.RPC("DiffuseBomb3PersonStop", PhotonTargets.Others);
    }

    /// <summary>
    /// Reports the set-point index captured by EnableBombPlan, then tears the plant state down the
    /// same way as the diffuse path.
    /// </summary>
    private void _fps_OnBombPlanted()
    {
        _bombPlantCallback.Invoke(this, _setPointInd);
        _isBombOperating = false;
        DisableBombPlant();
    }

    /// <summary>
    /// These four animation RPCs act only while the doll object is active, so a hidden doll, such
    /// as a dead or spectating player's, ignores them.
    /// </summary>
    [PunRPC]
    public void PlantBomb3PersonStart()
    {
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.PlantBombAnimate(true);
        }
    }

    [PunRPC]
    public void PlantBomb3PersonStop()
    {
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.PlantBombAnimate(false);
        }
    }

    [PunRPC]
    public void DiffuseBomb3PersonStart()
    {
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.DiffuseBombAnimate(true);
        }
    }

    [PunRPC]
    public void DiffuseBomb3PersonStop()
    {
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.DiffuseBombAnimate(false);
        }
    }

    /// <summary>
    /// Looks up the PhotonView on first access and caches it in _networkView, which other members
    /// then read directly.
    /// </summary>
    public PhotonView NetworkView
    {
        get
        {
            if (_networkView == null)
            {
                _networkView = GetComponent<PhotonView>();
            }

            return _networkView;
        }
    }

    /// <summary>
    /// Set to true when a remote copy first reads the stream; the owner never sets it in this
    /// class.
    /// </summary>
    public bool IsSynced { get; set; }
    public MSPFps MspFps { get { return _fps; } }
    public ThirdPersonController ThirdPersonController { get { return _remoteDollController; } }
    public bool IsInvincible { get { return _isInvincible; } }

    /// <summary>
    /// The order matters. The PhotonView is resolved first, and Awake throws without one. The owner
    /// then resets battle state and registers as Utilities.CurrentPlayer. The rest of the setup
    /// caches scene objects and controllers, subscribes to controller and tournament events, and
    /// finally picks which presentation this client keeps.
    /// </summary>
    void Awake()
    {
        _thisTransform = GetComponent<Transform>();

        if (NetworkView == null)
        {
            throw new InvalidOperationException("Network view is null");
        }

        if (NetworkView.isMine)
        {
            CoreModel.PlayerBattleState.Reset();
            Utilities.CurrentPlayer = this;
        }

        _playerVoice = GetComponent<PlayerVoice>();
        _inputHandler = FindObjectOfType<InputHandler>();
        _interface = FindObjectOfType<UIBattleInterface>();
        _observers = FindObjectOfType<ObserverBehaviour>();
        _spawnSystem = FindObjectOfType<PW_SpawnSystem>();
        _minimapThirdPerson = GetComponent<PlayerMinimapThirdPerson>();
        
        _fps = ControllerScript.GetComponent<MSPFps>();
        _crouchingController = ControllerScript.GetComponent<CrouchingController>();
        
        // First-person control stays off until SpawnPlayer enables it.
        _fps.enabled = false;

        _remoteDollController = ThirdPersonCharacter.GetComponent<ThirdPersonController>();
        _fps.OnUseGrenade += OnThrowGrenade;
        _fps.OnUseMedkit += OnUseMedkit;
        _fps.OnChangeWeapon += OnChangeWeapon;
        _fps.OnShoot += OnShoot;
        _fps.OnHit += OnHit;
        _fps.OnReload += OnReload;
        CoreModel.QuarkTournament.PlayerSpawned += HandleRespawn;
        CoreModel.QuarkTournament.TotalRespawn += HandleTotalRespawn;
        CoreModel.QuarkTournament.OnPlayerJoined += OnPlayerJoined;

        // The owner starts as a spectator, which starts the observer camera and broadcasts
        // ResponseVisible.
        if (NetworkView.isMine)
        {
            SetSpectator(true);
        }
        
        IsSynced = false;

        // The owner keeps the first-person rig and hides its own doll. Remote copies destroy the
        // first-person object, so they only use the doll.
        if (NetworkView.isMine)
        {
            ThirdPersonCharacter.SetActive(false);
        }
        else
        {
            Destroy(ControllerScript.gameObject);
        }
    }

    /// <summary>
    /// _networkView is used directly here because Awake's NetworkView accesses have already cached
    /// it.
    /// </summary>
    void Start()
    {
        StartCoroutine(LoadCustomize());

        if (!_networkView.isMine)
        {
            StartCoroutine(LoadWeapons());
        }
        else
        {
            // Only the owner publishes its ping, immediately and then every 5 seconds.
            InvokeRepeating("UpdatePing", 0, 5);
        }

        StartCoroutine(SetupTeam());
        
        // Activating the doll once and restoring its previous state makes sure its components have
        // been initialized, while leaving the doll as visible or hidden as it was.
        bool prevHelmetState = ThirdPersonCharacter.gameObject.activeSelf;
        ThirdPersonCharacter.SetActive(true);
        ThirdPersonCharacter.SetActive(prevHelmetState);
    }

    private void UpdatePing()
    {
        // Stores the current Photon ping on the local player and flushes it.
        PhotonNetwork.player.SetPing(PhotonNetwork.GetPing());
        PhotonNetwork.player.Flush();
    }

    void OnEnable()
    {
        PlayerList.Add(this);
    }

    void OnDisable()
    {
        PlayerList.Remove(this);
    }

    /// <summary>
    /// Polls one frame at a time until the tournament room is ready, then looks up the owner's room
    /// player to set the doll's team and the minimap entry. Remote copies run it again on each
    /// respawn.
    /// </summary>
    private System.Collections.IEnumerator SetupTeam()
    {
        while(!CoreModel.QuarkTournament.IsRoomReady)
        {
            yield return null;
        }

        int ownerPhotonId = _networkView.owner.ID;
        QuarkRoomPlayer player = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(ownerPhotonId);
        _remoteDollController.SetTeam(player.Team);
        _minimapThirdPerson.SetupMinimap(player);
    }

    public bool IsSpectator
    {
        get
        {
            return _isSpectatorValue;
        }
        // Every assignment clears _followKiller. Only the client that owns this view switches the
        // observer camera and UI, using the mode SetSpectator stored in SpecatorMode beforehand.
        private set
        {
            _isSpectatorValue = value;
            _followKiller = false;
            if (NetworkView.owner != null && NetworkView.owner.isLocal)
                EnableObserve(_isSpectatorValue, SpecatorMode);
        }
    }

    /// <summary>
    /// Called by Update when the synced invincibility flag flips. The owner notifies its
    /// first-person view, and remote copies notify the doll.
    /// </summary>
    private void OnInvincibleValueChanged()
    {
        if (NetworkView.isMine)
        {
            _fps.OnInvincibleStateChanged(_isInvincible);
        }
        else
        {
            _remoteDollController.OnInvincibleStateChanged(_isInvincible);
        }
    }

    /// <summary>
    /// GrenadeVoice returns at once on the owner, so the thrower hears no voice line; remote copies
    /// play it from the ThrowGrenade RPC.
    /// </summary>
    void OnThrowGrenade()
    {
        NetworkView.RPC("ThrowGrenade", PhotonTargets.Others);
        GrenadeVoice();
    }

    /// <summary>
    /// Writes the local profile's helmet id into the local Photon player's property table. It then
    /// waits frame by frame until this view's owner has the helmet key and applies it to the doll.
    /// The value is cast straight to int.
    /// </summary>
    private System.Collections.IEnumerator LoadCustomize()
    {
        var user = PhotonNetwork.player;

        var prop = user.customProperties;
        var helmet = CoreModel.Profile.HelmetId;
        if (!prop.ContainsKey("Player.CustomizeHelmet"))
        { prop.Add("Player.CustomizeHelmet", helmet); }
        else { prop["Player.CustomizeHelmet"] = helmet; }

        // Without an owner there is no property table to wait on, so the doll keeps its default
        // helmet.
        if (NetworkView.owner == null)
        {
            yield break;
        }

        var prop1 = NetworkView.owner.customProperties;

        while (prop1.ContainsKey("Player.CustomizeHelmet") == false)
        {
            yield return null;
        }

        var helmet1 = (int)prop1["Player.CustomizeHelmet"];

        if (_remoteDollController != null)
        {
            _remoteDollController.SetHelmet(helmet1);
        }
    }

    void OnUseMedkit()
    {
        NetworkView.RPC("Healing", PhotonTargets.Others);
    }

    /// <summary>
    /// Remote copies only. The loop waits until the owner has published a positive weapon id.
    /// OnChangeWeapon writes the gadgets and camo in the same SetCustomProperties call, so they are
    /// read here without their own wait.
    /// </summary>
    private System.Collections.IEnumerator LoadWeapons()
    {
        if (NetworkView.isMine == true || NetworkView.owner == null)
        {
            yield break;
        }

        var prop = NetworkView.owner.customProperties;

        while (prop.ContainsKey("Player.WeaponId") == false || (int)prop["Player.WeaponId"] <= 0)
        {
            yield return null;
        }

        int id = (int)prop["Player.WeaponId"];
        int[] gadgets = (int[])prop["Player.WeaponGadgets"];
        int camo = (int)prop["Player.WeaponCamo"];

        WeaponTemplate weapon = CoreModel.StaticGameData.GetWeapon(id);
        _remoteDollController.ChangeWeapon(weapon, gadgets, camo);
    }

    /// <summary>
    /// An id missing from StaticGameData logs an error and publishes nothing. Otherwise the weapon
    /// is stored in the player's custom properties, which LoadWeapons reads on copies created
    /// later, and sent by RPC to copies already running.
    /// </summary>
    void OnChangeWeapon(WeaponProfile weaponProfile)
    {
        int id = weaponProfile.Id;
        WeaponTemplate weapon = CoreModel.StaticGameData.GetWeapon(id);
        if (weapon == null)
        {
            Debug.LogError("Wrong weapon ID");
            return;
        }

        var user = PhotonNetwork.player;

        var prop = user.customProperties;
        if (!prop.ContainsKey("Player.WeaponId"))
        { prop.Add("Player.WeaponId", id); }
        else { prop["Player.WeaponId"] = id; }

        var attachments = weaponProfile.EquippedGatgets.ToArray();

        prop["Player.WeaponGadgets"] = attachments;

        prop["Player.WeaponCamo"] = weaponProfile.Camouflage;

        user.SetCustomProperties(prop);

        NetworkView.RPC("ChangeWeapon", PhotonTargets.Others, weaponProfile.Id, attachments, weaponProfile.Camouflage);
        OnEventSomePlayerChangeWeapon(weapon);
    }

    /// <summary>
    /// Besides replicating the shot, resetting _invincibleExperieTime to now makes Update's
    /// Time.time &lt; _invincibleExperieTime test fail, ending spawn protection at the first shot.
    /// </summary>
    void OnShoot(Vector3 direction, float spread, int count)
    {
        NetworkView.RPC("Shoot", PhotonTargets.Others, direction, spread, count);
        OnEventSomePlayerShoot(_fps.CurrentWeapon.Template, direction, spread, count);

        _invincibleExperieTime = Time.time;
    }

    /// <summary>
    /// A shot fired by this player names its own view as the attacker.
    /// </summary>
    public void OnHit(int weaponId, int weaponPower, Transform hit, Vector3 origin, Vector3 direction, bool isHead)
    {
        OnHit(weaponId, weaponPower, hit, origin, direction, NetworkView.viewID, isHead);
    }

    /// <summary>
    /// The victim is found on the hit transform's root. If this client's copy of the victim shows
    /// the synced invincible flag, the hit is dropped before any RPC. Hit is sent to All on the
    /// victim's view: its owner applies damage, and the other clients play the hit reaction.
    /// </summary>
    public void OnHit(int weaponId, int weaponPower, Transform hit, Vector3 origin, Vector3 direction, int originViewId, bool isHead)
    {
        NetworkPlayer otherPlayer = hit.root.GetComponent<NetworkPlayer>();

        if (otherPlayer._isInvincible)
        {
            return;
        }

        PhotonView other = otherPlayer.NetworkView;
        if (other)
        {
            other.RPC("Hit", PhotonTargets.All, weaponId, weaponPower, origin, direction, originViewId, isHead);
        }
    }

    /// <summary>
    /// Sent to All on the struck player's view, but FlashbangEffect only acts on that player's
    /// owner.
    /// </summary>
    public void OnFlashbangEffect(float power, Transform hit)
    {
        PhotonView other = hit.root.GetComponent<PhotonView>();
        if (other)
        {
            other.RPC("FlashbangEffect", PhotonTargets.All, power);
        }
    }

    void OnReload(WeaponReloadType reloadType, int leftBullets)
    {
        // Both values are cast to byte, so leftBullets keeps only its low 8 bits; for example, 300
        // arrives as 44.
        NetworkView.RPC("Reload", PhotonTargets.Others, (byte)reloadType, (byte)leftBullets);
        OnEventSomePlayerReload();
    }

    /// <summary>
    /// Applied only while the doll is active; the change event is raised only in that case.
    /// </summary>
    [PunRPC]
    public void ChangeWeapon(int weaponId, int[] gadgets, int camo)
    {
        WeaponTemplate weapon = CoreModel.StaticGameData.GetWeapon(weaponId);
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.ChangeWeapon(weapon, gadgets, camo);
            OnEventSomePlayerChangeWeapon(weapon);
        }
    }

    /// <summary>
    /// Waits RespawnTime seconds, then hides the death panel and unspawns into spectator mode.
    /// SpawnPlayer stops this coroutine if a respawn arrives first.
    /// </summary>
    protected System.Collections.IEnumerator BeginUnspawn()
    { 
        yield return new WaitForSeconds(RespawnTime);
        if(CoreModel.QuarkTournament.IsSubroundFinished) yield return null;
        _interface.StateDeathPanel(false);
        UnspawnPlayer();
    }

    /// <summary>
    /// Replays the shot on a visible doll, raises the shoot event with the doll's weapon template,
    /// and briefly highlights the shooter on the minimap.
    /// </summary>
    [PunRPC]
    public void Shoot(Vector3 direction, float spread, int count)
    {
        if(_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.Shoot(direction, spread, count);
            OnEventSomePlayerShoot(_remoteDollController.GetWeaponTemplate(), direction, spread, count);
            if(_minimapThirdPerson != null)_minimapThirdPerson.AddHighlight(1f);
        }
    }

    [PunRPC]
    public void FlashbangEffect(float power)
    {
        if (NetworkView.isMine)
        {
            if (_fps == null)
            {
                return;
            }

            _fps.OnFlashbangEffect(power);
        }
    }

    /// <summary>
    /// weaponPower is made non-negative first. On the owner, an invincible player ignores the hit.
    /// Unknown weapon ids, such as the -1 from Die, give a null template for TakeDamage. The
    /// attacker's view owner goes into _assists unless it is already there or is the local player.
    /// A fatal hit calls OnDeath locally with an empty drop hash and drop id 0, which OnDeath fills
    /// in before broadcasting; otherwise the damage indicator points at the attacker.
    /// </summary>
    [PunRPC]
    public void Hit(int weaponId, int weaponPower, Vector3 origin, Vector3 direction, int viewID, bool isHead)
    {
        weaponPower = Mathf.Abs(weaponPower);
        if (NetworkView.isMine)
        {
            if (_isInvincible)
                return;

            WeaponTemplate wt = null;
            if(CoreModel.StaticGameData.WeaponTemplates.ContainsKey(weaponId))
            {
                wt = CoreModel.StaticGameData.GetWeapon(weaponId);
            }

            PlayerActionParameters battleState = CoreModel.PlayerBattleState;
            battleState.TakeDamage(weaponPower, wt);
            
            PhotonView playerViewGameObject = PhotonView.Find(viewID);

            QuarkRoomPlayer player = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(playerViewGameObject.ownerId);
            if(!_assists.Contains(player.Id) && player.Id != CoreModel.LocalQuarkPlayer.Id)
            {
                _assists.Add(player.Id);
            }

            if (battleState.IsDead)
            {
                OnDeath(weaponId, weaponPower, origin, direction, playerViewGameObject.ownerId, isHead, _assists.ToArray(), string.Empty, 0);
            }
            else
            {
                _fps.OnDamageEvent(weaponPower, playerViewGameObject.transform);
            }
        }
        else
        {
            // Remote copies only show a hit reaction, and only for a living, visible doll.
            if (!IsDead() && _remoteDollController.gameObject.activeSelf)
            {
                _remoteDollController.Hit();
            }
        }
    }

    /// <summary>
    /// OnReload sends this to Others, so the animation and the 40% voice chance run on remote
    /// copies.
    /// </summary>
    [PunRPC]
    public void Reload(byte reloadType, byte leftBullets)
    {
        if (!NetworkView.isMine)
        {
            if (_remoteDollController.gameObject.activeSelf)
            {
                _remoteDollController.Reload((WeaponReloadType)reloadType, leftBullets);
            }
        }

        ReloadVoice();
    }

    /// <summary>
    /// The guard is only ever set on the owner. The owner cancels bomb actions, disables control,
    /// starts the kill camera and drops its primary weapon unless carrying the bomb. It then
    /// broadcasts the death with the drop hash and id, and starts the unspawn timer unless the
    /// subround is over. Remote copies play the doll's death. Only the killer's client reports the
    /// kill, which includes a suicide reported by the owner.
    /// </summary>
    [PunRPC]
    public void OnDeath(int weaponId, int weaponPower, Vector3 origin, Vector3 direction, int killerId, bool isHead, int[] assists, string droppedWeaponHash, int dropId)
    {
        if(_isDeathTriggered)
        {
            return;
        }

        // find killer
        PhotonPlayer killer = PhotonPlayer.Find(killerId);
        _killerPlayer = NetworkPlayer.Find(killer.ID);

        if (NetworkView.isMine)
        {
            DisableBombDiffuse();
            DisableBombPlant();
            
            _fps.enabled = false;
            ControllerScript.enabled = false;

            StartCoroutine(EnableKillCam(weaponId, weaponPower, origin, direction));
            _fps.OnDeathEvent(killer, origin, direction, weaponId);
            if(!HasBomb) droppedWeaponHash = CreateDroppedWeapon();
            // dropId stays at its passed value unless a weapon was actually dropped; in that case
            // it becomes the primary weapon's id.
            if (_fps.WearsWeaponIn(WeaponSlot.Primary) && !string.IsNullOrEmpty(droppedWeaponHash))
            {
                dropId = _fps.GetCurrentPrimaryWeapon().Id;
            }

            NetworkView.RPC("OnDeath", PhotonTargets.Others, weaponId, weaponPower, origin, direction, killerId, isHead, assists, droppedWeaponHash, dropId);
            if(!CoreModel.QuarkTournament.IsSubroundFinished) _beginUnspawnCoroutine = StartCoroutine(BeginUnspawn());

            _isDeathTriggered = true;
        } 
        else
        {
            if (!NetworkView.isMine && _remoteDollController.gameObject.activeSelf)
            {
                _remoteDollController.Die(weaponId, weaponPower, origin, direction);
            }
        }

        if (killer.ID == PhotonNetwork.player.ID)
        {
            float distance = Vector3.Distance(origin, transform.position);
            SendKill(weaponId, assists, isHead, distance, droppedWeaponHash, dropId);
        }
        
        // Raised on every client that knows this player carries the bomb, with the death position.
        if(HasBomb)
        {
            OnDropBomb(transform.position);
        }

        // Restarts the minimap death timer when the local player made the kill, the victim is a
        // team ally, or the victim's body is unobstructed from the local camera and within the
        // camera-angle test.
        if (_minimapThirdPerson != null)
        {
            _minimapThirdPerson.ResetHighlight();
            NetworkPlayer player = Utilities.CurrentPlayer;
            var localPlayer = CoreModel.LocalQuarkPlayer;
            var deadPlayer = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(_networkView.owner.ID);
            bool isAlly = IsPlayersAlly(localPlayer, deadPlayer);
            if (killer.ID == PhotonNetwork.player.ID || isAlly || (IsPlayerPotentiallyVisible(player.MspFps.FPSCamera.transform.position, transform.position)
                                                                   && IsPlayerVisible(player.MspFps.FPSCamera, transform)))
            {
                _minimapThirdPerson.ResetDeathTimer();
            }
        }
    }

    /// <summary>
    /// Alliance only counts when the tournament requires teams.
    /// </summary>
    private bool IsPlayersAlly(QuarkRoomPlayer playerOne, QuarkRoomPlayer playerTwo)
    {
        return playerOne.IsAlly(playerTwo) && CoreModel.QuarkTournament.RequireTeams;
    }
    /// <summary>
    /// Returns false for the owner's own view and for a player whose synced spectator flag is set.
    /// Otherwise the line counts as clear if the Linecast, which skips the Player layer, hits
    /// nothing.
    /// </summary>
    private bool IsPlayerPotentiallyVisible(Vector3 minePlayerCameraPosition, Vector3 checkedPlayerPosition)
    {
        bool visible = false;
        if (!IsSpectator && !NetworkView.isMine)
        {
            //wall
            RaycastHit hit;
            var checkWallVisible = !Physics.Linecast(checkedPlayerPosition, minePlayerCameraPosition, out hit,
                ~(LayerMask.GetMask("Player")));
            visible = checkWallVisible;
        }

        return visible;
    }

    /// <summary>
    /// Compares the angle between the camera's forward vector and the direction to the player
    /// against the camera's fieldOfView. With a fieldOfView of 60, a player 45° off-axis passes and
    /// one 70° off fails.
    /// </summary>
    private bool IsPlayerVisible(Camera minePlayerCamera, Transform checkedPlayerTransform)
    {
        float fieldOfView = minePlayerCamera.fieldOfView;
        var camTransform = minePlayerCamera.transform;
        Vector3 forward = camTransform.forward.normalized;
        var heading = checkedPlayerTransform.position - camTransform.position;
        var direction = heading.normalized;
        var angle = Vector3.Angle(forward, direction);
        bool isVisibleInCamera = angle <= fieldOfView;
        return isVisibleInCamera;
    }

    /// <summary>
    /// Points the observer at the killer, or at nothing for a suicide. It hides the first-person
    /// object and places the doll at the first-person position, lowered by its x scale. After one
    /// frame the doll plays its death. With a real killer it then loops while the Linecast to the
    /// killer hits nothing outside the ignored layers, and zooms on the killer unless spectator
    /// mode has begun.
    /// </summary>
    System.Collections.IEnumerator EnableKillCam(int weaponId, int weaponPower, Vector3 origin, Vector3 direction)
    {
        _followKiller = true;
        _observers.PlayerKillTarget(this, _killerPlayer == this ? null : _killerPlayer);
        
        // camera
        ControllerScript.gameObject.SetActive(false);
        ThirdPersonCharacter.SetActive(true);
        ThirdPersonCharacter.transform.position = _fps.transform.position - Vector3.up * _fps.transform.localScale.x;
        ThirdPersonCharacter.transform.rotation = _fps.transform.rotation;

        yield return new WaitForEndOfFrame();
        
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.Die(weaponId, weaponPower, origin, direction);
        }

        if (_killerPlayer == this)
        {
            yield break;
        }

        if (_killerPlayer == null)
        {
            yield break; 
        }

        // waiting 4 kill
        while (!Physics.Linecast(_fps.transform.position, _killerPlayer.transform.position, ~KillCameraLayerIgnore)
               && !IsSpectator)
        {
            yield return null;
        }

        if (!IsSpectator)
        {
            _observers.PlayerObserveZoom(_killerPlayer);
        }
    }

    /// <summary>
    /// _networkView.owner is this view's owner, the dead player, so Kill receives the victim's room
    /// player id. A headshot is checked first and gives 12 beyond a distance of 30 and 11
    /// otherwise; a throwable weapon gives 13, and anything else gives 0. For example, a headshot
    /// from 45 units gives 12, and a grenade headshot from 10 gives 11.
    /// </summary>
    private void SendKill(int weaponId, int[] assists, bool headshot, float distance, string droppedWeaponHash, int dropId)
    {
        PhotonPlayer localPlayer = _networkView.owner;
        QuarkRoomPlayer myPlayer = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(localPlayer.ID);

        WeaponTemplate weapon = null;
        if(CoreModel.StaticGameData.WeaponTemplates.ContainsKey(weaponId))
        {
            weapon = CoreModel.StaticGameData.GetWeapon(weaponId);
        }

        List<int> assistIds = assists.ToList();

        if (headshot) //was headshot
        {
            CoreModel.QuarkTournament.Kill(weaponId, myPlayer.Id, assistIds, distance > 30 ? 12 : 11, droppedWeaponHash, dropId);
        }
        else if(weapon != null && weapon.Slot == WeaponSlot.Throwable)
        {
            CoreModel.QuarkTournament.Kill(weaponId, myPlayer.Id, assistIds, 13, droppedWeaponHash, dropId);
        }
        else
        {
            CoreModel.QuarkTournament.Kill(weaponId, myPlayer.Id, assistIds, 0, droppedWeaponHash, dropId);
        }
    }

    /// <summary>
    /// Returns an empty string when there is no primary weapon, when the weapon's owner is not the
    /// local profile, or when no Default-layer surface lies within 10 units below. An empty result
    /// tells OnDeath to leave dropId alone.
    /// </summary>
    private string CreateDroppedWeapon()
    {
        if(!_fps.WearsWeaponIn(WeaponSlot.Primary)) return string.Empty;

        WeaponProfile profile = _fps.GetCurrentPrimaryWeapon();
        if(profile.OwnerId != CoreModel.Profile.Id)
        {
            return string.Empty;
        }

        Ray ray = new Ray(_fps.transform.position, Vector3.down);
        RaycastHit rayHit = new RaycastHit();
        
        int layerMask = 1 << LayerMask.NameToLayer ("Default");
        
        if (!Physics.Raycast(ray, out rayHit, 10, layerMask))
        {
            return string.Empty;
        }

        // The drop sits 0.1 above the ground hit, laid flat with a 90° pitch and turned to the
        // camera's yaw.
        Vector3 dropWeaponPosition = rayHit.point + Vector3.up * 0.1f;
        Vector3 camEulerAngles = _fps.FPSCamera.transform.rotation.eulerAngles;
        Quaternion weaponRotation = Quaternion.Euler(90, camEulerAngles.y, 0);

        GameObject droppedWeaponGameObject = PhotonNetwork.Instantiate("DroppedWeaponContainer", dropWeaponPosition, weaponRotation, 0);
        DroppedWeapon droppedWeapon = droppedWeaponGameObject.GetComponent<DroppedWeapon>();
        if (droppedWeapon == null)
        {
            throw new NullReferenceException("Drop weapon script");
        }

        string hash = droppedWeapon.SetProfile(profile, CoreModel.UsernameWithClan);
        return hash;
    }
    
    /// <summary>
    /// Remote copies animate a visible doll. Every receiver highlights the thrower on the minimap
    /// and rolls the grenade voice line.
    /// </summary>
    [PunRPC]
    public void ThrowGrenade()
    {
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.ThrowGrenade();
        }

        if(_minimapThirdPerson != null)_minimapThirdPerson.AddHighlight(2);
        
        GrenadeVoice();
    }

    /// <summary>
    /// Plays healing on a visible doll and raises OnPlayerHealing on clients that receive the RPC.
    /// </summary>
    [PunRPC]
    public void Healing()
    {
        if (_remoteDollController.gameObject.activeSelf)
        {
            _remoteDollController.Healing();
        }

        OnPlayerHealing();
    }

    /// <summary>
    /// Spawning takes two phases. The owner calls it with Vector3.zero: it picks a random team
    /// spawn point, resets battle state and assists, and pauses transform sync while moving the
    /// rig. It then sends SpawnPlayer to All with the real position and starts invincibility. When
    /// that RPC comes back to the owner with a non-zero point, control and sync are turned back on.
    /// Throws if the team has no spawn point.
    /// </summary>
    [PunRPC]
    void SpawnPlayer(Vector3 networkSpawnPoint)
    {
        if (NetworkView.isMine)
        {
            SetSpectator(false);
            if (_beginUnspawnCoroutine != null)
            {
                StopCoroutine(_beginUnspawnCoroutine); 
            }

            if (networkSpawnPoint != Vector3.zero)
            {
                _fps.enabled = true;
                ControllerScript.enabled = true;
                _isSyncTransform = true;
                return;
            }
            else
            {
                int team = CoreModel.LocalQuarkPlayer.Team;
                Transform spawnPoint = _spawnSystem.GetRandomSpawnPoint(team);
                if (spawnPoint == null)
                {
                    throw new InvalidOperationException("No spawn points available!");
                }

                CoreModel.PlayerBattleState.Reset();
                _assists.Clear();
                _isSyncTransform = false;
                _fps.transform.position = spawnPoint.position;
                _fps.transform.rotation = spawnPoint.rotation;
                _fps.ResetInput();
                _fps.OnRespawnEvent();

                ThirdPersonCharacter.SetActive(false);
                _remoteDollController.Respawn();

                NetworkView.RPC("SpawnPlayer", PhotonTargets.All, spawnPoint.position);

                _isDeathTriggered = false;
                _invincibleExperieTime = Time.time + CoreModel.GameConfig.Project.InvincibleSeconds;
            }
        }
        else
        {
            int ownerPhotonId = _networkView.owner.ID;
            _remoteDollController.Respawn();
            StartCoroutine(SetupTeam());

            // Filling every buffered state with the spawn point stops Update from interpolating
            // the doll from where it died to where it respawned.
            for (int i = 0; i < _stateBuffer.Length; i++)
            {
                _stateBuffer[i].pos = networkSpawnPoint;
                _stateBuffer[i].moveSpeed = Vector2.zero;
            }

            transform.position = networkSpawnPoint;
        }

        // Clears any minimap highlight left from the previous life on every copy.
        if (_minimapThirdPerson != null)
        {
            _minimapThirdPerson.ResetHighlight();
        }
    }

    private void SendSpectatorInfo()
    {
        // Only the owner broadcasts; visible means not spectating.
        if (_networkView.isMine)
        {
            _networkView.RPC("ResponseVisible", PhotonTargets.All, !_isSpectatorValue);
        }
    }

    [PunRPC]
    void ResponseVisible(bool isVisible)
    {
        // Remote copies show or hide the doll, and the owner shows or hides its first-person rig.
        if (!_networkView.isMine)
        {
            RemoteStateVisible(isVisible);
        }
        else
        {
            LocalStateVisible(isVisible);
        }
    }

    /// <summary>
    /// On the owner, bomb state is cleared and a fresh spawn is chosen. On other copies the RPC
    /// goes only to the owner, which then takes the zero-point path itself.
    /// </summary>
    public void ForceSpawn()
    {
        if (NetworkView.isMine)
        {
            DisableBombPlant();
            DisableBombDiffuse();
            RemoveBomb();
            SpawnPlayer(Vector3.zero);
        }
        else
        {
            NetworkView.RPC("SpawnPlayer", NetworkView.owner, Vector3.zero);
        }
    }

    public void SetKIllCamera(NetworkPlayer player)
    {
        _observers.PlayerObserve(player);
    }

    /// <summary>
    /// Only the owner acts. It uses the animation observer once the tournament is finished and the
    /// standard observer otherwise, then moves to the next observed target, resets the first-person
    /// view, hides the doll and clears bomb state.
    /// </summary>
    public void UnspawnPlayer()
    {
        if (NetworkView.isMine)
        {
            var mode = ObserverCameraType.STANDART;
            var tournament = CoreModel.QuarkTournament;
            if(tournament != null && tournament.IsFinished)
            {
                mode = ObserverCameraType.ANIMATION;
            }

            SetSpectator(true, mode);
            StartCoroutine(SetKillCameraNext(0f));
            _fps.OnUnspawnEvent();
            ThirdPersonCharacter.SetActive(false);

            DisableBombPlant();
            DisableBombDiffuse();
            RemoveBomb();
        }
    }

    /// <summary>
    /// Does nothing if the player left spectator mode during the wait. It prefers observing another
    /// player and falls back to the general observer sequence.
    /// </summary>
    System.Collections.IEnumerator SetKillCameraNext(float time)
    {
        yield return new WaitForSeconds(time);
        if (!IsSpectator) yield break;
        if (_observers.CanStartPlayerObserve())
        {
            _observers.NextPlayerObserver();
        }
        else
        {
            _observers.NextObserve();
        }
    }

    void SetKillCamera(NetworkPlayer killer)
    {
        // Ignores a missing killer and suicides.
        if (killer == null || killer == this)
        {
            return;
        }

        SetKIllCamera(killer);
    }

    ObserverCameraType SpecatorMode;
    /// <summary>
    /// SpecatorMode must be set before IsSpectator, because the IsSpectator setter passes it to
    /// EnableObserve.
    /// </summary>
    public void SetSpectator(bool enabled = true, ObserverCameraType type = ObserverCameraType.STANDART)
    {
        SpecatorMode = type;
        IsSpectator = enabled;
        SendSpectatorInfo();
    }

    /// <summary>
    /// Throws if the first-person controller is missing. While the kill camera is following the
    /// killer, the rig's visibility is left as EnableKillCam set it.
    /// </summary>
    public void LocalStateVisible(bool state)
    {
        if (ControllerScript == null)
        {
            throw new InvalidOperationException("No firsperson character controller");
        }

        if (_followKiller)
        {
            return;
        } 

        ControllerScript.gameObject.SetActive(state);
    }

    public void RemoteStateVisible(bool state)
    {
        if (ThirdPersonCharacter == null)
        {
            throw new InvalidOperationException("No third person presentation for player");
        }

        ThirdPersonCharacter.gameObject.SetActive(state);
    }

    void OnPlayerJoined(QuarkRoomPlayer quarkRoomPlayer)
    {
        // Re-broadcasts visibility so a newly joined client sees this player's current spectator
        // state.
        SendSpectatorInfo();
    }

    /// <summary>
    /// Both sides use the same field order: spectator flag, position, rotation, movement, health,
    /// armor, crouch, velocity, invincibility. Changing the order on one side breaks the other.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        stream.Serialize(ref _isSpectatorValue);
        if (stream.isWriting)
        {
            Vector3 position = ControllerScript.transform.position;
            Quaternion rotation = ControllerScript.transform.rotation;
            Vector2 movement = Vector2.zero;
            int health = CoreModel.PlayerBattleState.Health;
            int armor = CoreModel.PlayerBattleState.Armor;
            Vector3 velocity = Vector3.zero;
            if (_isSyncTransform)
            {
                movement = _fps.Movement;
                velocity = ControllerScript.velocity;

                // Scewing for ThirdPersonCharacter
                if (Camera.main != null)
                {
                    rotation.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
                }
            }
            stream.Serialize(ref position);
            stream.Serialize(ref rotation);
            stream.Serialize(ref movement);
            stream.Serialize(ref health);
            stream.Serialize(ref armor);
            stream.Serialize(ref _isCrouching);
            stream.Serialize(ref velocity);
            stream.Serialize(ref _isInvincible);
        }
        else
        {
            IsSynced = true;
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            Vector2 movement = Vector2.zero;
            Vector3 velocity = Vector3.zero;

            stream.Serialize(ref position);
            stream.Serialize(ref rotation);
            stream.Serialize(ref movement);
            stream.Serialize(ref _health);
            stream.Serialize(ref _armor);
            stream.Serialize(ref _isCrouching);
            stream.Serialize(ref velocity);
            stream.Serialize(ref _isInvincible);

            // Shifts every entry one slot older and drops the oldest, so index 0 always holds the
            // newest state with its Photon send timestamp.
            for (int i = _stateBuffer.Length - 1; i >= 1; i--)
            {
                _stateBuffer[i] = _stateBuffer[i - 1];
            }

            State state;
            state.timestamp = info.timestamp;
            state.pos = position;
            state.rot = rotation;
            state.moveSpeed = movement;
            state.vel = velocity;

            _stateBuffer[0] = state;
            _timestampCount = Mathf.Min(_timestampCount + 1, _stateBuffer.Length);
        }
    }

    /// <summary>
    /// We have a window of interpolationBackTime where we basically play
    /// By having interpolationBackTime the average ping, you will usually use interpolation.
    /// And only if no more data arrives we will use extrapolation
    /// </summary>
    private float _interpolationBackTime = 0.33f;
    /// <summary>
    /// Extrapolation only moves the doll while the newest state is less than this many seconds
    /// behind playback time; the value also scales the velocity step.
    /// </summary>
    private float _extrapolationLimit = 0.4f;
    /// <summary>
    /// Newest state at index 0, oldest at the end.
    /// </summary>
    private State[] _stateBuffer = new State[20];

    private struct State
    {
        internal double timestamp;
        internal Vector3 pos;
        internal Quaternion rot;
        internal Vector2 moveSpeed;
        internal Vector3 vel;
    }

    /// <summary>
    /// Runs on all copies to detect invincibility flips. Remote copies play back the buffer at
    /// PhotonNetwork.time minus 0.33 s and also refresh the doll's crouch, marker, health, name and
    /// targetability. The owner only samples its crouch and invincibility for streaming.
    /// </summary>
    void Update()
    {
        if (_isInvincible != _isInvincibleTemp)
        {
            OnInvincibleValueChanged();
            _isInvincibleTemp = _isInvincible;
        }

        // Interpolation
        if (!NetworkView.isMine)
        {
            double currentTime = PhotonNetwork.time;
            double interpolationTime = currentTime - _interpolationBackTime;

            // Dead remote players are not moved. Before any state arrives, slot 0's timestamp is
            // 0, so the extrapolation branch runs and the gap is too large to move anything.
            if (!IsDead())
            {
                // Scans from the newest state to the oldest for the first one at or before
                // playback time, or for the oldest filled one. It blends from that state (lhs) to
                // the next newer one (rhs). With lhs at 10.00, rhs at 10.10 and playback at 10.04,
                // t is 0.4 and the doll sits 40% of the way.
                if (_stateBuffer[0].timestamp > interpolationTime)
                {
                    for (int i = 0; i < _timestampCount; i++)
                    {
                        if (_stateBuffer[i].timestamp <= interpolationTime || i == _timestampCount - 1)
                        {
                            State rhs = _stateBuffer[Mathf.Max(i - 1, 0)];
                            State lhs = _stateBuffer[i];

                            // When rhs and lhs are the same entry, as with a single buffered
                            // state, the length is 0 and t stays 0.
                            double length = rhs.timestamp - lhs.timestamp;
                            float t = 0.0f;
                            if (length > 0.0001)
                            {
                                t = (float)((interpolationTime - lhs.timestamp) / length);
                            }

                            // eulerAngles.x lies in 0–360. It is turned into a signed angle and
                            // then negated, so 350 becomes 10 and 20 becomes −20.
                            float targetX = rhs.rot.eulerAngles.x;
                            targetX = -(targetX > 180 ? targetX - 360 : targetX);

                            // Camera angle and move speed ease from their current values toward
                            // rhs by t; the body turns only around y.
                            _remoteDollController.AngleCameraY = Mathf.Lerp(_remoteDollController.AngleCameraY, targetX, t);
                            _remoteDollController.MoveSpeed = Vector2.Lerp(_remoteDollController.MoveSpeed, rhs.moveSpeed, t);
                            rhs.rot = Quaternion.Euler(0, rhs.rot.eulerAngles.y, 0);
                            lhs.rot = Quaternion.Euler(0, lhs.rot.eulerAngles.y, 0);
                            _thisTransform.position = Vector3.Lerp(lhs.pos, rhs.pos, t);
                            _thisTransform.rotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);

                            break;
                        }
                    }
                }
                else
                {
                    // When the newest state is older than playback time, the doll gets its angle
                    // and speed directly. Position eases toward latest.pos + vel × 0.4 × gap. For
                    // a 0.1 s gap at velocity (5,0,0), the target is 0.2 ahead on x. Beyond the
                    // 0.4 s gap the doll stays where it is.
                    State latest = _stateBuffer[0];
                    float targetX = latest.rot.eulerAngles.x;
                    targetX = -(targetX > 180 ? targetX - 360 : targetX);
                    latest.rot = Quaternion.Euler(0, latest.rot.eulerAngles.y, 0);
                    float extrapolationLength = (float)(interpolationTime - latest.timestamp);

                    _remoteDollController.AngleCameraY = targetX;
                    _remoteDollController.MoveSpeed = latest.moveSpeed;

                    if (extrapolationLength < _extrapolationLimit)
                    {
                        _thisTransform.position = Vector3.Lerp(transform.localPosition, latest.pos + latest.vel * _extrapolationLimit * extrapolationLength, Time.deltaTime * 20);
                        _thisTransform.rotation = latest.rot;

                    }
                }
            }

            if (_remoteDollController.gameObject.activeSelf)
            {
                _remoteDollController.SetCrouching(_isCrouching);
            }

            if (CoreModel.QuarkTournament.IsRoomReady)
            {
                int playerPhotonId = _networkView.owner.ID;
                // Nothing more is updated until the owner appears in the Quark room.
                if (!CoreModel.QuarkTournament.IsPlayerInQuarkRoom(playerPhotonId)) return;

                bool allyOfLocalPlayer = IsAllyOfLocalPlayer();

                QuarkRoomPlayer remotePlayer = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(playerPhotonId);
                if (_remoteDollController.gameObject.activeSelf)
                {
                    // Allies are always marked; enemies are marked only within EnemyMarkerTime of
                    // the last marker trigger. Allies cannot be targeted.
                    _remoteDollController.SetEnabled((Time.time - _enemyTitleTime) <= _remoteDollController.EnemyMarkerTime || allyOfLocalPlayer);
                    _remoteDollController.SetAlly(allyOfLocalPlayer);

                    _remoteDollController.SetHealth(_health);
                    _remoteDollController.SetNameTitle(remotePlayer.NameWithClan);
                }

                _thisTarget.IsAllowed = !allyOfLocalPlayer;
            }
        }
        else
        {
            _isCrouching = _crouchingController.IsCrouched;
            // The owner is invincible only when not spectating and before the spawn-protection
            // deadline.
            _isInvincible = !_isSpectatorValue && Time.time < _invincibleExperieTime;
        }
    }

    public bool IsDead()
    {
        // A remote player counts as dead when it is missing from the Quark room or inactive there.
        // The owner uses its battle state.
        if (!NetworkView.isMine)
        {
            int localQuarkPlayerId = _networkView.ownerId;
            if (!CoreModel.QuarkTournament.IsPlayerInQuarkRoom(localQuarkPlayerId)) return true;
            
            QuarkRoomPlayer player = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(localQuarkPlayerId);
            return !player.IsActive;
        }

        return CoreModel.PlayerBattleState.IsDead;
    }

    public void Die()
    {
        // Kills through the normal damage path: weapon id −1 gives a null template in Hit, the
        // 9999 power is fatal, and naming its own view as the attacker keeps the player out of its
        // own assists.
        NetworkView.RPC("Hit", PhotonTargets.All, -1, 9999, Vector3.zero, -transform.forward, NetworkView.viewID, false);
    }

    void OnDestroy()
    {
        // Detaches the controller and tournament handlers and gives up Utilities.CurrentPlayer if
        // this instance holds it.
        _fps.OnReload -= OnReload;
        _fps.OnHit -= OnHit;
        _fps.OnShoot -= OnShoot;
        CoreModel.QuarkTournament.PlayerSpawned -= HandleRespawn;
        CoreModel.QuarkTournament.TotalRespawn -= HandleTotalRespawn;
        CoreModel.QuarkTournament.OnPlayerJoined -= OnPlayerJoined;

        if (Utilities.CurrentPlayer == this)
        {
            Utilities.CurrentPlayer = null;
        }
    }
    private PlayerVoice _playerVoice;

    /// <summary>
    /// Only non-owner copies speak. A roll below 0.3 skips the line, so it plays about 70% of the
    /// time.
    /// </summary>
    private void GrenadeVoice()
    {
        if (NetworkView.isMine)
        {
            return;
        }

        float voiceRandomProcent = Random.Range(0f, 1f);

        if (voiceRandomProcent < 0.3f)
        {
            return;
        }

        if (_playerVoice != null)
            _playerVoice.PlayVoiceReply(VoiceReply.VoiceReplyTypeEnum.Grenade);
    }

    /// <summary>
    /// A roll below 0.6 skips the line, so it plays about 40% of the time.
    /// </summary>
    private void ReloadVoice()
    {
        float voiceRandomProcent = Random.Range(0f, 1f);

        if (voiceRandomProcent < 0.6f)
        {
            return;
        }

        if (_playerVoice != null)
            _playerVoice.PlayVoiceReply(VoiceReply.VoiceReplyTypeEnum.Reloading);
    }

    /// <summary>
    /// The observer panel is toggled for every mode except animation. When enabling, the observer
    /// for the given mode starts and the score and death panels are hidden. When disabling,
    /// observation stops. The on-screen sticks are off whenever observing.
    /// </summary>
    private void EnableObserve(bool enable, ObserverCameraType type = ObserverCameraType.STANDART)
    {
        if(type != ObserverCameraType.ANIMATION) _interface.StateObserverPanel(enable);
        if (enable)
        {
            switch(type)
            {
                case ObserverCameraType.STANDART:
                    _observers.StartObserver();
                    break;
                case ObserverCameraType.ANIMATION: 
                    _observers.StartAnimObserve();
                    break;
                case ObserverCameraType.KILLCAMERA:
                    _observers.NextPlayerObserver();
                    break;
            }

            _interface.ScoresPanel.EnableScorePanel(false, 0f);
            _interface.StateDeathPanel(false);
        } else
        {
            _observers.StopObserve();
        }

        _inputHandler.EnableSticks(!enable);
    }

    public bool GetSpectatorEnabled()
    {
        return IsSpectator;
    }

    public void HealthUpdated(object[] parameters)
    {
        // Reads parameters[1], so the array needs at least two entries.
        Debug.LogError("Updated. New amount " + parameters[1]);
    }
    
    public bool IsAllyOfLocalPlayer()
    {
        // A player not yet in the Quark room is treated as not allied.
        int remotePlayerPhotonId = _networkView.owner.ID;
        if (!CoreModel.QuarkTournament.IsPlayerInQuarkRoom(remotePlayerPhotonId)) return false;

        QuarkRoomPlayer remotePlayer = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(remotePlayerPhotonId);
        QuarkRoomPlayer localPlayer = CoreModel.LocalQuarkPlayer;

        return CoreModel.QuarkTournament.IsAllies(remotePlayer, localPlayer);
    }

    private void ShowTitleMarker()
    {
        // Only remote copies record the time; Update then shows the enemy marker for
        // EnemyMarkerTime.
        if (!NetworkView.isMine)
        {
            _enemyTitleTime = Time.time;
        }
    }

    private void HandleRespawn(int profileId, DateTime invincibleExpireDate)
    {
        // Only the owning client whose profile id matches respawns.
        if (_networkView.isMine && CoreModel.Profile.Id == profileId)
            ForceSpawn();
    }

    private void HandleTotalRespawn(DateTime invincibleExpireDate)
    {
        // Every owning client respawns on a total respawn.
        if (_networkView.isMine)
            ForceSpawn();
    }
    public static NetworkPlayer Find(int id)
    {
        // Matches on the PhotonView owner id and returns null when no enabled player has it.
        return PlayerList.FirstOrDefault(player => player.NetworkView.ownerId == id);
    }
}
