/*
 * Drives the local first-person player. Each Update moves the CharacterController, applies gravity
 * and fall damage, and reads input to aim, shoot, reload, switch weapons and throw grenades. It
 * then sways the arms and the camera. Long actions run as coroutines: weapon switch, reload,
 * grenade or C4, medkit, bomb plant and defuse, and weapon drop. Each raises a flag such as
 * IsWieldProcess, IsReloading, grenadeSequenceRunning or _isInjectorRunning, and the CanStart*
 * properties and the entry guards read these flags. The guards of UseMedkit, UseGrenade and the
 * bomb methods apply only when the Photon connection state is past JoinedLobby. Results leave
 * through C# events, SendMessage, Photon instantiation and the battle UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Control;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using CaltaTix.Legion.Quark;

[RequireComponent(typeof(CharacterController))]
public partial class MSPFps : LegionBehaviour
{
    /// <summary>
    /// Default field of view of FPSCamera. SlideGUIandArms eases the FOV back to it when the zoom
    /// is not drawn, and UpdateAiming divides the zoom FOV by it to scale aiming speed.
    /// </summary>
    public const float STANDART_CAMERA_FOV = 50f;
    
    /// <summary>
    /// Used as a plain 0.3 in two places: as the airborne target of _gravityVelocity in
    /// GravityPlayer, and as the seconds the fire button stays pressed in KnifeCounterAttackRoute.
    /// </summary>
    public const float ZOOM_MINIMUM = .3f;

    /// <summary>
    /// Cap for SpawnedBulletHoles. Once the list reaches this count, SpawnDecal returns the oldest
    /// hole to its pool.
    /// </summary>
    public const int BULLET_HOLES_COUNT_MAX = 20;

    //movement settings
    public ObscuredFloat _sprintSpeed = 6.0f;
    /// <summary>
    /// These are the speed candidates that GetCurrentMaxSpeed picks from. ResetInput sets MaxSpeed
    /// to the largest of them, which is 6 with these defaults, and MovePlayer uses it to turn world
    /// speed into the 0..1 Movement value.
    /// </summary>
    public ObscuredFloat _runSpeed = 4.0f;
    public ObscuredFloat _injuredWalkSpeed = 2.5f;
    public ObscuredFloat _aimWalkSpeed = 3.5f;
    public ObscuredFloat _crouchSpeed = 2.5f;
    /// <summary>
    /// A constant downward speed in units per second, subtracted from every move in MovePlayer
    /// rather than accumulated as an acceleration.
    /// </summary>
    public ObscuredFloat _gravity = 8.0f;
    /// <summary>
    /// Layers hit by the shot raycasts and by the projectile launch linecast in TryShoot.
    /// </summary>
    public LayerMask collisionLayers = -1;
    /// <summary>
    /// Layers for the line-of-sight raycast in IsCursorInArea that confirms an aim-assist target
    /// before auto fire.
    /// </summary>
    public LayerMask searchTargetLayers = -1;
    /// <summary>
    /// Read by AutoswitchOnNotEmptyWeapon. When false, a weapon with no ammo left stays in hand
    /// while the trigger is held.
    /// </summary>
    public bool AutoswitchWeaponWhenEmpty = true;

    //grenade settings
    public ObscuredInt           grenadeCount      = 0;
    /// <summary>
    /// Start and ResetInput refill grenadeCount to maxGrenadeCount. Each throw lowers it by one
    /// unless InfinityGrenades is set. Online, throwing also needs _coutProfileGrenades above zero.
    /// </summary>
    public ObscuredInt           maxGrenadeCount   = 2;

    [SerializeField]
    private GameObject _injectorHands;
    [SerializeField]
    private GameObject _plantBombHands;
    [SerializeField]
    private GameObject _diffuseBombHands;
    [SerializeField]
    private GameObject _c4Hands;
    /// <summary>
    /// Supplies the C4 spawn point used by GrenadeSequence, and is told of grenade changes in
    /// OnGrenadeChanged.
    /// </summary>
    public GrenadeHandSpawner grenadeHandSpawner;
    /// <summary>
    /// Arms root that SlideGUIandArms moves and rotates every frame for bobbing, sway, recoil and
    /// the aim pose.
    /// </summary>
    public Transform AxeArms;
    /// <summary>
    /// Origin of the confirmation raycast in IsCursorInArea; the ray direction comes from
    /// Camera.main through the aim point.
    /// </summary>
    public Transform PlayerCam;
    //Camera shake animation for weapon
    public Animation WeaponShakeAnimRoot;
    [HideInInspector]
    public bool IsDead = false;
    /// <summary>
    /// Pushed, together with _invulnerabilityTexture, into the global shader values _InvSpeed and
    /// _InvTex once in Start. Later changes in the inspector do not reach the shaders.
    /// </summary>
    [Range(0, 1)]
    public float _invulnerabilitySpeed = 0.3f;
    public Texture2D _invulnerabilityTexture;

    //hands for using grenades and detonator for bomb
    [SerializeField]
    private GameObject _grenadeHands;

    //true while throwing a grenade
    public bool                  grenadeSequenceRunning = false;
    /// <summary>
    /// Replaced in Start with every _CameraShake found in the scene. FireShake, DamageShake and
    /// ExplosionShake drive each entry in list order.
    /// </summary>
    private List<_CameraShake>   _cameraShakeControllers = new List<_CameraShake>();

    //player camera?
    public Transform            CameraPoint;
    /// <summary>
    /// FPSCamera renders the world and is zoomed by changing its FOV. WeaponCamera carries the
    /// night vision effect that SwitchNightVision toggles.
    /// </summary>
    public Camera               FPSCamera;
    public Camera               WeaponCamera;
    public PlayerMinimap        _playerMinimap;

    //overlay hit effect prefabs
    public GameObject           Blood;
    public GameObject           Sparkle;
    public GameObject           WoodSfx;
    public GameObject           WaterSfx;
    public GameObject           GroundSfx;

    public AudioClip            InjectionAudio;
    public AudioClip            GrenadeThrowAudio;
    public AudioClip            WeaponDropAudio;
    public AudioClip            WeaponPickupAudio;
    public AudioClip            WeaponZoomInAudio;
    public AudioClip            WeaponZoomOutAudio;
    public AudioClip            FlashbangAudioClip;

    /// <summary>
    /// One clip is picked at random for each hit in OnDamageEvent. The array is read through its
    /// Length on every damage, so it must be assigned.
    /// </summary>
    public AudioClip[]          DamageSound;
    public AudioClip            DeathSound;
    /// <summary>
    /// GravityPlayer indexes these lists at random on every change of grounded state, so each list
    /// needs at least one entry.
    /// </summary>
    public List<AudioClip>      FallImpactSounds;
    public List<AudioClip>      JumpSound;

    public delegate void EventReload(WeaponReloadType reloadType, int leftBullets);

    /// <summary>
    /// Every event here starts with an empty handler, so the code can invoke it without subscribers
    /// and without a null check.
    /// </summary>
    public event EventReload OnReload = (reloadType, leftBullets) => { };

    public delegate void EventHit(int weaponId, int weaponPower, Transform hit, Vector3 origin, Vector3 direction, bool isHead);

    public event EventHit OnHit = (wId, wp, h, o, d, i) => { };

    public delegate void EventShoot(Vector3 direction, float spread, int count);

    public event EventShoot OnShoot = (v3, f, i) => { };

    public delegate void EventChangeWeapon(WeaponProfile weapon);

    public event EventChangeWeapon  OnChangeWeapon   = (w) => { };
    public event System.Action      OnUseGrenade     = () => { };
    public event System.Action      OnUseMedkit      = () => { };
    public event System.Action<bool> OnZoomChange     = (state) => { };
    public event System.Action      OnBombPlanted    = () => { };
    public event System.Action      OnBombDiffused   = () => { };

    /// <summary>
    /// Set by Reload and cleared at its end, by CancleReloading or by ResetInput. While set it
    /// blocks shooting (IsFireTime), aiming, CanStartAction and item pickups.
    /// </summary>
    public bool             IsReloading                 { get; set; }

    /// <summary>
    /// The input direction scaled by the share of MaxSpeed actually moved. MovePlayer writes it
    /// every frame.
    /// </summary>
    public Vector2          Movement                    { get; private set; }
    private bool            _isAiming                   = false;

    public bool             IsAiming
    {
        get { return _isAiming; }
    }

    private bool            _zoomStateDraw = false;

    /// <summary>
    /// Every set calls OnZoomStateDrawChanged, even when the value does not change. ZoomUpdate sets
    /// this property on every Update, so the sniper scope overlay state is pushed each frame.
    /// </summary>
    public bool             ZoomStateDraw
    {
        get { return _zoomStateDraw; }
        set
        {
            _zoomStateDraw = value;
            OnZoomStateDrawChanged();
        }
    }

    //cheats
    public ObscuredBool    InfinityClips                { get; set; }
    /// <summary>
    /// When InfinityClips is set, Reload passes false as the first ReloadWeaponAmmo argument and
    /// UpdateGUI shows -1 clips. InfinityGrenades skips the grenadeCount decrement in
    /// GrenadeSequence.
    /// </summary>
    public ObscuredBool    InfinityGrenades             { get; set; }

    /// <summary>
    /// The largest of the five speed fields, computed in ResetInput. It is zero until ResetInput
    /// first runs, and Start calls ResetInput before the first Update.
    /// </summary>
    public float           MaxSpeed                     { get; private set; }
    public WeaponShooterBehaviour ShooterBehaviour   { get { return _currentItemShooter; } }

    private WeaponTemplate      _currentGrenade             = null;

    /// <summary>
    /// The setter ignores assignments of the same reference. A different template goes through
    /// OnGrenadeChanged, which loads the throwable hand data and the profile grenade count.
    /// </summary>
    public WeaponTemplate CurrentGrenade
    {
        get { return _currentGrenade; }
        set
        {
            if (_currentGrenade == value) { return; }
            _currentGrenade = value;
            OnGrenadeChanged(_currentGrenade);
        }
    }

    private WeaponBehaviour     _currentWeaponBehaviour     = null;

    public WeaponBehaviour CurrentWeapon
    {
        get
        {
            return _currentWeaponBehaviour;
        }
    }

    /// <summary>
    /// Makes a weapon current. It caches the weapon's shooter, view data, aim gadget and localized
    /// name, refreshes the aim button and the invincibility effect, and then starts
    /// SwitchWeaponProcess through SwtichByWeapon for the unwield/wield sequence. A null argument
    /// clears the current weapon and does nothing else.
    /// </summary>
    public void SetWeapon(WeaponBehaviour weaponBehaviour)
    {
        _currentWeaponBehaviour = weaponBehaviour;
        if (_currentWeaponBehaviour != null)
        {
            _currentItemShooter = _currentWeaponBehaviour.GetComponent<WeaponShooterBehaviour>();
            _currentItemViewData = ViewSettings.GetWeaponViewDataById(_currentWeaponBehaviour.Template.Id);
            if (_currentItemShooter != null && _currentItemShooter.WeaponCustomizationBehaviour != null)
            {
                _currentAimSight = _currentItemShooter.WeaponCustomizationBehaviour.GetCurrentAimGadget();
            }
            if (_currentWeaponBehaviour != null)
            {
                // The localization key is "Weapons/WeaponName" followed by the template name.
                _currentWeaponName = I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" +
                    _currentWeaponBehaviour.Template.Name);
            }

            UpdateOnWeaponChanged();
            SwtichByWeapon(_currentWeaponBehaviour);
        }
    }

    private ItemTemplate        _currentMedkit              = null;

    /// <summary>
    /// Like CurrentGrenade, only a different reference reaches OnMedkitChanged.
    /// </summary>
    public ItemTemplate CurrentMedkit
    {
        get { return _currentMedkit; }
        set
        {
            if (_currentMedkit == value) { return; }
            _currentMedkit = value;
            OnMedkitChanged(_currentMedkit);
        }
    }

    /// <summary>
    /// Its IsCrouched flag selects _crouchSpeed in GetCurrentMaxSpeed, cancels running in IsRun,
    /// and halves bobbing in SlideGUIandArms.
    /// </summary>
    private CrouchingController _crouchingController        = null;

    public CrouchingController  GetCrouchingController()
    {
        return _crouchingController;
    }

    private bool                _isPause                    = false;
    private bool                _dropWeaponProcess          = false;
    /// <summary>
    /// Smoothed look input, clamped to ±0.8, that shifts and tilts the arms. Each Ref field holds
    /// the SmoothDamp velocity of its partner.
    /// </summary>
    private float               SwayWeaponFromCameraRotateX = 0.0f;
    private float               SwayWeaponFromCameraRotateXRef = 0.0f;
    private float               SwayWeaponFromCameraRotateY = 0.0f;
    private float               SwayWeaponFromCameraRotateYRef = 0.0f;

    private InventoryBehaviour _inventoryBehaviour = null;
    /// <summary>
    /// Resolved lazily on first use and then cached.
    /// </summary>
    private InventoryBehaviour InventoryBehaviour
    {
        get
        {
            if (_inventoryBehaviour == null)
            {
                _inventoryBehaviour = GetComponent<InventoryBehaviour>();
            }
            return _inventoryBehaviour;
        }
    }

    private NetworkPlayer       _networkPlayer              = null;

    /// <summary>
    /// Resolved lazily from the root object on first use and then cached.
    /// </summary>
    private NetworkPlayer       NetworkPlayer
    {
        get
        {
            if (_networkPlayer == null)
            {
                _networkPlayer = transform.root.GetComponent<NetworkPlayer>();
            }
            return _networkPlayer;
        }
    }

    private AudioEffectsListener _audioEffectListener     = null;
    private PW_AudioSys         _audioSystem                = null;
    private PainHUD             _painHud                    = null;
    private ItemDetector        _itemDetector               = null;
    private bl_IndicatorManager _indicatorManager           = null;

    private FastPoolManager     _fastPool                   = null;

    //---> UIController
    private UIBattleInterface   _playerInterfaceController  = null;
    public UIBattleInterface    PlayerInterfaceController
    {
        get { return _playerInterfaceController; }
    }
    private PlayerHealthBar     _healthBar                  = null;
    //<--- UIController

    private CharacterController _characterController        = null;

    /// <summary>
    /// True for one second after each hit, through ApplyDamageSpeedRoutine. While it is true,
    /// GetCurrentMaxSpeed returns _injuredWalkSpeed unless the zoom is drawn.
    /// </summary>
    private bool                _isTakingDamage             = false;
    /// <summary>
    /// True from UseMedkit until UseMedkitProcess finishes re-wielding. It blocks shooting,
    /// switching, throwing, pickups and other actions meanwhile.
    /// </summary>
    private bool                _isInjectorRunning          = false;

    private Transform           _transform                  = null;
    /// <summary>
    /// Result of the most recent ray shot. It is shared across the pellet loop in TryShoot and
    /// passed to the shooter on each iteration.
    /// </summary>
    private RaycastHit          _shootHit;

    /// <summary>
    /// Factor on horizontal speed. It eases toward 1 on the ground and toward 0.3 in the air over
    /// about a second, so air control fades after leaving the ground. It also scales vertical bob
    /// in the air.
    /// </summary>
    private float               _gravityVelocity;
    private float               _gravityVelicityRef;
    /// <summary>
    /// Extra arm pitch in degrees. It eases toward 6 while airborne and not firing, and toward 0
    /// otherwise.
    /// </summary>
    private float               _gravityInclin;
    private float               _gravityInclinRef;
    /// <summary>
    /// How many of the current grenade item the player profile holds. UpdateGrenadesCount refreshes
    /// it; it is zero when no grenade is set.
    /// </summary>
    private int                 _coutProfileGrenades;

    private InputHandler        _inputHandler;
    private AimingControl       _aimingControl;
    private WeaponViewSettings  _currentItemViewData;
    private WeaponShooterBehaviour _currentItemShooter;
    private string              _currentWeaponName;
    private WeaponThrowableBehaviour _currentGrenadeThrowableBehaviour;
    private DeadCollider        _deadCollider;
    /// <summary>
    /// Time of the last frame an in-range target was under the aim. TrigerFire keeps auto fire on
    /// for _stickyFireSeconds after it.
    /// </summary>
    private float               _lastSuccessTargetTimestamp;
    private Coroutine           _applyDamageRoutine;
    private Coroutine           _reloadCoroutine;
    private WeaponGadgetAimSight _currentAimSight;

    protected bool              _isRun                      = false;
    /// <summary>
    /// Time.time when running last stopped. MovePlayer allows a new run only 1.52 s after it.
    /// </summary>
    protected float             _previousRunEndedTimestamp  = 0f;
    /// <summary>
    /// Speed eased toward the target of GetCurrentMaxSpeed over 0.2 s, so changes between walk, run
    /// and aim ramp instead of jumping.
    /// </summary>
    protected float             dampenedMaxSpeed            = 0f;
    protected float             _actualMaxSpeedDamperVelocity = 0f;
    protected TargetibleObject  SearchingTarget             = null;
    protected Rect              HeadArea                    = new Rect();
    protected Rect              BodyArea                    = new Rect();

    /// <summary>
    /// Time of the last empty-click sound, which limits that sound to one every 0.4 s.
    /// </summary>
    protected float             NoAmmoClipTime              = 0f;

    /// <summary>
    /// _axeXPos and _axeZPos offset the arms. TryShoot sets _axeZPos to -0.05 on each shot as
    /// kickback and back to 0 when no shot fires. _axeYCoef is the arms' base height in
    /// SlideGUIandArms.
    /// </summary>
    private float               _axeXPos;
    private float               _axeZPos;
    private float               _axeYCoef;

    /// <summary>
    /// A two-stage shot impact: ShootingImpact decays to zero and ShootImpactReal follows it. These
    /// fields hold the SmoothDamp velocities of each axis.
    /// </summary>
    protected float             ShootImpactSpeedX           = 0f;
    protected float             ShootImpactSpeedY           = 0f;

    protected float             ShootImpactSpeedZ           = 0f;
    protected float             ShootImpactRealSpeedX       = 0f;
    protected float             ShootImpactRealSpeedY       = 0f;
    protected float             ShootImpactRealSpeedZ       = 0f;
    /// <summary>
    /// True while SwitchWeaponProcess runs. A second switch started meanwhile exits at once, and
    /// shooting, actions and counter-attacks are blocked.
    /// </summary>
    protected bool              IsWieldProcess              = false;


    /// <summary>
    /// Bobbing values shared by the camera sway and the arms sway in SlideGUIandArms. Each ref
    /// field is the SmoothDamp velocity of its value.
    /// </summary>
    protected float             WeapSinY                    = 0f;
    protected float             refWeapSinY                 = 0f;
    protected float             WeapSinX                    = 0f;
    protected float             refWeapSinX                 = 0f;
    protected float             WeapSinZ                    = 0f;
    protected float             refWeapSinZ                 = 0f;
    protected float             WeaponSwayX                 = 0f;
    protected float             WeaponSwayZ                 = 0f;
    protected float             WeaponSwayForce             = 0f;
    protected float             WeaponSwayForceRef          = 0f;
    protected float             SwayWeaponHorizontaly       = 0f;
    protected float             SwayWeaponHorizontalyRef    = 0f;
    protected Vector3           AxeArmSwayingRef            = Vector3.zero;

    protected Vector2           PCMoveSencivity             = new Vector2(1, 1);
    protected Vector2           HudSwayingRef;
    protected Vector3           ShootImpactReal             = Vector3.zero;

    /// <summary>
    /// Scales the FOV smoothing time (0.8 × 0.12 ≈ 0.1 s) and the arms' smoothing toward the aim
    /// pose.
    /// </summary>
    protected float             ZoomSpeed                   = 0.8f;
    protected float             _fovSmoothRef;
    /// <summary>
    /// A random jolt of [-1,1] per axis on each shot, shrunk by 10% each frame in UpdateShake. Its
    /// z component adds roll to the idle bobbing.
    /// </summary>
    protected Vector3           Shake                       = Vector3.zero;
    /// <summary>
    /// Holds the oldest decal first. SpawnDecal caps it at BULLET_HOLES_COUNT_MAX.
    /// </summary>
    protected List<BulletHole>  SpawnedBulletHoles          = new List<BulletHole>();

    /// <summary>
    /// Decal prefabs for each surface tag. SpawnDecal uses the Metal list for any tag other than
    /// Wood and Ground, and does nothing when the chosen list is empty.
    /// </summary>
    [HeaderAttribute("Bullet holes")]
    public List<GameObject>     BulletHolesWood             = new List<GameObject>();
    public List<GameObject>     BulletHolesGround           = new List<GameObject>();
    public List<GameObject>     BulletHolesMetal            = new List<GameObject>();

    /// <summary>
    /// TryShoot lowers it by RecoilAccuracyReduction on each trigger pull, never below 0.
    /// UpdateAiming restores it toward 1 at AccuracyRestorePerSecond.
    /// </summary>
    private float               _accuracy                   = 1f;
    /// <summary>
    /// Recomputed every frame by CalculateWeaponSpread in UpdateAiming. TryShoot uses half of it,
    /// scaled by a random modifier, as the pellet cone angle.
    /// </summary>
    private float               _currentSpreadAngle         = 10f;

    private SimpleCrosshair     _crossHair                  = null;
    private Vector3             ShootingImpact              = Vector3.zero;


    /// <summary>
    /// Falls back to the SimpleCrosshair on this object when no crosshair has been set.
    /// </summary>
    protected SimpleCrosshair Crosshair
    {
        get
        {
            if (_crossHair == null)
            {
                _crossHair = GetComponent<SimpleCrosshair>();
            }
            return _crossHair;
        }
        set
        {
            _crossHair = value;
        }
    }

    /// <summary>
    /// An attached aim gadget overrides the weapon view data's scope name. CurrentZoomType below
    /// follows the same rule.
    /// </summary>
    private string CurrentZoomScopeName
    {
        get
        {
            if (_currentAimSight != null)
            {
                return _currentAimSight.GetZoomScopeName();
            }
            return _currentItemViewData.SniperScopeName;
        }
    }

    private WeaponZoomType CurrentZoomType
    {
        get
        {
            if (_currentAimSight != null)
            {
                return _currentAimSight.GetZoomType();
            }
            return _currentItemViewData.ZoomType;
        }
    }

    [HeaderAttribute("Gravity")]
    public bool _gravityFallDamage = true;
    /// <summary>
    /// Once air time reaches FlyTimeMax, fall damage is air time × threshold. With the defaults, a
    /// 1 s fall deals 50.
    /// </summary>
    public ObscuredFloat _FallImpactDamageTreshhold = 50f;
    public ObscuredFloat _FallImpactDamageFlyTimeMax = .8f;

    /// <summary>
    /// while _stickyFireSeconds has not passed,
    /// weapon continues to shoot even if there
    /// are no enemies in area
    /// </summary>
    private float _stickyFireSeconds = 0.15f;

    /// <summary>
    /// A small backward kick, set for each pellet in TryShoot and eased to zero over 0.05 s in
    /// SlideGUIandArms.
    /// </summary>
    private Vector3 _weaponRecoilVector3 = Vector3.zero;
    private Vector3 _weaponRecoilRef = Vector3.zero;

    /// <summary>
    /// When true, OthersPlayerControl starts a reload as soon as the clip is empty and spare ammo
    /// remains.
    /// </summary>
    public bool AutoReloading = true;

    /// <summary>
    /// Plant and defuse flags, plus the coroutines kept so that the Cancel methods can stop them.
    /// The flags block shooting, aiming, switching, medkits and other actions.
    /// </summary>
    private bool                _isPlantingBomb             = false;
    private Coroutine           _plantingBombCoroutine      = null;

    private bool                _isDiffusingBomb            = false;
    private Coroutine           _diffusingBombCoroutine     = null;

    // Use this for initialization
    //------Spawn handlers------
    private void Awake()
    {
        // Awake only caches components and scene objects. Start uses the
        // _playerInterfaceController and _inputHandler found here.
        _deadCollider = new DeadCollider(gameObject);

        _playerInterfaceController = FindObjectOfType<UIBattleInterface>();
        _inputHandler = FindObjectOfType<InputHandler>();
        _aimingControl = GetComponent<AimingControl>();
        _medKitController = GetComponent<MedKitController>();
        _characterController = GetComponent<CharacterController>();
        _crouchingController = GetComponent<CrouchingController>();
        _audioSource = GetComponent<AudioSource>();
        _playerMinimap = GetComponent<PlayerMinimap>();
    }

    private void Start()
    {
        _itemDetector = GetComponent<ItemDetector>();
        _audioEffectListener = GetComponent<AudioEffectsListener>();
        _painHud = GetComponent<PainHUD>();
        _audioSystem = FindObjectOfType<PW_AudioSys>();
        _healthBar = FindObjectOfType<PlayerHealthBar>();

        _playerInterfaceController.PlayerItemDetectorPanel.SetItemDetector(_itemDetector);

        // -1 leaves the frame rate to the platform default.
        Application.targetFrameRate = -1;
        _fastPool = FastPoolManager.Instance;

        // Each shake controller is bound to its own Camera, or to FPSCamera when its object has
        // none. This replaces whatever camera list it had before.
        _cameraShakeControllers = new List<_CameraShake>(FindObjectsOfType<_CameraShake>());
        foreach (var cameraShake in _cameraShakeControllers)
        {
            cameraShake.cameras.Clear();
            Camera c = cameraShake.gameObject.GetComponent<Camera>();
            if (c == null)
            {
                c = FPSCamera;
            }
            cameraShake.cameras.Add(c);
        }
        _transform = transform;

        // The order matters. The inventory is reset and the kit restored by ResetWeapons before
        // ResetInput picks the available weapon and computes MaxSpeed.
        InventoryBehaviour.DisableWeapons();
        InventoryBehaviour.ResetWeapons();

        grenadeCount = maxGrenadeCount;
        ResetWeapons();
        CoreModel.PlayerBattleState.Reset();
        ResetInput();

        if (_playerInterfaceController != null)
        {
            _playerInterfaceController.StatePlayerPanel(true);
        }

        UpdateProFlares();

        Shader.SetGlobalTexture("_InvTex", _invulnerabilityTexture);
        Shader.SetGlobalFloat("_InvSpeed", _invulnerabilitySpeed);

        // Both subscriptions are removed again in OnDestroy.
        _inputHandler.WeaponSwipe.SwipeEvent += OnInputWeaponSwipe;
        CoreModel.Quark.ItemUpdated += OnProfileUpdatedEvent;
    }

    //------Update handlers------
    private void Update()
    {
        // Order within a frame: movement and gravity first, then input and shooting, then shake
        // decay, HUD, aiming spread and the grenade button state.
        MovePlayer();
        GravityPlayer();
        OthersPlayerControl();
        UpdateShake();
        UpdateGUI();
        UpdateAiming();
        UpdateMedkits();
        UpdateGrenades();
    }

    private void OnDestroy()
    {
		_inputHandler.WeaponSwipe.SwipeEvent -= OnInputWeaponSwipe;
        CoreModel.Quark.ItemUpdated -= OnProfileUpdatedEvent;
        // Destroys placed C4 at once here. OnDisable and OnDeathEvent schedule the same cleanup by
        // name after 2 s.
        DefuseC4();
    }

    private void OnDisable()
    {
        Invoke("DefuseC4", 2.0f);
    }

    private void OnProfileUpdatedEvent(ItemProfile profile)
    {
        UpdateGrenadesCount();
    }

    /// <summary>
    /// A swipe beyond ±10 percent switches weapon. A positive swipe walks the GetPrevSlot order
    /// (next = false) and a negative swipe walks GetNextSlot. Within ±10 nothing happens.
    /// </summary>
    private void OnInputWeaponSwipe(float percent)
    {
        if (percent > 10.0f)
        {
            BeginWeaponSwitch(false);
        }
        else if (percent < -10.0f)
        {
            BeginWeaponSwitch(true);
        }
    }

    //Events--------------
    //--from input
    public void OnDeathEvent(PhotonPlayer player, Vector3 origin, Vector3 direction, int weaponId)
    {
        // The fade is scheduled only while the subround is still running and the object is active,
        // since coroutines cannot start on an inactive object. The weapon drop and death sound
        // below use the same activity check.
        if (!CoreModel.QuarkTournament.IsSubroundFinished
            && gameObject.activeSelf)
        {
            StartCoroutine(ScreenFadeOut());
        }
        IsDead = true;
        SetAiming(false);

        if (CurrentWeapon != null
            && gameObject.activeSelf)
        {
            StartCoroutine(DropWeaponAnimationProcess());
        }

        if (DeathSound != null
            && gameObject.activeSelf)
        {
            _audioSource.PlayOneShot(DeathSound, _audioSystem.GetEffectsVolume());
        }

        if (_painHud != null)
        {
            _painHud.OnDeath();
        }
        if (_playerMinimap != null)
        {
            _playerMinimap.OnDeath();
        }
        ResetFlyTime();
        ResetFlashbang();
        InventoryBehaviour.ResetWeapons();

        if (_playerInterfaceController != null)
        {
            // The killer's custom properties give the weapon id they carry. Its gadgets are shown
            // only when that id matches the killing weaponId; otherwise gadgets stays null.
            int weaponProfileId = 0;
            if (player.customProperties.ContainsKey("Player.WeaponId"))
            {
                weaponProfileId = (int)player.customProperties["Player.WeaponId"];
            }

            int[] gadgets = null;
            if (player.customProperties.ContainsKey("Player.WeaponGadgets")
                && weaponId == weaponProfileId)
            {
                gadgets = (int[])player.customProperties["Player.WeaponGadgets"];
            }
            QuarkRoomPlayer quarkPlayer = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(player.ID);
            NetworkPlayer np = NetworkPlayer.Find(player.ID);

            // The death panel is filled and shown only for weapon ids known to the static game
            // data. The player, scope and score panels change either way.
            if (CoreModel.StaticGameData.ContainWeapon(weaponId))
            {
                WeaponTemplate weapon = CoreModel.StaticGameData.GetWeapon(weaponId);
                _playerInterfaceController.DeathPanel.SetInfo(np, quarkPlayer, weapon, gadgets);
                _playerInterfaceController.StateDeathPanel(true);
            }

            _playerInterfaceController.StatePlayerPanel(false);
            _playerInterfaceController.StateScopePanel(false);
            _playerInterfaceController.ScoresPanel.EnableScorePanel(true, 2.0f);
        }

        // Placed C4 is removed 2 s after death.
        Invoke("DefuseC4", 2.0f);

        // Stops aim assist until OnRespawnEvent enables and resets it again.
        AimingControl ac = GetComponent<AimingControl>();
        ac.enabled = false;
    }

    public void OnRespawnEvent()
    {
        // Respawn order: clear the effects and HUD first, then restore the kit through
        // ResetWeapons and reset the battle state. Only after that does SetWeapon pick and wield
        // the first available weapon, so it sees the restored inventory.
        ScreenFade.FadeOut(1f);
        IsDead = false;
        SetDirtness(0f);

        ResetFlashbang();
        ResetFlyTime();
        UpdateProFlares();
        ResetAudioSystem();
        ResetDamageSpeed();
        UpdateGrenadesCount();
        UpdateFeature();

        if (_painHud != null)
        {
            _painHud.OnRespawn();
        }
        if (_healthBar != null)
        {
            _healthBar.OnRespawn();
        }
        if (_playerInterfaceController != null)
        {
            _playerInterfaceController.StatePlayerPanel(true);
            _playerInterfaceController.StateDeathPanel(false);
            _playerInterfaceController.ScoresPanel.EnableScorePanel(false, 0f);
        }
        if (_playerMinimap != null)
        {
            _playerMinimap.OnRespawn();
        }

        ResetWeapons();
        CoreModel.PlayerBattleState.Reset();

        SetWeapon(InventoryBehaviour.GetAvailableWeaponBehaviour());

        _aimingControl.enabled = true;
        _aimingControl.Reset();
        _crouchingController.Reset();

        UpdateLmRenderList();
    }

    /// <summary>
    /// Needs a current weapon. UpdateOnWeaponChanged calls it only after checking that one exists.
    /// </summary>
    private void EnableInvincibleEffect(bool state)
    {
        _currentWeaponBehaviour.EnableInvincibleEffect(state);
    }

    /// <summary>
    /// Plays the camera unwield clip as a short dip on every crouch change, in both directions.
    /// </summary>
    public void OnCrouchStateChanged(bool isCrouch)
    {
        // Play animation bobbing
        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.UnwieldAnimation.name);
        }
    }

    /// <summary>
    /// Like OnDeathEvent, but without the fade, death panel, sounds or weapon drop. It marks the
    /// player dead, clears air time and flashbang, resets the inventory weapons, hides the player
    /// and scope panels, and disables aim assist.
    /// </summary>
    public void OnUnspawnEvent()
    {
        IsDead = true;
        ResetFlyTime();
        ResetFlashbang();
        InventoryBehaviour.ResetWeapons();

        if (_playerInterfaceController != null)
        {
            _playerInterfaceController.StatePlayerPanel(false);
            _playerInterfaceController.StateScopePanel(false);
        }
        AimingControl ac = GetComponent<AimingControl>();
        ac.enabled = false;
    }

    public void OnHealingRecive(float healing)
    {
        if (_healthBar != null)
        {
            _healthBar.OnHealing();
        }
    }

    /// <summary>
    /// Handles any hit on this player, including the fall damage from GravityPlayer. It restarts
    /// the one-second slowdown, shakes the cameras, shows the pain direction, plays a random damage
    /// clip and refreshes the health bar.
    /// </summary>
    public void OnDamageEvent(float damage, Transform sender)
    {
        ApplyDamageSpeed();
        DamageShake();

        if (_painHud != null)
        {
            _painHud.OnDamageTaken(sender, (int)damage);
        }

        if (DamageSound.Length > 0)
        {
            _audioSource.PlayOneShot(DamageSound[UnityEngine.Random.Range(0, DamageSound.Length)], 
					   _audioSystem.GetEffectsVolume());
        }

        if (_healthBar != null)
        {
            _healthBar.OnDamageRecived();
        }

        // With DontRequireReceiver, the call does nothing when the sender has no ShowTitleMarker
        // method.
        sender.SendMessage("ShowTitleMarker", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Spends one grenade item from the profile, but only when connected past JoinedLobby.
    /// profileId stays -1 when the kit's throwable has no profile entry, and then nothing is spent.
    /// </summary>
    private void OnGrenadeThrowed()
    {
        if (PhotonNetwork.connectionStateDetailed <= PeerState.JoinedLobby)
        {
            return;
        }

        int itemId = CoreModel.PlayerBattleState.CurrentKit.GetIdAt(WeaponSlot.Throwable);
        int profileId = -1;
        ItemProfile profile = CoreModel.Profile.GetItemProfile(itemId, WeaponSlot.Throwable);
        if (profile != null)
        {
            profileId = profile.Id;
        }

        if (profileId != -1)
        {
            CoreModel.Quark.SpendItem(profileId);
        }
    }

    /// <summary>
    /// Raised by SetAiming. Entering zoom clears both completion flags so that SlideGUIandArms can
    /// report them again. The sound, the shooter callbacks and OnZoomChange all need a current
    /// weapon.
    /// </summary>
    public void OnZoomStateChange(bool newState)
    {
        if (newState)
        {
            _onZoomCompleted = false;
            _onZoomFullCompleted = false;
        }

        if (CurrentWeapon == null)
        {
            return;
        }

        AudioClip zoomAudio = newState ? WeaponZoomInAudio : WeaponZoomOutAudio;
        if (zoomAudio != null
            && gameObject.GetActive())
        {
            _audioSource.PlayOneShot(zoomAudio, _audioSystem.GetEffectsVolume());
        }

        if (_currentItemShooter != null)
        {
            if (newState)
            {
                _currentItemShooter.OnAimStart();
            }
            else
            {
                _currentItemShooter.OnAimEnd();
            }
        }
        OnZoomChange(newState);
    }

    /// <summary>
    /// Only sniper-scope zoom swaps views: while ZoomStateDraw is true, the scope overlay for the
    /// scope id is shown and the weapon model is hidden. It throws if the scope name is empty or
    /// the battle UI is absent.
    /// </summary>
    private void OnZoomStateDrawChanged()
    {
        if (CurrentZoomType == WeaponZoomType.SniperScope)
        {
            string scopeId = CurrentZoomScopeName;
            if (string.IsNullOrEmpty(scopeId))
            {
                throw new System.InvalidOperationException("Wrong sniper scope ID for: " + _currentWeaponBehaviour.Template.Name);
            }

            if (_playerInterfaceController == null)
            {
                throw new System.InvalidOperationException("battle interface not found");
            }

            _playerInterfaceController.StateScopePanel(ZoomStateDraw);
            _playerInterfaceController.SniperScopePanel.StateScopeById(scopeId, ZoomStateDraw);
            _currentWeaponBehaviour.StateRenders(!ZoomStateDraw);
        }
    }

    /// <summary>
    /// _onZoomCompleted turns true once the arms are within 0.1 of the aim pose.
    /// _onZoomFullCompleted also needs the FOV within 0.5 of the zoom FOV. Auto fire with scoped
    /// weapons waits for the second flag.
    /// </summary>
    private bool _onZoomCompleted = false;
    private bool _onZoomFullCompleted = false;

    /// <summary>
    /// Calls the shooter's OnAimCompleted once per zoom-in. OnZoomStateChange clears the flag again
    /// on the next zoom-in.
    /// </summary>
    private void OnZoomCompleted()
    {
        if (!_onZoomCompleted)
        {
            if (_currentItemShooter != null)
            {
                _currentItemShooter.OnAimCompleted();
            }

            _onZoomCompleted = true;
        }
    }

    /// <summary>
    /// The busy check applies only when connected past JoinedLobby; offline, the plant always
    /// starts. timeSces is the plant duration in seconds.
    /// </summary>
    public void BeginPlantBomb(float timeSces)
    {
        if ((_isInjectorRunning || IsDead || IsReloading || IsWieldProcess
            || grenadeSequenceRunning || _dropWeaponProcess) && PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby)
        {
            return;
        }
        _isPlantingBomb = true;
        _plantingBombCoroutine = StartCoroutine(PlantBombProcess(timeSces));
    }

    public void BeginDiffuseBomb(float timeSces)
    {
        if ((_isInjectorRunning || IsDead || IsReloading || IsWieldProcess
            || grenadeSequenceRunning || _dropWeaponProcess) && PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby)
        {
            return;
        }
        _isDiffusingBomb = true;
        _diffusingBombCoroutine = StartCoroutine(DiffuseBombProcess(timeSces));
    }

    /// <summary>
    /// Stops the plant coroutine midway, hides the plant hands and the progress bar, and re-wields
    /// the weapon if the player is alive. It does nothing when no plant is running.
    /// </summary>
    public void CancelPlantBomb()
    {
        if (_isPlantingBomb)
        {
            StopCoroutine(_plantingBombCoroutine);
            _plantingBombCoroutine = null;
            _isPlantingBomb = false;
            var ani = _plantBombHands.GetComponent<Animator>();
            ani.Stop();
            _plantBombHands.SetActive(false);
            _playerInterfaceController.PlayerPanel.ProgressBar.gameObject.SetActive(false);
            _playerInterfaceController.PlayerPanel.ProgressBar.StopAllCoroutines();
            if (!IsDead)
            {
                _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
                WieldWeapon();
                if (_currentWeaponBehaviour != null &&
                    _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
                {
                    Crosshair.showCrosshair = false;
                }
                else
                {
                    Crosshair.showCrosshair = true;
                }
            }           
        }
    }

    public void CancelDiffuseBomb()
    {
        if (_isDiffusingBomb)
        {
            StopCoroutine(_diffusingBombCoroutine);
            _diffusingBombCoroutine = null;
            _isDiffusingBomb = false;
            var ani = _plantBombHands.GetComponent<Animator>();
            ani.Stop();
            _diffuseBombHands.SetActive(false);
            _playerInterfaceController.PlayerPanel.ProgressBar.gameObject.SetActive(false);
            _playerInterfaceController.PlayerPanel.ProgressBar.StopAllCoroutines();
            if (!IsDead)
            {
                _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
                WieldWeapon();
                if (_currentWeaponBehaviour != null &&
                    _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
                {
                    Crosshair.showCrosshair = false;
                }
                else
                {
                    Crosshair.showCrosshair = true;
                }
            }
        }
    }

    /// <summary>
    /// Unwields the weapon, waits until the Unwield state reaches 95%, and hides the weapon. It
    /// then shows the hands and a progress bar that fills over timeSecs. After the wait,
    /// OnBombPlanted fires and the weapon is re-wielded if the player is still alive.
    /// </summary>
    private IEnumerator PlantBombProcess(float timeSecs)
    {
        UnWieldWeapon();
        // Melee weapons hide the crosshair and every other slot shows it. The same rule follows
        // each unwield and wield in the action coroutines below.
        if (_currentWeaponBehaviour != null &&
            _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
        {
            Crosshair.showCrosshair = false;
        }
        else
        {
            Crosshair.showCrosshair = true;
        }
        // WeaponShakeAnimRoot may be unset, so its camera clip is optional here.
        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.UnwieldAnimation.name);
        }
        if (_currentWeaponBehaviour != null)
        {
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            if (_currentWeaponBehaviour.AnimationRoot != null)
            {
                _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(false);
            }
        }

        _plantBombHands.SetActive(true);
        _playerInterfaceController.PlayerPanel.ProgressBar.gameObject.SetActive(true);
        _playerInterfaceController.PlayerPanel.ProgressBar.StartAutoFillCoroutine(timeSecs);
        Animator animator = _plantBombHands.GetComponent<Animator>();
        animator.Play("bomb.0002");
        yield return new WaitForSeconds(timeSecs);
        _playerInterfaceController.PlayerPanel.ProgressBar.gameObject.SetActive(false);
        _playerInterfaceController.PlayerPanel.ProgressBar.StopAllCoroutines();
        animator.Stop();
        _plantBombHands.SetActive(false);
        OnBombPlanted.Invoke();

        if (!IsDead)
        {
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
            WieldWeapon();
            if (_currentWeaponBehaviour != null &&
                _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
            {
                Crosshair.showCrosshair = false;
            }
            else
            {
                Crosshair.showCrosshair = true;
            }
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Wield", 0, 0.95f));
        }
    }
    
    /// <summary>
    /// Same steps as PlantBombProcess but without the hands or animator: only the progress bar
    /// shows, and OnBombDiffused fires at the end.
    /// </summary>
    private IEnumerator DiffuseBombProcess(float timeSecs)
    {
        UnWieldWeapon();
        if (_currentWeaponBehaviour != null &&
            _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
        {
            Crosshair.showCrosshair = false;
        }
        else
        {
            Crosshair.showCrosshair = true;
        }
        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.UnwieldAnimation.name);
        }
        if (_currentWeaponBehaviour != null)
        {
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            if (_currentWeaponBehaviour.AnimationRoot != null)
            {
                _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(false);
            }
        }

        _playerInterfaceController.PlayerPanel.ProgressBar.gameObject.SetActive(true);
        _playerInterfaceController.PlayerPanel.ProgressBar.StartAutoFillCoroutine(timeSecs);
        yield return new WaitForSeconds(timeSecs);
        _playerInterfaceController.PlayerPanel.ProgressBar.gameObject.SetActive(false);
        _playerInterfaceController.PlayerPanel.ProgressBar.StopAllCoroutines();
        OnBombDiffused.Invoke();

        if (!IsDead)
        {
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
            WieldWeapon();
            if (_currentWeaponBehaviour != null &&
                _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
            {
                Crosshair.showCrosshair = false;
            }
            else
            {
                Crosshair.showCrosshair = true;
            }
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Wield", 0, 0.95f));
        }
    }

    /// <summary>
    /// Medkit steps: unwield, play the injector animation to 95%, apply the medkit, then re-wield.
    /// _isInjectorRunning stays true until the Wield state also reaches 95%, so no other action can
    /// start during the whole sequence.
    /// </summary>
    private IEnumerator UseMedkitProcess()
    {
        UnWieldWeapon();
        if (_currentWeaponBehaviour != null &&
            _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
        {
            Crosshair.showCrosshair = false;
        }
        else
        {
            Crosshair.showCrosshair = true;
        }
        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.UnwieldAnimation.name);
        }
        if (_currentWeaponBehaviour != null)
        {
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            if (_currentWeaponBehaviour.AnimationRoot != null)
            {
                _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(false);
            }
        }

        if (InjectionAudio != null)
        {
            _audioSource.PlayOneShot(InjectionAudio, _audioSystem.GetEffectsVolume());
        }

        _injectorHands.SetActive(true);
        yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_injectorHands.GetComponent<Animator>(), "Inject", 0, 0.95f));
        // Healing applies only after the Inject state reaches 95%.
        MedkitController.UseMedkit();
        _injectorHands.SetActive(false);

        if (!IsDead)
        {
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
            WieldWeapon();
            if (_currentWeaponBehaviour != null &&
                _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
            {
                Crosshair.showCrosshair = false;
            }
            else
            {
                Crosshair.showCrosshair = true;
            }
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Wield", 0, 0.95f));
        }

        _isInjectorRunning = false;
    }

    /// <summary>
    /// Grenade throw: unwield, show the throw hands, then poll each frame until the hands'
    /// animation ends or the player dies. The object spawns once, on the first frame that
    /// ThrowGrenade is set. grenadeSequenceRunning is cleared at the end.
    /// </summary>
    private IEnumerator GrenadeSequence()
    {
        UnWieldWeapon();
        if (_currentWeaponBehaviour != null &&
            _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
        {
            Crosshair.showCrosshair = false;
        }
        else
        {
            Crosshair.showCrosshair = true;
        }

        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.UnwieldAnimation.name);
        }

        // The C4 hands are chosen only while a weapon is held. With no weapon, the grenade hands
        // are used even for a detonator.
        GameObject hands = _grenadeHands;
        if (_currentWeaponBehaviour != null)
        {
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(false);
            hands = CurrentGrenade.Category == WeaponCategory.Detonator ? _c4Hands : _grenadeHands;
        }
        hands.SetActive(true);
        GrenadeThrowBehaviour grenadeBehaviour = hands.GetComponent<GrenadeThrowBehaviour>();
        grenadeBehaviour.Launch();

        bool grenadeNotThrown = true;
        while (grenadeBehaviour.IsRunnning && !IsDead)
        {
            if (grenadeNotThrown && grenadeBehaviour.ThrowGrenade)
            {
                GameObject prefab = _currentGrenadeThrowableBehaviour._grenadePrefab;
                if (prefab == null)
                {
                    Debug.LogError("No grenader Error");
                    yield break;
                }

                // C4 is placed from the hand spawn point. Other grenades start 0.1 to the right of
                // the camera, with the camera's rotation.
                Vector3 launchPosition = CurrentGrenade.Category == WeaponCategory.Detonator ?
                    grenadeHandSpawner._c4SpawnPoint.position : FPSCamera.transform.position + 
                    FPSCamera.transform.TransformDirection(new Vector3(.1f, 0, 0));

                Quaternion launchRotation = CurrentGrenade.Category == WeaponCategory.Detonator ?
                    grenadeHandSpawner._c4SpawnPoint.rotation : FPSCamera.transform.rotation;

                RaycastHit hit;
                // For C4, a wall between the camera and the spawn point moves the spawn to 0.1 in
                // front of the hit, keeping it on the player's side of the wall.
                if (CurrentGrenade.Category == WeaponCategory.Detonator &&
                    Physics.Linecast(CameraPoint.position, launchPosition, out hit))
                {
                    launchPosition = hit.point - CameraPoint.forward * 0.1f;
                }
                // Online (past JoinedLobby), the object is Photon-instantiated by prefab name so
                // that other clients get it too. Offline, a local copy is made with the camera
                // rotation.
                GameObject grenadeObject = PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby ?
                    PhotonNetwork.Instantiate(
                    prefab.name,
                    launchPosition,
                    launchRotation,
                    0) : (GameObject)Instantiate(prefab, launchPosition,
                    FPSCamera.transform.rotation);

                if (CurrentGrenade.Category != WeaponCategory.Detonator)
                {
                    grenadeObject.transform.Rotate(new Vector3(-10f, 0f, 60f));
                }
                else
                {
                    grenadeObject.transform.position += transform.forward * 0.1f;
                    grenadeObject.transform.Rotate(new Vector3(90f, 0f, 0f));
                }

                Rigidbody rb = grenadeObject.GetComponent<Rigidbody>();
                Explosible exp = grenadeObject.GetComponent<Explosible>();
                // C4 gets a light forward push and is remembered in _listC4 for DetonateRoutine,
                // with this object as its Listener. Other grenades are thrown with force and spin
                // along their own axes.
                if (exp as C4)
                {
                    rb.AddForce(FPSCamera.transform.forward * 60);
                    C4 c4 = (C4)exp;
                    c4.Listener = gameObject;
                    _listC4.Add(c4);
                }
                else
                {
                    rb.AddRelativeForce(new Vector3(0, 0, 90));
                    rb.AddRelativeTorque(10f, 0, 0);
                }

                // Cleared so that later frames of the same throw spawn nothing.
                grenadeNotThrown = false;
                OnGrenadeThrowed();

                

                if (!InfinityGrenades)
                {
                    grenadeCount--;
                }
            }
            // Waits one frame per loop iteration.
            yield return true;
        }

        hands.SetActive(false);

        if (!IsDead)
        {
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
            WieldWeapon();

            if (_currentWeaponBehaviour != null &&
                _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
            {
                Crosshair.showCrosshair = false;
            }
            else
            {
                Crosshair.showCrosshair = true;
            }
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Wield", 0, 0.95f));
        }

        grenadeSequenceRunning = false;
    }

    /// <summary>
    /// C4 placed by this player and not yet detonated. While it is non-empty, the grenade button
    /// acts as the detonator (UseGrenade, UpdateGrenades, UpdateGUI).
    /// </summary>
    private List<C4>            _listC4 = new List<C4>();

    /// <summary>
    /// Shows the C4 hands and waits frame by frame until the detonator animation ends or the player
    /// dies. On the first frame the button is clicked, every C4 in _listC4 is detonated and the
    /// list is cleared.
    /// </summary>
    private IEnumerator DetonateRoutine()
    {
        UnWieldWeapon();
        if (_currentWeaponBehaviour != null &&
            _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
        {
            Crosshair.showCrosshair = false;
        }
        else
        {
            Crosshair.showCrosshair = true;
        }

        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.UnwieldAnimation.name);
        }

        if (_currentWeaponBehaviour != null)
        {
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(false);
        }

        _c4Hands.SetActive(true);
        DetonateBehaviour detonateBehaviour = _c4Hands.GetComponent<DetonateBehaviour>();
        detonateBehaviour.Detonate();
        bool explode = true;
        while (detonateBehaviour.IsRunnning && !IsDead)
        {
            if (explode && detonateBehaviour.ClickButton)
            {
                // Iterates over a copy, so removals from _listC4 during detonation, such as
                // through OnC4Destroyed, cannot break the loop.
                foreach (C4 item in _listC4.ToList())
                {
                    item.Detonate();
                }
                _listC4.Clear();

                explode = false;
            }
            yield return null;
        }
        _c4Hands.SetActive(false);

        if (!IsDead)
        {
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
            WieldWeapon();

            if (_currentWeaponBehaviour != null &&
                _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
            {
                Crosshair.showCrosshair = false;
            }
            else
            {
                Crosshair.showCrosshair = true;
            }
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Wield", 0, 0.95f));
        }
        grenadeSequenceRunning = false;
    }

    /// <summary>
    /// On death: unwield, hide the weapon, play the drop sound, then clear the current weapon.
    /// _dropWeaponProcess blocks shooting, switching and other actions meanwhile.
    /// </summary>
    private IEnumerator DropWeaponAnimationProcess()
    {
        _dropWeaponProcess = true;

        if (_currentWeaponBehaviour != null && _currentWeaponBehaviour.AnimationRoot != null)
        {
            UnWieldWeapon();
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            if (_currentWeaponBehaviour != null && _currentWeaponBehaviour.AnimationRoot != null)
            {
                _currentWeaponBehaviour.gameObject.SetActive(false);
            }
        }
        if (WeaponDropAudio != null)
        {
            _audioSource.PlayOneShot(WeaponDropAudio, _audioSystem.GetEffectsVolume());
        }

        _dropWeaponProcess = false;
        // From here CurrentWeapon is null until OnRespawnEvent calls SetWeapon.
        _currentWeaponBehaviour = null;
    }

    /// <summary>
    /// Waits RespawnTime minus 0.5 s (4.5 s for a RespawnTime of 5), then fades in over 1 s.
    /// </summary>
    private IEnumerator ScreenFadeOut()
    {
        yield return new WaitForSeconds(NetworkPlayer.RespawnTime - .5f);
        ScreenFade.FadeIn(1f);
    }

    /// <summary>
    /// Each call starts a fresh one-second slowdown, and ApplyDamageSpeed stops the previous one.
    /// Hits at 3.0 s and 3.5 s keep the player slowed until 4.5 s.
    /// </summary>
    private IEnumerator ApplyDamageSpeedRoutine()
    {
        _isTakingDamage = true;
        yield return new WaitForSeconds(1);
        _isTakingDamage = false;
    }

    /// <summary>
    /// Switches to a slot. When a template is given (pickup or SwtichByWeapon), it is first
    /// installed into the inventory and the Primary slot's shooter is reset and reloaded. The
    /// method then refreshes the cached weapon data, raises OnChangeWeapon, wields, waits for the
    /// Wield state, sets up the crosshair, and starts the relax loop.
    /// </summary>
    protected IEnumerator SwitchWeaponProcess(WeaponSlot slot, WeaponTemplate template, WeaponProfile profile)
    {
        // Only one switch runs at a time; a call made during a running switch is dropped.
        if (IsWieldProcess) { yield break; }

        IsWieldProcess = true;


        if (_currentWeaponBehaviour != null && _currentWeaponBehaviour.AnimationRoot != null)
        {
            UnWieldWeapon();
            yield return
                StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Unwield", 0, 0.95f));
            // Checked again after the wait, because the current weapon may have been cleared
            // meanwhile.
            if (_currentWeaponBehaviour != null && _currentWeaponBehaviour.AnimationRoot != null)
            {
                _currentWeaponBehaviour.gameObject.SetActive(false);
            }
        }

        if (template != null)
        {
            InventoryBehaviour.SetWeapon(template, profile);
            UpdateLmRenderList();
            WeaponBehaviour behaviour = InventoryBehaviour.GetWeaponBehaviour(WeaponSlot.Primary);
            if (behaviour is WeaponShooterBehaviour)
            {
                WeaponShooterBehaviour shooterBehaviour = (WeaponShooterBehaviour)behaviour;
                shooterBehaviour.Reset();
                shooterBehaviour.ReloadWeaponAmmo(true, -1);
                shooterBehaviour.ResetWeaponAmmo();
            }
        }

        _currentWeaponBehaviour = InventoryBehaviour.GetWeaponBehaviour(slot);
        _currentItemShooter = _currentWeaponBehaviour.GetComponent<WeaponShooterBehaviour>();

        if (_currentWeaponBehaviour != null)
        {
            _currentItemViewData = _currentWeaponBehaviour.WeaponViewData;
            _currentWeaponName = ScriptLocalization.Get("Weapons/WeaponName" + _currentWeaponBehaviour.Template.Name);
        }

        if (_currentItemShooter != null &&
            _currentItemShooter.WeaponCustomizationBehaviour != null)
        {
            _currentAimSight = _currentItemShooter.WeaponCustomizationBehaviour.GetCurrentAimGadget();
        }

        UpdateOnWeaponChanged();

        var weaponProfile = _currentWeaponBehaviour.Profile;

        OnChangeWeapon(weaponProfile);

        if (_currentWeaponBehaviour != null)
        {
            _currentWeaponBehaviour.gameObject.SetActive(true);
            // One frame passes between activating the weapon object and setting its Wield trigger.
            yield return null;
            WieldWeapon();
            yield return
                StartCoroutine(WaitAnimations.WaitForEndAnimationState(_currentWeaponBehaviour.AnimationRoot, "Wield", 0, 0.95f));

            if (Crosshair != null)
            {
                if (_currentWeaponBehaviour != null && _currentItemShooter != null)
                {
                    Crosshair.WeaponSpreadFactor = _currentSpreadAngle;
                    Crosshair.crosshairPreset = _currentItemViewData.CrosshairPreset;

                    Crosshair.showCrosshair = _currentItemViewData.ShowCrosshair;

                    SimpleCrosshair.CrosshairStatus stat = SimpleCrosshair.CrosshairStatus.Normal;

                    // A weapon with an empty clip starts with the NoAmmo crosshair.
                    if (_currentItemShooter.GetBulletCount() <= 0)
                    {
                        stat = SimpleCrosshair.CrosshairStatus.NoAmmo;
                    }

                    Crosshair.Status = stat;
                }
                else
                {
                    Crosshair.showCrosshair = false;
                }
            }
        }

        IsWieldProcess = false;
        RelaxAnimations();
    }

    /// <summary>
    /// Reload loop: trigger the animation, announce the missing bullets, wait until the animator is
    /// in Reload, then add ammo once per pass until the clip is full. WholeClip fills in one pass
    /// (-1). Other types add 1 per pass, and the shotgun type waits for each shell animation and
    /// sets ReloadCompleted once full.
    /// </summary>
    protected IEnumerator Reload()
    {
        IsReloading = true;

        if (_currentWeaponBehaviour != null)
        {
            WeaponReloadType reloadType = _currentItemShooter._reloadType;
            _currentWeaponBehaviour.AnimationRoot.SetTrigger("Reload");
            _currentWeaponBehaviour.AnimationRoot.ResetTrigger("Shoot");
            // The number of missing rounds: a capacity of 30 with 12 left gives 18.
            int leftBullets = (int)_currentWeaponBehaviour.Template.MagazineCapacity - _currentItemShooter.GetBulletCount();
            OnReload(reloadType, leftBullets);

            // Waits until layer 0 reaches the Reload state before playing sounds and adding ammo.
            while (!_currentWeaponBehaviour.AnimationRoot.GetCurrentAnimatorStateInfo(0).IsName("Reload"))
            {
                if (_currentWeaponBehaviour == null)
                {
                    CancleReloading();
                    break;
                }
                yield return null;
            }                
            if (reloadType == WeaponReloadType.ShotgunAmmoAddReload)
            {
                _currentWeaponBehaviour.AnimationRoot.SetBool("ReloadCompleted", false);
            }
            else
            {
                
                // Non-shotgun reloads cross-fade the camera reload clip. Shotguns instead keep
                // ReloadCompleted false while shells are added and set it true once full.
                WeaponShakeAnimRoot.GetComponent<Animation>().CrossFade(_currentItemViewData.CameraAnimSet.ReloadAnimation.name);
            }

            while (_currentItemShooter != null)
            {             
                // The reload sound and OnReloadStartEvent repeat on every pass, so a shotgun plays
                // them once per shell.
                if (_currentItemViewData.ReloadSound != null)
                {
                    _audioSource.pitch = 1;
                    _audioSource.PlayOneShot(_currentItemViewData.ReloadSound, _audioSystem.GetEffectsVolume());
                }
                
                WeaponProfile weaponProfile = null;
                if (_currentItemShooter != null)
                {
                    weaponProfile = _currentWeaponBehaviour.Profile;
                    _currentItemShooter.OnReloadStartEvent();
                }

                if (weaponProfile != null)
                {
                    if (_currentWeaponBehaviour != null)
                    {
                        if (reloadType == WeaponReloadType.ShotgunAmmoAddReload)
                        {
                            yield return StartCoroutine(WaitAnimations.WaitForEndAnimation(_currentWeaponBehaviour.AnimationRoot, 0));
                        }
                        else
                        {
                            yield return StartCoroutine(
                            WaitAnimations.WaitForEndAnimationLength(_currentWeaponBehaviour.AnimationRoot, "Reload", 0));
                        }

                    }

                    if (_currentItemShooter != null)
                    {
                        // -1 requests the whole clip and 1 a single round.
                        _currentItemShooter.ReloadWeaponAmmo(!InfinityClips, reloadType == WeaponReloadType.WholeClip ? -1 : 1);
                        if (_currentItemShooter.IsWeaponFullWithAmmoClip())
                        {
                            if (reloadType == WeaponReloadType.ShotgunAmmoAddReload)
                            {
                                _currentWeaponBehaviour.AnimationRoot.SetBool("ReloadCompleted", true);
                            }
                            _currentItemShooter.OnReloadEndEvent();
                            
                            break;
                        }
                    }
                }
            }
        }

        IsReloading = false;
    }

    private bool _isCounterAttackRoute = false;

    /// <summary>
    /// A quick knife strike. It cancels any reload, switches to melee if needed and waits for the
    /// wield, holds fire for 0.3 s (ZOOM_MINIMUM), then switches back to the previous slot. Death
    /// at any wait point ends it and clears the flag.
    /// </summary>
    private IEnumerator KnifeCounterAttackRoute()
    {
        _isCounterAttackRoute = true;
        if (IsReloading) { CancleReloading(); }

        WeaponSlot lastSlot = GetCurrentSlot();
        if (lastSlot != WeaponSlot.Melee)
        {
            SwitchWeaponToSlot(WeaponSlot.Melee);
            yield return new WaitForEndOfFrame();
            while (IsWieldProcess && !IsDead) { yield return new WaitForEndOfFrame(); }
        }

        if (IsDead) { ClearCounterAttack(); yield break; }

        // While _isCounterAttackRoute is set, OthersPlayerControl and ResetInput do not release
        // this press, and PlayShootAnimation is told of the counter-attack.
        _inputHandler.WindowFireBtnPressed = true;
        yield return new WaitForSeconds(ZOOM_MINIMUM);

        if (IsDead) { ClearCounterAttack(); yield break; }

        if (lastSlot != WeaponSlot.Melee)
        {
            SwitchWeaponToSlot(lastSlot);
            yield return new WaitForEndOfFrame();
            while (IsWieldProcess && !IsDead) { yield return new WaitForEndOfFrame(); }
        }

        _isCounterAttackRoute = false;
    }

    /// <summary>
    /// Every 10 s, triggers the Relax animation while no action runs; the first time an action is
    /// running, the loop ends. A null weapon on a tick just skips that tick.
    /// </summary>
    private IEnumerator PlayWeaponRelax()
    {
        if (_currentWeaponBehaviour == null)
        {
            yield break;
        }

        while (true)
        {
            yield return new WaitForSeconds(10);
            if (_currentWeaponBehaviour != null)
            {
                if (CanStartAction)
                {
                    _currentWeaponBehaviour.AnimationRoot.SetTrigger("Relax");
                }
                else
                {
                    break;
                }
            }
        }
    }

    // Implementation
    //Global control-------
    public bool IsRun
    {
        // Running also needs no aiming, no fire press and no crouch, even when _isRun is set.
        get
        {
            return _isRun
            && !IsAiming
            && !_inputHandler.WindowFireBtnPressed
            && !_crouchingController.IsCrouched;
        }

        set
        {
            // During a switch, reload, grenade, injector or drop, the assignment is ignored, so a
            // run cannot start or stop midway.
            if (grenadeSequenceRunning || _isInjectorRunning || IsWieldProcess
                || IsReloading || _dropWeaponProcess)
            {
                return;
            }
            // Only a change from true to false stamps the run end time used by the 1.52 s cooldown
            // in MovePlayer.
            if (_isRun != value)
            {
                if (!value)
                {
                    _previousRunEndedTimestamp = Time.time;
                }
            }
            _isRun = value;
            if (_currentItemShooter != null
                && _currentItemShooter.AnimationRoot != null
                && _currentItemShooter.AnimationRoot.gameObject.GetActive())
            {
                // The animator's IsRun is true only when the player is running and grounded, and
                // only while the shooter's animator object is active.
                _currentWeaponBehaviour.AnimationRoot.SetBool("IsRun", IsRun && IsGrounded);
            }
        }
    }



    public bool IsGrounded
    {
        get { return _characterController.isGrounded; }
    }

    public Vector3 PlayerMovement
    {
        get { return _inputHandler.Movement; }
    }

    public float PlayerSpeed
    {
        get { return PlayerMovement.magnitude; }
    }

    public bool IsMoving
    {
        get { return PlayerMovement.x != 0 || PlayerMovement.y != 0; }
    }

    /// <summary>
    /// Shoots only with a weapon and a trigger, with bullets in the clip (or a weapon without a
    /// shooter), and with no grenade or injector sequence running.
    /// </summary>
    public bool IsFiring
    {
        get
        {
            return _currentWeaponBehaviour != null
            && TrigerFire
            && (_currentItemShooter == null || _currentItemShooter.GetBulletCount() > 0)
            && !grenadeSequenceRunning
            && !_isInjectorRunning;
        }
    }

    public bool TrigerFire
    {
        get
        {
            // Auto mode needs the AutoShoot setting, a non-manual tournament and permission to
            // fire.
            bool automaticShootMode = CoreModel.GameSettings.AutoShoot
                                      && !CoreModel.QuarkTournament.IsManuallyShoot
                                      && _inputHandler.ControlSettings.CanFire;
            // Weapons with AimingSeconds > 0 report a trigger at all times in auto mode, and
            // IsFireTime's aimed-time check handles the timing. Other weapons only fire within
            // _stickyFireSeconds of the last target sighting: a target lost at 10.00 s still fires
            // at 10.10 s but not at 10.16 s.
            if (_currentItemShooter != null && _currentItemShooter.Template.AimingSeconds > 0.0f)
            {
                return _inputHandler.WindowFireBtnPressed || automaticShootMode;
            }
            return _inputHandler.WindowFireBtnPressed ||
                   automaticShootMode && _lastSuccessTargetTimestamp + _stickyFireSeconds > Time.time;
        }
    }

    /// <summary>
    /// Gates reloads, the relax loop and the melee look. It is false while any reload, grenade,
    /// injector, drop, switch, plant or defuse is running.
    /// </summary>
    private bool CanStartAction
    {
        get
        {
            if (IsReloading
                || grenadeSequenceRunning || _isInjectorRunning
                || _dropWeaponProcess || IsWieldProcess
                || _isPlantingBomb || _isDiffusingBomb)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Gates the aim toggle in OthersPlayerControl. It also blocks while dead, unlike
    /// CanStartAction.
    /// </summary>
    private bool CanStartZoomState
    {
        get
        {
            return !IsReloading
            && !IsDead
            && !IsWieldProcess
            && !_dropWeaponProcess
            && !grenadeSequenceRunning
            && !_isInjectorRunning
            && !_isDiffusingBomb
            && !_isPlantingBomb;
        }
    }

    /// <summary>
    /// Switching is blocked by death, a grenade, the injector, a plant, a defuse or the input
    /// settings. Reloads do not block it; SwitchWeaponToSlot cancels them instead.
    /// </summary>
    private bool CanStartWeaponSwitch
    {
        get
        {
            if (IsDead
                || grenadeSequenceRunning
                || _isInjectorRunning
                || !_inputHandler.ControlSettings.CanChangeWeapon
                || _isDiffusingBomb || _isPlantingBomb)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A counter-attack may start during a reload, because the route cancels it, but not during
    /// another counter-attack.
    /// </summary>
    private bool CanStartCounterAttack
    {
        get
        {
            if (grenadeSequenceRunning
                || _isInjectorRunning
                || _dropWeaponProcess
                || IsWieldProcess
                || _isCounterAttackRoute)
            {
                return false;
            }

            return true;
        }
    }

    public bool CanPickUpItem
    {
        get
        {
            return !IsReloading
            && !IsDead
            && !grenadeSequenceRunning
            && !_isInjectorRunning;
        }
    }

    /// <summary>
    /// Hides the crosshair, which callers show again for non-melee weapons. It then activates the
    /// weapon, sets the Wield trigger and plays the camera wield clip. The wield sound plays only
    /// while _wieldSource is null; the source returned by the audio system is kept in that field.
    /// </summary>
    protected void WieldWeapon()
    {
        if (Crosshair != null)
        {
            Crosshair.showCrosshair = false;
        }

        if (_currentWeaponBehaviour != null
            && _currentWeaponBehaviour.AnimationRoot != null)
        {
            _currentWeaponBehaviour.AnimationRoot.gameObject.SetActive(true);
            _currentWeaponBehaviour.AnimationRoot.SetTrigger("Wield");
        }

        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.WieldAnimation.name);
        }

        if (_currentItemViewData.WieldSound != null
            && _wieldSource == null)
        {
            _wieldSource = _audioSystem.Play(_currentItemViewData.WieldSound, transform);
        }
    }

    /// <summary>
    /// Only triggers Unwield. Callers then wait for the Unwield state and hide the weapon
    /// themselves.
    /// </summary>
    protected void UnWieldWeapon()
    {
        if (Crosshair != null)
        {
            Crosshair.showCrosshair = false;
        }

        if (_currentWeaponBehaviour != null
            && _currentWeaponBehaviour.AnimationRoot != null)
        {
            _currentWeaponBehaviour.AnimationRoot.SetTrigger("Unwield");
        }

        if (WeaponShakeAnimRoot != null)
        {
            WeaponShakeAnimRoot.Play(_currentItemViewData.CameraAnimSet.WieldAnimation.name);
        }
    }

    // UI and Input handlers
    #region Features processing

    private void UpdateFeature()
    {
        // The feature button is enabled only when a helmet is worn (id other than 0 or -1) whose
        // prefab has a PersonalItemBehaviour reporting its feature enabled. ResetFeature is called
        // on that prefab's component first.
        bool featureButtonEnabled = false;
        if (CoreModel.Profile.HelmetId != 0 && CoreModel.Profile.HelmetId != -1)
        {
            PersonalViewData viewData = ViewSettings.GetPersonalViewDataById(CoreModel.Profile.HelmetId);
            GameObject helmetPrefab = viewData.Prefab;
            if (helmetPrefab != null)
            {
                PersonalItemBehaviour behaviour = helmetPrefab.GetComponent<PersonalItemBehaviour>();
                if (behaviour != null)
                {
                    behaviour.ResetFeature();
                    featureButtonEnabled = behaviour.IsFeatureEnabled();
                }
            }
        }

        _inputHandler.EnableFeatureButton(featureButtonEnabled);
    }

    #endregion

    #region GrenadeSystem
    private void UpdateGrenades()
    {
        bool grenadeButtonEnabled = false;
        if (_currentGrenadeThrowableBehaviour != null)
        {
            // Enabled only with a throwable behaviour, and then when grenades remain in both the
            // profile and grenadeCount, or when offline, or when placed C4 can be detonated.
            grenadeButtonEnabled = _coutProfileGrenades > 0 && grenadeCount > 0 || PhotonNetwork.connectionStateDetailed <= PeerState.JoinedLobby || _listC4.Count > 0;
        }
        _inputHandler.EnableGrenadeButton(grenadeButtonEnabled);
        // Aim assist is off for the whole grenade or detonator sequence.
        _aimingControl.AutoAimingEnabled = !grenadeSequenceRunning;
    }
    #endregion

    #region MedkitSystem
    private void UpdateMedkits()
    {
        if (MedkitController == null)
        {
            return;
        }
    }

    private MedKitController _medKitController = null;
    private MedKitController MedkitController
    {
        get
        {
            if (_medKitController == null)
            {
                _medKitController = GetComponent<MedKitController>();
            }
            return _medKitController;
        }
    }

    /// <summary>
    /// The busy check, including MedkitController.CanUseMedkit, applies only when connected past
    /// JoinedLobby; offline, the injector always runs.
    /// </summary>
    public void UseMedkit()
    {
        if ((_isDiffusingBomb || _isPlantingBomb
            || _isInjectorRunning || IsDead || IsReloading || IsWieldProcess
            || grenadeSequenceRunning || !MedkitController.CanUseMedkit() || _dropWeaponProcess)
            && PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby)
        {
            return;
        }

        _isInjectorRunning = true;
        SetAiming(false);
        OnUseMedkit();
        StartCoroutine(UseMedkitProcess());
    }
    #endregion

    #region Aiming
    private void UpdateAiming()
    {
        ZoomUpdate();
        if (_currentItemShooter != null)
        {
            // The aiming speed factor is 0 while paused, zoomFov / 50 while the zoom is drawn (a
            // zoom FOV of 20 gives 0.4), and 1 otherwise.
            _aimingControl.AimingSpeedFactor = !GetPause() ? IsAiming && ZoomStateDraw ? _currentItemShooter.GetZoomFov() / STANDART_CAMERA_FOV : 1f : 0f;
            if (_accuracy < 1)
            {
                // Accuracy climbs back at the template's rate per second and is capped at 1.
                _accuracy += _currentItemShooter.Template.AccuracyRestorePerSecond * Time.deltaTime;
                if (_accuracy > 1)
                {
                    _accuracy = 1;
                }
            }
        }

        // The spread is recalculated every frame and pushed to the crosshair, even without a
        // shooter.
        _currentSpreadAngle = CalculateWeaponSpread();
        Crosshair.WeaponSpreadFactor = _currentSpreadAngle;
    }

    #endregion

    #region Update player info
    protected void UpdateShake()
    {
        // A per-frame decay, so it depends on frame rate: after 10 frames about 35% remains
        // (0.9^10).
        Shake *= .9f;
    }

    /// <summary>
    /// Each frame picks the target speed, scales it by the weapon's Slowdown and eases it over 0.2
    /// s. It then moves along the input in world space and publishes Movement as a share of
    /// MaxSpeed. With the defaults, full forward input at run speed 4 and a Slowdown of 1 gives a
    /// Movement of (0, 4/6 ≈ 0.67) once eased.
    /// </summary>
    private void MovePlayer()
    {
        Vector2 lPlayerMovement = PlayerMovement;
        float maxSpeed = lPlayerMovement.magnitude;
        float desireMaxSpeed = GetCurrentMaxSpeed(maxSpeed);
        if (CurrentWeapon != null)
        {
            WeaponTemplate currentWeaponTemplate = CurrentWeapon.Template;
            if (currentWeaponTemplate != null)
            {
                desireMaxSpeed *= currentWeaponTemplate.Slowdown;
            }
        }
        dampenedMaxSpeed = Mathf.SmoothDamp(dampenedMaxSpeed, desireMaxSpeed, ref _actualMaxSpeedDamperVelocity, 0.2f);
        Vector3 directionVector = _transform.TransformDirection(new Vector3(lPlayerMovement.x, 0, lPlayerMovement.y));
        directionVector *= dampenedMaxSpeed;

        float desireMovementPercent = directionVector.magnitude / MaxSpeed;

        Movement =
            lPlayerMovement.normalized * desireMovementPercent;

        // Gravity is a fixed 8 units/s downward, which also presses the controller to the ground
        // when standing.
        directionVector.y -= _gravity;

        // In the air, horizontal motion is scaled by _gravityVelocity, which eases toward 0.3.
        if (!IsGrounded)
        {
            directionVector.x *= _gravityVelocity;
            directionVector.z *= _gravityVelocity;
        }

        _characterController.Move(directionVector * Time.smoothDeltaTime);
        // Running is derived each frame from forward input above 0.8 and more than 1.52 s since
        // the last run ended. The IsRun setter may still refuse it.
        IsRun = lPlayerMovement.y > .8f && Time.time - _previousRunEndedTimestamp > 1.52f;
    }

    private bool _lastGrounded = false;

    /// <summary>
    /// Plays a landing or jump sound on each change of grounded state and counts air time. On
    /// landing it applies dirt and fall damage before resetting the air time.
    /// </summary>
    private void GravityPlayer()
    {
        if (IsGrounded != _lastGrounded)
        {
            AudioClip impactSound = IsGrounded ? FallImpactSounds[Random.Range(0, FallImpactSounds.Count)] : JumpSound[Random.Range(0, JumpSound.Count)];
            if (impactSound != null)
            {
                 _audioSource.PlayOneShot(impactSound);
            }

            _lastGrounded = IsGrounded;

            // Dirt 1 after more than a third of FlyTimeMax in the air, about 0.27 s with the
            // defaults.
            if (IsGrounded && _flyTime > _FallImpactDamageFlyTimeMax / 3)
            {
                SetDirtness(1);
            }
        }

        _gravityVelocity = Mathf.SmoothDamp(_gravityVelocity, IsGrounded ? 1f : ZOOM_MINIMUM, ref _gravityVelicityRef, 1f);
        if (IsGrounded)
        {
            if (_flyTime >= _FallImpactDamageFlyTimeMax && _gravityFallDamage)
            {
                // 1.2 s in the air with a threshold of 50 deals 60. Such a landing also gets dirt
                // 1 from above and dirt 6 here, because _flyTime is reset only afterwards.
                int damage = (int)(_flyTime * _FallImpactDamageTreshhold);
                Vector3 origin = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f));
                Vector3 direction = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f));
                // Reported with weapon id -1, a random origin and direction, and this player's own
                // view id, then handled locally like any other hit.
                NetworkPlayer.Hit(-1, damage, origin, direction, NetworkPlayer.NetworkView.viewID, false);
                OnDamageEvent(damage, transform);
                SetDirtness(6);
            }
            ResetFlyTime();
        }
        else
        {
            _flyTime += Time.deltaTime;
        }
    }

    private float _flyTime = 0;
    private void ResetFlyTime()
    {
        _flyTime = 0;
    }

    /// <summary>
    /// Priority order: drawn zoom, then injury, running, crouching, and otherwise the normal run
    /// speed.
    /// </summary>
    private float GetCurrentMaxSpeed(float input)
    {
        if (ZoomStateDraw)
        {
            return _aimWalkSpeed;
        }
        if (_isTakingDamage)
        {
            return _injuredWalkSpeed;
        }
        if (IsRun)
        {
            return _sprintSpeed;
        }
        if (_crouchingController.IsCrouched)
        {
            return _crouchSpeed;
        }
        return _runSpeed;
    }

    /// <summary>
    /// Per-frame input and auto-fire logic: empty-clip handling; the grenade, night vision and aim
    /// inputs; a target search that presses or releases fire in auto mode; aiming time; shooting;
    /// shot-impact easing; auto reload; arm sway; and the switch and reload inputs. The SmartSwitch
    /// branch returns early and skips everything after shooting for that frame.
    /// </summary>
    private void OthersPlayerControl()
    {
        bool searchTargetState = false; //  Indicate if no nearby enemy
        if (_currentWeaponBehaviour != null 
            && _currentItemShooter != null
            && _inputHandler.WindowFireBtnPressed 
            && _currentItemShooter.GetBulletCount() <= 0 
            && !IsReloading)
        {
            // The empty-click sound plays at most once per 0.4 s while fire is held on an empty
            // clip.
            if (Time.time - NoAmmoClipTime > .4f)
            {
                NoAmmoClipTime = Time.time;
                if (_currentItemViewData.NoAmmoSound != null)
                {
                    _audioSource.PlayOneShot(_currentItemViewData.NoAmmoSound, _audioSystem.GetEffectsVolume());
                }
            }
            // Having no ammo at all, not just an empty clip, switches to another loaded weapon.
            if (_currentItemShooter.HaveAmmo() <= 0)
            {
                AutoswitchOnNotEmptyWeapon();
            }
        }

        if (_inputHandler.ThrowGrenade)
        {
            UseGrenade();
        }

        if (_inputHandler.SwitchNightVision)
        {
            SwitchNightVision();
        }

        // The aim input toggles aiming rather than holding it.
        if (_inputHandler.IsAiming
            && CanStartZoomState)
        {
            SetAiming(!IsAiming);
        }

        TargetibleObject searchTarget;
        if (IsCursorInArea(out searchTarget))
        {
            NetworkPlayer np = searchTarget.transform.root.GetComponent<NetworkPlayer>();
            // A target counts if it is a living non-ally network player, if the player is offline,
            // or if it is tagged EnemyTarget.
            if ((np != null && !np.IsDead() && !np.IsAllyOfLocalPlayer()) ||
                (PhotonNetwork.connectionStateDetailed <= PeerState.JoinedLobby ||
                searchTarget.gameObject.CompareTag("EnemyTarget")))
            {
                float distance = Vector3.Distance(transform.position, searchTarget.GetTargetPoint());
                if (distance <= _currentWeaponBehaviour.Template.Distance)
                {
                    searchTargetState = true;
                    if (CoreModel.GameSettings.AutoShoot && !CoreModel.QuarkTournament.IsManuallyShoot)
                    {
                        // Auto fire holds back for sniper-scope weapons until the zoom has fully
                        // completed, with the arms in pose and the FOV reached.
                        if (_currentItemViewData.ZoomType != WeaponZoomType.SniperScope || 
                            (CurrentZoomType == WeaponZoomType.SniperScope && _isAiming && _onZoomFullCompleted) ||
                            _currentWeaponBehaviour.Template.Category == WeaponCategory.SniperRifle && _isAiming && _onZoomFullCompleted)
                        {
                            if (_currentItemShooter != null)
                            {
                                _currentItemShooter.CanIncrementAimingTime = true;
                            }
                            // Same as !GetPause(): fire is not pressed while paused.
                            _inputHandler.WindowFireBtnPressed = true && !GetPause();
                            _lastSuccessTargetTimestamp = Time.time;
                        }
                    }

                    if (Crosshair.Status != SimpleCrosshair.CrosshairStatus.NoAmmo)
                    {
                        Crosshair.Status = SimpleCrosshair.CrosshairStatus.Normal;
                    }
                }
                else
                {
                    // A target beyond Distance still shows the red cross, but auto fire is
                    // released and the crosshair is marked NoDistance.
                    searchTargetState = true;
                    if (CoreModel.GameSettings.AutoShoot && !CoreModel.QuarkTournament.IsManuallyShoot)
                    {
                        _inputHandler.WindowFireBtnPressed = false;
                    }

                    if (Crosshair.Status != SimpleCrosshair.CrosshairStatus.NoAmmo)
                    {
                        Crosshair.Status = SimpleCrosshair.CrosshairStatus.NoDistance;
                    }
                }
            }
        }
        else
        {
            searchTargetState = false;
            if (CoreModel.GameSettings.AutoShoot && !CoreModel.QuarkTournament.IsManuallyShoot && !_isCounterAttackRoute)
            {
                _inputHandler.WindowFireBtnPressed = false;
            }
            if ((_currentItemShooter != null) && _currentItemShooter.GetBulletCount() > 0)
            {
                Crosshair.Status = SimpleCrosshair.CrosshairStatus.Normal;
            }
        }

        if (_currentItemShooter != null)
        {
            // Aiming time grows only when not reloading and after the fire cooldown has passed;
            // otherwise it starts over.
            if (!IsReloading && Time.time > _lastFireTime + GetActualShootTime())
            {
                _currentItemShooter.IncrementAimingTime();
            }
            else
            {
                _currentItemShooter.ResetAimingTime();
            }
        }

        Crosshair.RedCross = searchTargetState;

        if (IsFiring)
        {
            Vector3 ShootPoint = Utilities.GetAimPoint();
            TryShoot(ShootPoint);

            SearchingTarget = null;

            // SmartSwitch: after a shot that empties the clip, switch onward when the weapon in
            // the next slot has bullets.
            if (CoreModel.GameSettings.SmartSwitch && _currentItemShooter != null)
            {
                WeaponShooterBehaviour nextWeapon = InventoryBehaviour.GetWeaponBehaviour(GetNextSlot()).GetComponent<WeaponShooterBehaviour>();
                if (nextWeapon != null)
                {
                    if (_currentItemShooter.GetBulletCount() == 0 && nextWeapon.GetBulletCount() > 0)
                    {
                        BeginWeaponSwitch();
                        return;
                    }
                }
            }
        }
        else
        {
            if (_currentItemShooter == null || _currentItemShooter.GetCurrentMuzzleEffect()._muzzleRoot && _currentItemShooter.GetCurrentMuzzleEffect()._muzzleRoot.gameObject.activeSelf)
            {
                _axeZPos = 0;
            }
        }


        // ShootingImpact eases to zero in 0.05 s and ShootImpactReal trails it in 0.07 s, which
        // gives a smoothed kick.
        ShootingImpact.x = Mathf.SmoothDampAngle(ShootingImpact.x, 0, ref ShootImpactSpeedX, 50.0f / 1000);
        ShootingImpact.y = Mathf.SmoothDampAngle(ShootingImpact.y, 0, ref ShootImpactSpeedY, 50.0f / 1000);
        ShootingImpact.z = Mathf.SmoothDampAngle(ShootingImpact.z, 0, ref ShootImpactSpeedZ, 50.0f / 1000);

        ShootImpactReal.x = Mathf.SmoothDampAngle(ShootImpactReal.x, ShootingImpact.x, ref ShootImpactRealSpeedX, 70.0f / 1000);
        ShootImpactReal.y = Mathf.SmoothDampAngle(ShootImpactReal.y, ShootingImpact.y, ref ShootImpactRealSpeedY, 70.0f / 1000);
        ShootImpactReal.z = Mathf.SmoothDampAngle(ShootImpactReal.z, ShootingImpact.z, ref ShootImpactRealSpeedZ, 70.0f / 1000);

        if (_currentItemShooter != null
            && _currentItemShooter.GetBulletCount() == 0
            && !IsReloading
            && _currentItemShooter.HaveAmmo() > 0
            && AutoReloading)
        {
            ReloadWeapon();
        }

        SlideGUIandArms();

        if (_inputHandler.SwitchWeaponNext)
        {
            BeginWeaponSwitch(false);
        }

        if (_inputHandler.SwitchWeaponPrevious)
        {
            BeginWeaponSwitch(true);
        }

        if (_inputHandler.ReloadWeapon)
        {
            // With a melee weapon, the reload input plays the Look animation instead.
            if (_currentWeaponBehaviour != null && _currentWeaponBehaviour.Template.Slot == WeaponSlot.Melee)
            {
                WeaponLook();
            }
            else if (_currentItemShooter != null && _currentItemShooter.HaveAmmo() > 0 && !IsReloading && _currentItemShooter.GetBulletCount() < _currentItemShooter.GetBulletPerClip())
            {
                ReloadWeapon();
            }
        }
    }

    /// <summary>
    /// Refreshes the ModelLmLight render list after the set of weapon renderers changes.
    /// </summary>
    private void UpdateLmRenderList()
    {
        ModelLmLight modelLmLight = GetComponent<ModelLmLight>();
        modelLmLight.UpdateRenderList();
    }

    /// <summary>
    /// Seconds between shots. For primary and secondary weapons it is the template's RateOfFire
    /// times the gadgets' factor (0.1 × 0.9 = 0.09 s); for other slots it is the template value
    /// alone; without a weapon it is 0.
    /// </summary>
    private float GetActualShootTime()
    {
        if (_currentWeaponBehaviour == null)
        {
            return 0f;
        }
        if (_currentWeaponBehaviour.Template.Slot == WeaponSlot.Primary
            || _currentWeaponBehaviour.Template.Slot == WeaponSlot.Secondary)
        {
            WeaponTemplate template = _currentItemShooter.Template;
            float shootRate = _currentItemShooter.GetFireRateFromAllGadgets();
            return template.RateOfFire * shootRate;
        }
        return _currentWeaponBehaviour.Template.RateOfFire;
    }

    /// <summary>
    /// Toggles the night vision effect on WeaponCamera and throws if the camera has none.
    /// </summary>
    public void SwitchNightVision()
    {
        NightVisionPostEffect nightVisionScript = WeaponCamera.GetComponent<NightVisionPostEffect>();
        if (nightVisionScript == null)
        {
            throw new System.InvalidOperationException(@"no NV script found");
        }
        nightVisionScript.enabled = !nightVisionScript.enabled;
    }

    /// <summary>
    /// Ignored when the current weapon cannot zoom. With no weapon at all, it still sets the flag
    /// and raises the zoom change.
    /// </summary>
    private void SetAiming(bool enable)
    {
        if (_currentWeaponBehaviour != null
            && !_currentWeaponBehaviour.GetEnableZooming())
        {
            return;
        }
        _isAiming = enable;
        OnZoomStateChange(enable);
    }
    #endregion

    /// <summary>
    /// Finds the first visible target, other than this player, whose head or body screen rectangle
    /// contains the aim point. A raycast from PlayerCam along the aim ray must then hit an
    /// EnemyPlayer or EnemyTarget collider first, so cover in front blocks it.
    /// </summary>
    private bool IsCursorInArea(out TargetibleObject obj)
    {
        Vector3 _mouseAbsolute = Utilities.GetAimPoint();

        for (int i = 0; i < TargetibleObject.VisibleTargetList.Count; i++)
        {
            TargetibleObject currentTarget = TargetibleObject.VisibleTargetList[i];
            if (currentTarget == null
                || !currentTarget.IsFitsInCamera
                || currentTarget.gameObject == gameObject)
            {
                continue;
            }

            HeadArea = currentTarget.HeadProjectionToScreen;
            BodyArea = currentTarget.BodyProjectionToScreen;

            Ray ray = Camera.main.ScreenPointToRay(_mouseAbsolute);
            if (HeadArea.Contains(_mouseAbsolute) || BodyArea.Contains(_mouseAbsolute))
            {
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(PlayerCam.position, ray.direction, out hit, Mathf.Infinity, searchTargetLayers))
                {
                    if (hit.collider.CompareTag("EnemyPlayer") || hit.collider.CompareTag("EnemyTarget"))
                    {
                        Debug.DrawLine(PlayerCam.position, hit.point, Color.green);
                        obj = currentTarget;
                        return true;
                    }
                }
            }
        }
        obj = null;
        return false;
    }

    // Spawning a grenade
    public void UseGrenade()
    {
        // The busy check applies only when connected past JoinedLobby.
        if ((_isDiffusingBomb || _isPlantingBomb || grenadeSequenceRunning || IsDead || IsReloading || IsWieldProcess || _isInjectorRunning
            || _dropWeaponProcess || _currentGrenadeThrowableBehaviour == null) && PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby)
        {
            return;
        }
        // With C4 placed, the same button detonates instead of throwing, without the grenade count
        // check or OnUseGrenade.
        if (_listC4.Count > 0)
        {
            grenadeSequenceRunning = true;
            SetAiming(false);
            if (GrenadeThrowAudio != null)
            {
                _audioSource.PlayOneShot(GrenadeThrowAudio, _audioSystem.GetEffectsVolume());
            }
            StartCoroutine(DetonateRoutine());
            return;
        }
        // Online, a throw needs both a local grenade and a profile grenade.
        if ((grenadeCount <= 0 || _coutProfileGrenades <= 0) && PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby)
        {
            return;
        }
        grenadeSequenceRunning = true;
        SetAiming(false);
        if (GrenadeThrowAudio != null)
        {
            _audioSource.PlayOneShot(GrenadeThrowAudio, _audioSystem.GetEffectsVolume());
        }
        StartCoroutine(GrenadeSequence());
        OnUseGrenade();
    }

    // Called from UI when popup message appears (e.g. ammo supply)
    public void DisplayMessage(string message)
    {
        // The message is dropped without error if any UI link in the chain is null.
        if (_playerInterfaceController != null)
        {
            if (_playerInterfaceController.PlayerPanel != null)
            {
                if (_playerInterfaceController.PlayerPanel.PopupMessage != null)
                {
                    _playerInterfaceController.PlayerPanel.PopupMessage.DisplayPopupMessage(message);
                }
            }
        }
    }

    // Reloading weapon magazine
    private void ReloadWeapon()
    {
        // Gated by CanStartAction. Aiming ends, and the coroutine is kept so that CancleReloading
        // can stop it.
        if (!CanStartAction)
        {
            return;
        }

        SetAiming(false);
        _reloadCoroutine = StartCoroutine(Reload());
    }

    public void DisableMenu()
    {
    }

    /// <summary>
    /// One trigger pull fires FireCount pellets, each with its own spread direction, hit effects
    /// and damage. It then spends one bullet and plays the muzzle, animation, sound, recoil and
    /// shake once.
    /// </summary>
    private void TryShoot(Vector3 ShootPoint)
    {
        bool shootResult = IsFireTime();

        if (!shootResult)
        {
            _axeZPos = 0;
            return;
        }

        //cache instance
        WeaponTemplate currentWeaponTemplate = _currentWeaponBehaviour.Template;
        WeaponMuzzleType muzzleType = WeaponMuzzleType.Fire;
        if (_currentItemShooter != null)
        {
            muzzleType = _currentItemShooter.GetCurrentMuzzleType();
        }

        for (int i = 0; i < currentWeaponTemplate.FireCount; i++)
        {
            float spreadAngle = _currentSpreadAngle;
            // The cone half-angle, capped at 45°. A spread of 10 with a modifier of 1 gives 5°,
            // and tan 5° ≈ 0.087 is the offset on a unit forward vector in a random direction.
            float angle = (WeaponActionProfile.GetRandomDispersionModifier(currentWeaponTemplate)) * spreadAngle / 2;
            if (angle > 45)
            {
                angle = 45;
            }
            Vector2 v = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
            Vector3 disperseOffset = v * Mathf.Tan(Mathf.Deg2Rad * angle);

            // Built in camera space around forward, then turned into world space by the camera
            // below.
            Vector3 direction = (Vector3.forward + disperseOffset).normalized;
            _weaponRecoilVector3 = new Vector3(0, 0, Random.Range(-0.004f, -0.006f));
            bool ray = true;

            direction = FPSCamera.transform.TransformDirection(direction).normalized;

            if (_currentItemShooter != null)
            {
                switch (_currentItemShooter._projectileType)
                {
                    case WeaponProjectileType.RAY:
                        {
                            break;
                        }
                    // A projectile spawns at the fire point, or 0.1 back from any collider between
                    // the camera and the fire point so it does not start inside it. It is
                    // networked when online and then pushed forward.
                    case WeaponProjectileType.PROJECTILE:
                        {
                            ray = false;
                            Transform fpsCameraTransform = FPSCamera.transform;
                            Transform firePointTransform = _currentItemShooter.GetFirePoint().transform;
                            Vector3 launchPosition;
                            RaycastHit hit;
                            if (Physics.Linecast(fpsCameraTransform.position, firePointTransform.position, out hit, collisionLayers.value))
                            {
                                launchPosition = hit.point -
                                    fpsCameraTransform.TransformDirection(new Vector3(0f, 0f, 0.1f));
                            }
                            else
                            {
                                launchPosition = firePointTransform.position;
                            }
                            GameObject grenadeObject = PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby ?
                                PhotonNetwork.Instantiate(
                                _currentItemShooter._projectile.name,
                                launchPosition,
                                fpsCameraTransform.rotation,
                                0) : (GameObject)Instantiate(_currentItemShooter._projectile, launchPosition,
                                fpsCameraTransform.rotation);

                            Rigidbody rb = grenadeObject.GetComponent<Rigidbody>();
                            rb.AddRelativeForce(new Vector3(0, 0, 120));
                            break;
                        }
                }
            }

            if (ray)
            {
                Ray aim = new Ray(FPSCamera.transform.position, direction);
                Physics.Raycast(aim, out _shootHit, currentWeaponTemplate.Distance, collisionLayers.value);
            }

            _axeZPos = -0.05f;

            if (_currentItemShooter != null)
            {
                // Receives the last ray hit. The third argument is true when the zoom is not
                // drawn.
                _currentItemShooter.OnShootProcessIteration(_shootHit, disperseOffset, !ZoomStateDraw);
                _currentItemShooter.ResetAimingTime();
            }

            //apply particle on hit place
            if (ray && _shootHit.collider != null)
            {
                GameObject hitTarget = null;
                bool ApplyShakeOnShoot = true;
                // On an enemy hit, EnemyPlayer (but not EnemyTarget) gets blood. Damage is the
                // template damage, times the headshot factor when the collider name contains
                // "Head", times the shooter's firepower factor.
                if (_shootHit.collider.CompareTag("EnemyPlayer") || _shootHit.collider.CompareTag("EnemyTarget"))
                {
                    if (!_shootHit.collider.CompareTag("EnemyTarget"))
                    {
                        hitTarget = _currentWeaponBehaviour.Blood;
                    }
                    float distance = Vector3.Distance(transform.position, _shootHit.transform.position);
                    float damage = CalculateDamageFromDistance(distance, currentWeaponTemplate);
                    bool isHeadShot = _shootHit.collider.name.Contains("Head");
                    
                    if (isHeadShot)
                    {
                        damage *= CoreModel.GameConfig.Project.DamageHeadshotFactor;
                    }
                    if (_currentItemShooter != null)
                    {
                        damage *= _currentItemShooter.GetFirepowerFactor();
                    }

                    NetworkPlayer netPlayer = _shootHit.collider.transform.root.GetComponent<NetworkPlayer>();
                    // Network players are damaged through OnHit, and allies are skipped. Other
                    // objects get a Damage message carrying the direction and the damage.
                    if (netPlayer != null)
                    {
                        if (!netPlayer.IsAllyOfLocalPlayer())
                        {
                            OnHit(currentWeaponTemplate.Id, (int)damage, _shootHit.collider.transform, 
							    transform.position + Vector3.up * 0.5f, 
							    _shootHit.point - transform.position, isHeadShot);
                        }
                    }
                    else
                    {
                        _shootHit.transform.SendMessage("Damage", new object[] {_shootHit.point - transform.position, (int)damage}, SendMessageOptions.DontRequireReceiver);
                    }
                    Crosshair.Hit();
                }
                else if (_currentWeaponBehaviour != null && ray)
                {
                    // Surface tags choose the impact effect. Water does not dirty the screen, and
                    // melee leaves no decal.
                    switch (_shootHit.collider.tag)
                    {
                        case "Wood":
                            hitTarget = _currentWeaponBehaviour.WoodSfx;
                            break;

                        case "Water":
                            hitTarget = _currentWeaponBehaviour.WaterSfx;
                            ApplyShakeOnShoot = false;
                            break;

                        case "Ground":
                            hitTarget = _currentWeaponBehaviour.GroundSfx;
                            break;

                        default:
                            hitTarget = _currentWeaponBehaviour.Sparkle;
                            break;
                    }
                    if (_currentWeaponBehaviour.Template.Slot != WeaponSlot.Melee)
                    {
                        SpawnDecal(_shootHit);
                    }
                }

                if (ray && hitTarget != null)
                {
                    // Impact effects come from a pool keyed by prefab. SfxPool stores the prefab
                    // so the instance can go back to that pool.
                    var pool = FastPoolManager.GetPool(hitTarget);
					if (pool == null)
						return;
                    var hit = pool.FastInstantiate(_shootHit.point, Quaternion.LookRotation(_shootHit.normal), null);
                    SfxPool sfxPoolObject = hit.GetComponent<SfxPool>();
                    sfxPoolObject.PoolGameObject = hitTarget;
                }

                // Hits within 2 units splash dirt on the screen.
                if (ApplyShakeOnShoot && _shootHit.distance <= 2)
                {
                    SetDirtness();
                }

                // Every hit collider gets DamagEvent with the decrypted template damage; no
                // receiver is required.
                _shootHit.collider.gameObject.SendMessage("DamagEvent",
                    ObscuredInt.Decrypt((int)_currentWeaponBehaviour.Template.Damage), SendMessageOptions.DontRequireReceiver);
            }
        }

        OnShoot(FPSCamera.transform.forward, _currentSpreadAngle, currentWeaponTemplate.FireCount);

        if (_currentItemShooter != null)
        {
        // Bullets are spent and these events fired once per pull, not once per pellet.
        _currentItemShooter.DecreaseBullets();
            _currentItemShooter.OnShootEvent();
        }

        FireMuzzle();
        _currentWeaponBehaviour.PlayShootAnimation(_isCounterAttackRoute);

        string shakeAnimationName = _currentItemViewData.CameraAnimSet.ShootAnimation.name;
        // Stopping first restarts the camera shot clip from the beginning on every shot.
        WeaponShakeAnimRoot.Stop(shakeAnimationName);
        WeaponShakeAnimRoot.Play(shakeAnimationName);
        List<AudioClip> fireSounds = null;
        switch (muzzleType)
        {
            case WeaponMuzzleType.Fire:
                fireSounds = _currentItemViewData.ShootSounds;
                break;
            case WeaponMuzzleType.Silenced:
                fireSounds = _currentItemViewData.SilencedShootSounds;
                break;
        }
        if (fireSounds != null
            && fireSounds.Count > 0)
        {
            AudioClip fireSound = fireSounds[Random.Range(0, fireSounds.Count)];
            _audioSource.clip = fireSound;
            _audioSource.volume = _audioSystem.GetEffectsVolume();
            // Pitch varies between 0.95 and 1.4 on each shot, except for sniper rifles.
            _audioSource.pitch = currentWeaponTemplate.Category == WeaponCategory.SniperRifle ? 1.0f : Random.Range(.95f, 1.4f);
            _audioSource.Play();
        }

        _lastFireTime = Time.time;
        // Accuracy drops once per pull and never goes below 0.
        _accuracy -= currentWeaponTemplate.RecoilAccuracyReduction;

        if (_accuracy < 0)
            _accuracy = 0;

        ShootingImpact = new Vector3(0, 0, Random.Range(-.3f, .3f));

        switch (CurrentZoomType)
        {
            case WeaponZoomType.SniperScope:
                {
                    if (_playerInterfaceController != null)
                    {
                        _playerInterfaceController.SniperScopePanel.Shoot();
                    }
                }
                break;
        }

        Shake.x = Random.Range(-1f, 1f);
        Shake.y = Random.Range(-1f, 1f);
        Shake.z = Random.Range(-1f, 1f);

        FireShake();
    }

    private float _lastFireTime = 0f;
    private AudioSource _wieldSource = null;
    private AudioSource _audioSource;

    /// <summary>
    /// True when the cooldown has passed, nothing blocks shooting, and, in auto mode, the shooter
    /// reports enough aiming time. The weapon must also be able to draw its zoom state. Sniper
    /// rifles in auto mode additionally wait out the layer-0 animation length after the last shot.
    /// </summary>
    private bool IsFireTime()
    {
        bool shootResult = Time.time > _lastFireTime + GetActualShootTime()
            && !_isPlantingBomb && !_isDiffusingBomb
            && !_dropWeaponProcess
            && !IsReloading && !IsWieldProcess
            && (_currentItemShooter == null
                || _currentItemShooter.IsAimedTime()
                || !CoreModel.GameSettings.AutoShoot
                || CoreModel.QuarkTournament.IsManuallyShoot);
        shootResult = shootResult && _currentWeaponBehaviour.GetCanDrawZoomState();
        if (CoreModel.GameSettings.AutoShoot &&
            !CoreModel.QuarkTournament.IsManuallyShoot &&
            _currentWeaponBehaviour.Template.Category == WeaponCategory.SniperRifle)
        {
            shootResult = shootResult && Time.time > _lastFireTime
                          + WaitAnimations.GetAnimationLength(_currentItemShooter.AnimationRoot, 0);
        }
        return shootResult;
    }

    /// <summary>
    /// Returns the template damage truncated to int, whatever the distance.
    /// </summary>
    private int CalculateDamageFromDistance(float distance, WeaponTemplate template)
    {
        return (int)template.Damage;
    }

    /// <summary>
    /// The default of 6 is the heavy splash used for near hits and hard landings; a short fall uses
    /// 1.
    /// </summary>
    public void SetDirtness(float dirt = 6.0f)
    {
        _playerInterfaceController.PlayerPanel.SetDirtness(dirt);
    }

    /// <summary>
    /// Adds to ShootingImpact, which OthersPlayerControl eases back to zero.
    /// </summary>
    public void ShakeCamera(Vector3 vector)
    {
        ShootingImpact += vector;
    }

    /// <summary>
    /// Places a pooled decal 0.002 off the surface along its normal, picked at random from the
    /// tag's list. Adding the 20th hole reaches the cap, so the oldest one goes back to its pool
    /// and 19 remain. Hits on colliders tagged Player get no decal.
    /// </summary>
    protected void SpawnDecal(RaycastHit hit)
    {
        if (hit.collider.gameObject.tag == "Player") return;
        List<GameObject> BulletHoles = null;

        switch (hit.collider.tag)
        {
            case "Wood":
                BulletHoles = BulletHolesWood;
                break;

            case "Ground":
                BulletHoles = BulletHolesGround;
                break;

            default:
                BulletHoles = BulletHolesMetal;
                break;
        }
        if (BulletHoles.Count == 0)
        {
            return;
        }
        Quaternion lookrotation = Quaternion.LookRotation(hit.normal, Vector3.up);
        GameObject bl = BulletHoles[Random.Range(0, BulletHoles.Count)];
        var pool = FastPoolManager.GetPool(bl);
		if (pool == null)
			return;
		
        var decal = pool.FastInstantiate(hit.point + hit.normal * 0.002f, lookrotation, null);
        BulletHole hole = decal.GetComponent<BulletHole>();
        hole.PoolGameObject = bl;
        SpawnedBulletHoles.Add(hole);
        if (SpawnedBulletHoles.Count >= BULLET_HOLES_COUNT_MAX)
        {
            BulletHole removeHole = SpawnedBulletHoles.First();
            if (removeHole != null)
            {
                var lastPool = FastPoolManager.GetPool(removeHole.PoolGameObject);
                lastPool.FastDestroy(removeHole.gameObject);
                SpawnedBulletHoles.Remove(removeHole);
            }
        }
    }

    protected void FireMuzzle()
    {
        if (_currentWeaponBehaviour == null || _currentItemShooter == null)
        {
            return;
        }
        _currentItemShooter.FireMuzzle();
    }

    /// <summary>
    /// Returns the player to a neutral state. It leaves aim, disables the dead collider and levels
    /// the body, keeping only yaw. It hides all hands and the weapon, restores the kit and picks an
    /// available weapon, refills grenades, and clears the action flags.
    /// </summary>
    public void ResetInput()
    {
        if (IsAiming)
        {
            SetAiming(false);
        }

        if (_deadCollider != null)
        {
            _deadCollider.Disable();
        }

        transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);

        if (_currentWeaponBehaviour != null && _currentWeaponBehaviour.AnimationRoot != null)
        {
            _currentWeaponBehaviour.gameObject.SetActive(false);
        }
        if (_grenadeHands != null)
        {
            _grenadeHands.SetActive(false);
        }
        if (_injectorHands != null)
        {
            _injectorHands.SetActive(false);
        }
        if (_c4Hands != null)
        {
            _c4Hands.SetActive(false);
        }
        if (_plantBombHands != null)
        {
            _plantBombHands.SetActive(false);
        }

        InventoryBehaviour.ResetWeapons();
        ResetWeapons();
        _currentWeaponBehaviour = InventoryBehaviour.GetAvailableWeaponBehaviour();

        grenadeCount = maxGrenadeCount;
        if (!_isCounterAttackRoute)
        {
            _inputHandler.WindowFireBtnPressed = false;
        }

        ShootImpactReal = Vector3.zero;
        ShootingImpact = Vector3.zero;
        _axeXPos = 0;
        _axeZPos = 0;
        IsReloading = false;
        _dropWeaponProcess = false;
        grenadeSequenceRunning = false;
        IsWieldProcess = false;
        _isInjectorRunning = false;
        // MaxSpeed is the largest speed field, 6 with the defaults, so Movement stays within 0..1
        // unless a weapon's Slowdown exceeds 1.
        var maxSpeedFactors = new List<float>{_aimWalkSpeed, _injuredWalkSpeed, _sprintSpeed, _crouchSpeed, _runSpeed};
        MaxSpeed = maxSpeedFactors.Max();
    }

    // Audio system
    private void ResetAudioSystem()
    {
        // Resets the listener volume and stops audio effects only when an AudioEffectsListener
        // exists.
        if (_audioEffectListener != null)
        {
            _audioSystem.ResetAudioListenerVolume();
            _audioEffectListener.StopAudioEffects();
        }
    }
    #region ProFlare


    private void UpdateProFlares()
    {
        if (ProFlareInstance.Instance != null)
        {
            ProFlareInstance.Instance.AssignCamera(FPSCamera);
        }
    }
    #endregion

    // Grenade system
    void DefuseC4()
    {
        // Destroys every C4 that still exists and forgets them all. Invoke also reaches this
        // method by name.
        foreach (C4 c4 in _listC4)
        {
            if (c4 != null && c4.gameObject != null)
            {
                c4.Destroy();
            }
        }
        _listC4.Clear();
    }

    private void ApplyDamageSpeed()
    {
        // Stops the running slowdown so that a new hit restarts the full second.
        if (_applyDamageRoutine != null)
        {
            StopCoroutine(_applyDamageRoutine);
        }
        _applyDamageRoutine = StartCoroutine(ApplyDamageSpeedRoutine());
    }

    private void ResetDamageSpeed()
    {
        StopCoroutine(ApplyDamageSpeedRoutine());
        _isTakingDamage = false;
    }

    /// <summary>
    /// Melee only: triggers the Look animation while no action runs.
    /// </summary>
    private void WeaponLook()
    {
        if (!CanStartAction)
        {
            return;
        }
        if (_currentWeaponBehaviour != null)
        {
            if (_currentWeaponBehaviour.Template.Slot != WeaponSlot.Melee)
            {
                return;
            }
            _currentWeaponBehaviour.AnimationRoot.SetTrigger("Look");
        }
    }

    /// <summary>
    /// Switches to the first weapon, in GetWieldedWeapons order, that has bullets in its clip.
    /// </summary>
    public void AutoswitchOnNotEmptyWeapon()
    {
        if (!AutoswitchWeaponWhenEmpty)
        {
            return;
        }
        foreach (WeaponBehaviour weapon in InventoryBehaviour.GetWieldedWeapons())
        {
            if (weapon != null)
            {
                WeaponShooterBehaviour shooter = weapon.GetComponent<WeaponShooterBehaviour>();
                if (shooter != null && shooter.GetBulletCount() > 0)
                {
                    SwtichByWeapon(weapon);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Passes the weapon's template and profile, so SwitchWeaponProcess takes its
    /// install-and-reload branch. It does nothing while dead.
    /// </summary>
    private void SwtichByWeapon(WeaponBehaviour weapon)
    {
        if (IsDead)
        {
            return;
        }
        StartCoroutine(SwitchWeaponProcess(weapon.Template.Slot, weapon.Template, weapon.Profile));
    }

    /// <summary>
    /// The zoom is drawn only while aiming and while the weapon allows it.
    /// </summary>
    private void ZoomUpdate()
    {
        if (_currentWeaponBehaviour == null)
        {
            return;
        }
        ZoomStateDraw = _isAiming && _currentWeaponBehaviour.GetCanDrawZoomState();
    }

    //reloading
    private void CancleReloading()
    {
        // Stops the reload coroutine midway. Ammo already added stays, and the reload animation is
        // left to the animator.
        if (_reloadCoroutine != null)
        {
            StopCoroutine(_reloadCoroutine);
            _reloadCoroutine = null;
        }
        IsReloading = false;
    }

    //Switching weapon
    public void BeginWeaponSwitch(bool next = true)
    {
        // next = true walks the GetNextSlot order; false walks GetPrevSlot.
        WeaponSlot ws = next ? GetNextSlot() : GetPrevSlot();
        SwitchWeaponToSlot(ws);
    }

    /// <summary>
    /// A blocked state, or the slot already in hand, does nothing. Otherwise any reload and aiming
    /// are cancelled before the switch starts.
    /// </summary>
    public void SwitchWeaponToSlot(WeaponSlot nextSlot)
    {
        if (!CanStartWeaponSwitch)
        {
            return;
        }
        if (GetCurrentSlot() == nextSlot)
        {
            return;
        }
        if (IsReloading)
        {
            CancleReloading();
        }
        if (IsAiming)
        {
            SetAiming(false);
        }
        StartCoroutine(SwitchWeaponProcess(nextSlot, null, null));
    }

    private void KnifeCounterAttack()
    {
        // Guarded by CanStartCounterAttack.
        if (!CanStartCounterAttack)
        {
            return;
        }
        StartCoroutine(KnifeCounterAttackRoute());
    }

    private void ClearCounterAttack()
    {
        _isCounterAttackRoute = false;
    }

    //relax for animations
    private void RelaxAnimations()
    {
        // Only weapons with relax animations get the 10 s loop, which restarts after every switch.
        if (_currentWeaponBehaviour == null)
        {
            return;
        }
        if (!_currentWeaponBehaviour._haveRelaxAnimations)
        {
            return;
        }
        StopCoroutine(PlayWeaponRelax());
        StartCoroutine(PlayWeaponRelax());
    }

    // Update current weapon settings
    private void UpdateOnWeaponChanged()
    {
        // Enables the aim button for each weapon and reapplies the invincibility effect, so a
        // weapon taken while invincible shows it too.
        if (_currentWeaponBehaviour == null)
        {
            return;
        }

        if (_inputHandler != null)
        {
            _inputHandler.EnableAimingButton(_currentWeaponBehaviour.GetEnableZooming());
        }

        EnableInvincibleEffect(_isInvincible);
    }

    private void OnGrenadeChanged(WeaponTemplate currentGrenade)
    {
        // Ignored for a null template, id 0 or a null spawner. Otherwise it loads the throwable
        // behaviour from the hands prefab of the grenade's view data.
        if (currentGrenade == null || grenadeHandSpawner == null)
        {
            return;
        }
        if (currentGrenade.Id == 0)
        {
            return;
        }

        _currentGrenadeThrowableBehaviour = ViewSettings.GetWeaponViewDataById(currentGrenade.Id).LoadHandlsPrefab().GetComponent<WeaponThrowableBehaviour>();
        grenadeHandSpawner.OnGrenadeChanged(currentGrenade);
        UpdateGrenadesCount();
    }

    private void UpdateGrenadesCount()
    {
        // Zero without a grenade; otherwise the count of that item in the profile.
        _coutProfileGrenades = 0;
        if (CurrentGrenade == null)
        {
            return;
        }
        if (CurrentGrenade.Id == 0)
        {
            return;
        }
        _coutProfileGrenades = CoreModel.Profile.GetItemProfile(CurrentGrenade.Id, WeaponSlot.Throwable).Count;
    }

    private void OnMedkitChanged(ItemTemplate currentMedkit)
    {
        if (currentMedkit == null)
        {
            return;
        }
        if (currentMedkit.Id == 0)
        {
            return;
        }
    }

    private WeaponSlot GetCurrentSlot()
    {
        // Requires a current weapon.
        return _currentWeaponBehaviour.Template.Slot;
    }

    /// <summary>
    /// The backward cycle is Primary → Melee → Secondary → Primary, skipping empty slots: from
    /// Secondary with no Primary it goes to Melee, and from Melee with no Secondary it goes to
    /// Primary. Primary without a worn melee weapon stays Primary, which SwitchWeaponToSlot treats
    /// as no switch.
    /// </summary>
    private WeaponSlot GetPrevSlot()
    {
        WeaponSlot cs = GetCurrentSlot();
        WeaponSlot ns = cs;
        if (cs == WeaponSlot.Primary && WearsWeaponIn(WeaponSlot.Melee))
        {
            ns = WeaponSlot.Melee;
        }
        else if (cs == WeaponSlot.Melee && InventoryBehaviour.HasWeapon(WeaponSlot.Secondary))
        {
            ns = WeaponSlot.Secondary;
        }
        else if (cs == WeaponSlot.Secondary && InventoryBehaviour.HasWeapon(WeaponSlot.Primary))
        {
            ns = WeaponSlot.Primary;
        }
        else if (cs == WeaponSlot.Secondary && !InventoryBehaviour.HasWeapon(WeaponSlot.Primary) && WearsWeaponIn(WeaponSlot.Melee))
        {
            ns = WeaponSlot.Melee;
        }
        else if (cs == WeaponSlot.Melee && InventoryBehaviour.HasWeapon(WeaponSlot.Primary))
        {
            ns = WeaponSlot.Primary;
        }

        return ns;
    }

    /// <summary>
    /// The forward cycle is Primary → Secondary → Melee → Primary, with skips: Primary without
    /// Secondary goes to Melee, and Melee without Primary goes to Secondary. With no other slot
    /// filled it returns the current one.
    /// </summary>
    private WeaponSlot GetNextSlot()
    {
        WeaponSlot cs = GetCurrentSlot();
        WeaponSlot ns = cs;
        if (cs == WeaponSlot.Primary && InventoryBehaviour.HasWeapon(WeaponSlot.Secondary))
        {
            ns = WeaponSlot.Secondary;
        }
        else if (cs == WeaponSlot.Primary && !InventoryBehaviour.HasWeapon(WeaponSlot.Secondary) && WearsWeaponIn(WeaponSlot.Melee))
        {
            ns = WeaponSlot.Melee;
        }
        else if (cs == WeaponSlot.Secondary && WearsWeaponIn(WeaponSlot.Melee))
        {
            ns = WeaponSlot.Melee;
        }
        else if (cs == WeaponSlot.Melee && InventoryBehaviour.HasWeapon(WeaponSlot.Primary))
        {
            ns = WeaponSlot.Primary;
        }
        else if (cs == WeaponSlot.Melee && !InventoryBehaviour.HasWeapon(WeaponSlot.Primary) && InventoryBehaviour.HasWeapon(WeaponSlot.Secondary))
        {
            ns = WeaponSlot.Secondary;
        }
        return ns;
    }

    /// <summary>
    /// Throws when the inventory has no primary weapon behaviour.
    /// </summary>
    public WeaponProfile GetCurrentPrimaryWeapon()
    {
        WeaponBehaviour mainWeaponBeh = InventoryBehaviour.GetWeaponBehaviour(WeaponSlot.Primary);
        if (mainWeaponBeh == null)
        {
            throw new System.InvalidOperationException("No primary weapon. Use ");
        }
        return mainWeaponBeh.Profile;
    }

    /// <summary>
    /// Needs both the inventory entry and its behaviour.
    /// </summary>
    public bool WearsWeaponIn(WeaponSlot slot)
    {
        return InventoryBehaviour.HasWeapon(slot) && InventoryBehaviour.GetWeaponBehaviour(slot) != null;
    }

    /// <summary>
    /// Installs a picked-up weapon into the Primary slot through SwitchWeaponProcess. Blocked while
    /// reloading, dead, throwing or injecting.
    /// </summary>
    public void PickUpItem(WeaponProfile weapon)
    {
        if (!CanPickUpItem)
        {
            return;
        }
        SetAiming(false);
        if (WeaponPickupAudio != null)
        {
            _audioSource.PlayOneShot(WeaponPickupAudio, _audioSystem.GetEffectsVolume());
        }

        StartCoroutine(SwitchWeaponProcess(WeaponSlot.Primary, CoreModel.StaticGameData.GetWeapon(weapon.Id), weapon));
    }

    /// <summary>
    /// Restores the inventory from the current kit, then sets the grenade and medkit from the
    /// battle state, or null when it has none.
    /// </summary>
    private void ResetWeapons()
    {
        InventoryBehaviour.RestoreProfileWeapons(CoreModel.PlayerBattleState.CurrentKit);
        PlayerActionParameters parameters = CoreModel.PlayerBattleState;
        CurrentGrenade = parameters.HasGrenade ? parameters.CurrentGrenade : null;
        CurrentMedkit = parameters.HasMedkit ? parameters.CurrentMedkit : null;
    }

    private void RemoveWeaponFromInventory(WeaponBehaviour weapon)
    {
        InventoryBehaviour.RemoveWeapon(weapon.Template.Slot);
    }

    /// <summary>
    /// Every frame pushes the weapon, bullets, clips (-1 when infinite) and durability to the
    /// player panel. The grenade icon shows the remote controller while C4 is placed, and otherwise
    /// the current grenade's sprite.
    /// </summary>
    private void UpdateGUI()
    {
        if (_playerInterfaceController != null)
        {
            if (_currentWeaponBehaviour != null)
            {
                WeaponProfile profile = _currentWeaponBehaviour.Profile;
                int bullets = 0;
                if (_currentItemShooter != null)
                {
                    bullets = _currentItemShooter.GetBulletCount();
                }

                int clips = 0;
                if (_currentItemShooter != null)
                {
                    clips = _currentItemShooter.GetClipsCount();
                }
                _playerInterfaceController.PlayerPanel.SetInformation(_currentWeaponBehaviour.Template.Category, _currentItemViewData.WeaponSprite, _currentWeaponName, bullets, InfinityClips ? -1 : clips, profile.Durability);
                if (_listC4.Count > 0)
                {
                    _playerInterfaceController.PlayerPanel.SetGrenadeIcon(_playerInterfaceController.PlayerPanel.IconRemoteController);
                }
                else if (_currentGrenade != null)
                {
                    WeaponViewSettings gView = ViewSettings.GetWeaponViewDataById(_currentGrenade.Id);
                    _playerInterfaceController.PlayerPanel.SetGrenadeIcon(gView.WeaponSprite);
                }
            }
        }
    }

    /// <summary>
    /// Sways the arms and camera each frame from look input, movement bobbing (scaled by crouch,
    /// run and air state), airborne tilt and recoil. Unzoomed, the arms follow the bob around the
    /// hip pose and the FOV returns to 50. Zoomed and not reloading, the arms move to the shooter's
    /// aim position, the FOV narrows to the zoom FOV, and zoom completion is detected.
    /// </summary>
    private void SlideGUIandArms()
    {
        //setup target cordinates
        float SwayWeaponFromCameraX = _inputHandler.Aiming.x;
        float SwayWeaponFromCameraY = _inputHandler.Aiming.y;
        float time = Time.time;

        //Aiming input range clamping
        SwayWeaponFromCameraRotateX = Mathf.SmoothDamp(SwayWeaponFromCameraRotateX, Mathf.Clamp(SwayWeaponFromCameraX, -.8f, .8f), ref SwayWeaponFromCameraRotateXRef, .2f);
        SwayWeaponFromCameraRotateY = Mathf.SmoothDamp(SwayWeaponFromCameraRotateY, Mathf.Clamp(SwayWeaponFromCameraY, -.8f, .8f), ref SwayWeaponFromCameraRotateYRef, .2f);


        //calculate weapon sway
        Vector3 weaponTarget = PlayerMovement;
        WeaponSwayZ =
            Mathf.SmoothDamp(
                WeaponSwayZ 
                ,
                weaponTarget.x 
                + weaponTarget.x 
                * Mathf.Sin(time) 
                * .05f 
                + SwayWeaponFromCameraRotateX, 
                ref WeaponSwayForceRef
                , .05f);

        float stepY = .02f;
        float stepX = .01f;
        float offsetzoomY = 0.0f;

        //If crouching, or running change, intensity or remove sway effect complety
        if (_crouchingController.IsCrouched)
        {
            // Crouching halves the bob and lowers the arms by 0.02; running doubles the bob.
            stepY *= .5f;
            stepX *= .5f;
            offsetzoomY = .02f;
        }
        else if (IsRun)
        {
            stepY *= 2;
            stepX *= 2;
        }

        if (!IsGrounded)
        {
            stepY *= _gravityVelocity;
        }

        // A 6° pitch while in the air and not firing.
        _gravityInclin = Mathf.SmoothDamp(_gravityInclin, IsGrounded || TrigerFire ? 0f : 6f, ref _gravityInclinRef, .09f);

        bool isMoving = IsMoving && IsGrounded;
        float moveSpeed = weaponTarget.magnitude;
        // While moving on the ground, the bob uses PingPong waves scaled by step size and input
        // magnitude. At rest there is a tiny sine and cosine idle drift.
        WeapSinY =
            Mathf.SmoothDamp(WeapSinY,
                isMoving
                    ?
                        Mathf.PingPong(time * 10, 2) * stepY * moveSpeed
                    :
                        Mathf.Cos(time) * .001f,
                ref refWeapSinY, .1f);
        WeapSinX =
            Mathf.SmoothDamp(WeapSinX,
                isMoving
                    ?
                        Mathf.PingPong(time * 2, 1) * stepX * moveSpeed
                    :
                        Mathf.Sin(time) * .002f,
                ref refWeapSinX, .1f);
        WeapSinZ =
            Mathf.SmoothDamp(WeapSinZ,
                isMoving
                    ?
                        Mathf.PingPong(time * 6, 2) * stepX * moveSpeed
                    :
                        Mathf.Cos(time) * .001f + Mathf.PingPong(time * 10, 2) * Shake.z * .1f,
                ref refWeapSinZ, .1f);

        WeaponSwayX = Mathf.SmoothDamp(WeaponSwayX, Mathf.Clamp(SwayWeaponFromCameraX, -15, 15), ref WeaponSwayForce, 10f);
        SwayWeaponHorizontaly = Mathf.SmoothDamp(SwayWeaponHorizontaly, _axeXPos, ref SwayWeaponHorizontalyRef, .1f);
        //aplty weapon kickoff
        _weaponRecoilVector3 = Vector3.SmoothDamp(_weaponRecoilVector3, Vector3.zero, ref _weaponRecoilRef, .05f);


        //camera sway
        CameraPoint.localRotation = Quaternion.Slerp(
            CameraPoint.localRotation, Quaternion.Euler(
            WeapSinY * 40
            , WeapSinX * 40
            , WeapSinZ * 40),
            time * .1f);

        // Slerp clamps its factor, so time × 0.1 reaches 1 after 10 s of play, and from then on
        // the camera and arm rotations are set to their targets each frame.
        if (!ZoomStateDraw)
        {
            // The FOV only eases up toward 50 here; a wider FOV is left alone.
            if (FPSCamera.fieldOfView < STANDART_CAMERA_FOV)
                FPSCamera.fieldOfView = Mathf.SmoothDamp(FPSCamera.fieldOfView, STANDART_CAMERA_FOV, ref _fovSmoothRef, ZoomSpeed * .12f);

            AxeArms.localPosition = Vector3.SmoothDamp(AxeArms.localPosition
                , new Vector3(
                WeapSinX                    + SwayWeaponHorizontaly + SwayWeaponFromCameraRotateX * .02f,
                _axeYCoef                   - SwayWeaponFromCameraRotateY * .02f                            - offsetzoomY
                , _axeZPos)
                + new Vector3(WeapSinX, WeapSinY, WeapSinZ),
                ref AxeArmSwayingRef, .072f) + _weaponRecoilVector3;

            AxeArms.localRotation =
                Quaternion.Slerp(
                AxeArms.localRotation,
                Quaternion.Euler(
                _gravityInclin + WeapSinY * 40,
                WeapSinX * 80,
                -WeaponSwayZ * 7 - WeaponSwayX),
                time * .1f);
        }
        else if (ZoomStateDraw && !IsReloading)
        {
            Vector3 aimPosition = Vector3.zero;
            float zoomFov = STANDART_CAMERA_FOV;
            if (_currentItemShooter != null)
            {
                zoomFov = _currentItemShooter.GetZoomFov();
                aimPosition = _currentItemShooter.GetAimPosition();
            }
            // The FOV only narrows toward the zoom FOV; a narrower one is left alone.
            if (FPSCamera.fieldOfView > zoomFov)
            {
                FPSCamera.fieldOfView = Mathf.SmoothDamp(FPSCamera.fieldOfView, zoomFov, ref _fovSmoothRef, ZoomSpeed * .12f);
            }

            // The aim pose is the shooter's aim position plus half the kickback and a small bob.
            Vector3 desiredPosition = new Vector3(aimPosition.x, aimPosition.y, _axeZPos / 2 + aimPosition.z)
                                           + new Vector3(0, WeapSinY / 20, WeapSinX / 20);
            if (!_onZoomCompleted)
            {
                float distance = Vector3.Distance(AxeArms.localPosition, desiredPosition);
                // Being within 0.1 of the aim pose counts as zoomed in.
                if (distance <= 0.1f)
                {
                    OnZoomCompleted();
                }
            }
            // A zoom FOV of 20 with a current FOV of 20.4 completes the full zoom.
            if (!_onZoomFullCompleted && _onZoomCompleted
                && Mathf.Abs(FPSCamera.fieldOfView - zoomFov) < 0.5f)
            {
                _onZoomFullCompleted = true;
            }

            AxeArms.localPosition = (Vector3.SmoothDamp(AxeArms.localPosition, desiredPosition,
                                              ref AxeArmSwayingRef, .072f * ZoomSpeed)) + _weaponRecoilVector3 / 5;

            AxeArms.localRotation = Quaternion.Slerp(AxeArms.localRotation,
                Quaternion.Euler(_gravityInclin / 3 + _currentItemViewData.AimAngle,
                WeaponSwayZ, -WeaponSwayX / 10), time * .1f);
        }
    }

    /// <summary>
    /// Needs a shooter with FireShake set. Only the first controller in the list gets the 0.1
    /// multiplier; every later one shakes at full strength.
    /// </summary>
    public void FireShake()
    {
        if (_currentItemShooter == null || !_currentItemShooter.FireShake)
        {
            return;
        }
        float oneTimeShakeMultiplier = .1f;
        foreach (var shake in _cameraShakeControllers)
        {
            shake.DoShake(1, new Vector3(.3f, .3f, .3f) * oneTimeShakeMultiplier, new Vector3(.3f, .3f, .3f) * oneTimeShakeMultiplier,
            0.0f, 30, .1f, 0.0f, true);
            oneTimeShakeMultiplier = 1;
        }
    }

    //On demage event
    public void DamageShake()
    {
        // The first controller shakes at 0.1 and the rest at 1.
        float oneTimeShakeMultiplier = .1f;
        foreach (var shake in _cameraShakeControllers)
        {
            shake.DoShake(3, new Vector3(.4f, .4f, .3f) * oneTimeShakeMultiplier, new Vector3(.1f, .1f, .3f) * oneTimeShakeMultiplier,
                .2f, 30, .5f, 0.0f, true);
            oneTimeShakeMultiplier = 1;
        }
    }

    public void ExplosionShake()
    {
        // The first controller shakes at half strength and the rest at full strength.
        float oneTimeShakeMultiplier = .5f;
        foreach (var shake in _cameraShakeControllers)
        {
            shake.DoShake(8, new Vector3(.8f, .6f, 1) * oneTimeShakeMultiplier, new Vector3(2, 2, 2) * oneTimeShakeMultiplier,
                .2f, 25, .45f, 0.0f, true);
            oneTimeShakeMultiplier = 1;
        }
    }

    // UI signals / game-logic signals
    public void OnPauseChanged(bool pause)
    {
        // The paused state zeroes the aiming speed factor and stops auto fire from pressing the
        // button.
        _isPause = pause;
    }

    public bool GetPause()
    {
        return _isPause;
    }

    // C4
    private void OnC4Destroyed(C4 c4)
    {
        // Forgets a destroyed C4 so that it is not detonated or destroyed again.
        _listC4.Remove(c4);
    }

    //Flashbang events
    public void OnFlashbangEffect(float intensity)
    {
        // The overlay follows the intensity. The sound plays only for positive intensity, at half
        // the scaled volume: effects volume 0.8 with intensity 1 gives 0.4, clamped to 0..1.
        if(_playerInterfaceController == null)
        {
            return;
        }
        _playerInterfaceController.PlayerFlashbangEffect.SetEffect(intensity);
        if(FlashbangAudioClip == null)
        {
            return;
        }
        if (intensity > 0)
        {
            _audioSource.PlayOneShot(FlashbangAudioClip, Mathf.Clamp(_audioSystem.GetEffectsVolume() * intensity/2, 0.0f, 1.0f));
        }
    }

    private void ResetFlashbang()
    {
        if (_playerInterfaceController == null)
        {
            return;
        }
        _playerInterfaceController.PlayerFlashbangEffect.ClearEffect();
    }

    //invincible state
    private bool _isInvincible = false;

    /// <summary>
    /// Stores the state. Turning it off clears the effect at once; turning it on shows the effect
    /// only at the next weapon change, through UpdateOnWeaponChanged.
    /// </summary>
    public void OnInvincibleStateChanged(bool state)
    {
        _isInvincible = state;
        if(!state)
        {
            EnableInvincibleEffect(false);
        }
    }
}
