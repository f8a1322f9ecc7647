/*
 * Drives a third-person soldier model. Each frame it feeds the aim angle, movement and crouch
 * state into the Animator, and it plays shooting, reloading, healing, grenade, bomb and hit
 * animations on fixed Animator layers. It swaps the held weapon in and out of a shared pool.
 * SetCurrentWeapon fills _currentWeapon, _currentItemReference and _currentItemViewData together,
 * and the shooting, muzzle and reload methods read them, so a weapon must be set before those are
 * used. Death either sets an Animator flag or enables a ragdoll and pushes a rigidbody along the
 * shot ray; Respawn undoes both. The overhead SceneTitle is fetched only by SetNameTitle or
 * SetBombIconInTitle, and the other title setters do nothing until one of those has run.
 */
using UnityEngine;
using System.Collections;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using System.Collections.Generic;
using CaltaTix.Legion.Gameplay;
using Dom = CaltaTix.Legion.Dom;

public class ThirdPersonController : LegionBehaviour {

	/// <summary>
	/// Animator layer indices passed to Play and to the WaitAnimations helpers; the bomb routines
	/// pass the literal 5, which equals the full-body layer value.
	/// </summary>
	private const int ANIMATOR_BASE_LAYER = 0;
	private const int ANIMATOR_ACTIONS_LAYER = 1;
	private const int ANIMATOR_AIM_LAYER = 2;
	private const int ANIMATOR_HIT_LAYER = 3;
	private const int ANIMATOR_CROUCHING_LAYER = 4;
    private const int ANIMATOR_FULL_BODY_LAYER = 5;

	public float _respawnInvisibilitySeconds = 3f;
	public Renderer _soldierRenderer;

	public Texture2D _teamABodyCamo;
	public Texture2D _teamALegsCamo;
	public Texture2D _teamBBodyCamo;
	public Texture2D _teamBLegsCamo;

	/// <summary>
	/// Receives the death push in PlayRagdoll whenever the shot ray does not hit a rigidbody.
	/// </summary>
	public Rigidbody DefaultHitPoint;
	/// <summary>
	/// Force mode used by both AddForce calls in PlayRagdoll.
	/// </summary>
	public ForceMode ForeMode;
	/// <summary>
	/// Death force is weaponPower times this factor, clamped to 0..MaxForce; e.g. power 50 gives
	/// 5000, while power 150 gives 15000 and is clamped to 10000.
	/// </summary>
	public float HitForceFactor = 100f;
	public int MaxForce = 10000;

	public Transform _weaponPivot;
    [SerializeField] private Transform _bombHandPivot; 
    /// <summary>
    /// Written from outside and pushed into the Animator by Update on every frame while
    /// _updateAnimationController is true.
    /// </summary>
    public float AngleCameraY;
	public Vector2 MoveSpeed;

	public ModelLmLight _ligtmapLighter;

    [SerializeField]
    private GameObject _medkitPrefab;
    [SerializeField]
    private GameObject _bombOnBack;

    [SerializeField]
    private GameObject _bombInHandsPrefab;
    private GameObject _bombInHandInstance;
    
    private Animator _animator;

    private AudioSource _audio;

    public float EnemyMarkerTime = 2;

    private GameObject _tempRagdoll;
	private bool _isDead;

	private bool _isCrouching;

	private bool _isCancelReloading;
    [SerializeField]
    private Vector3 _medkitSpawnOffset = new Vector3(0.1248f, 0.084f, 0f);
    /// <summary>
    /// When false, Update stops writing parameters and the Animator keeps the last values it
    /// received.
    /// </summary>
    public bool _updateAnimationController = true;

    private SceneTitle _sceneTitle;

    private GameObject _medkitModel;

    /// <summary>
    /// Handles are kept so that restarting a bomb animation stops the earlier wait routine before
    /// starting a new one.
    /// </summary>
    private Coroutine _plantBombCoroutine;
    private Coroutine _diffuseBombCoroutine;

    /// <summary>
    /// The setter also updates the bomb icon in the overhead title, which fetches the SceneTitle if
    /// it is not yet cached.
    /// </summary>
    public bool EnableBombOnBack
	{
		get
		{
			return _bombOnBack.activeSelf;
		}
		set
		{
			_bombOnBack.SetActive(value);
			SetBombIconInTitle(value);
		}
	}

	/// <summary>
	/// -1 matches no valid team, so the first SetTeam call with 0 or 1 always applies the textures.
	/// </summary>
	private int _currentTeam = -1;

	// data
	public List<AudioClip> DeathSound;

	// components
	private ThirdPersonCustomizationBehaviour _thirdPersonCustomizationBehaviour;
	/// <summary>
	/// Looked up lazily with GetComponent and cached after the first non-null result;
	/// RagdollController below works the same way.
	/// </summary>
	private ThirdPersonCustomizationBehaviour ThirdPersonCustomizatinBehaviour
	{
		get
		{
			if (_thirdPersonCustomizationBehaviour == null)
			{
				_thirdPersonCustomizationBehaviour = GetComponent<ThirdPersonCustomizationBehaviour>();
			}
			return _thirdPersonCustomizationBehaviour;
		}
	}

	private RagdollController _ragdollController;

	private RagdollController RagdollController
	{
		get
		{
			if (_ragdollController == null)
			{
				_ragdollController = GetComponent<RagdollController>();
			}
			return _ragdollController;
		}
	}

	// cached settings
	private WeaponViewSettings _currentItemViewData;
	/// <summary>
	/// Set together with _currentItemViewData by SetCurrentWeapon; DestroyCurrentWeapon clears this
	/// and _currentWeapon but leaves the view data in place.
	/// </summary>
	private Dom.WeaponTemplate _currentItemReference;
	private WeaponThirdPersonBehaviour _currentWeapon;

    public bool IsDead
    {
       get
       {
           return _isDead;
       }
    }

    public bool IsCrouching
    {
        get
        {
            return _isCrouching;
        }
    }

    public Dom.WeaponTemplate GetWeaponTemplate()
    {
        return _currentItemReference;
    }

    public WeaponThirdPersonBehaviour GetWeaponThirdPersonBehaviour()
    {
        return _currentWeapon;
    }

	/// <summary>
	/// Throws if no Animator is present. Outside the main menu it lowers the model to the same
	/// local offset that Respawn restores. The medkit and bomb-in-hand models are created once,
	/// parented to their pivots and hidden; later code only toggles them on and off.
	/// </summary>
	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_audio = GetComponent<AudioSource>();
		if (_animator == null)
		{
			throw new System.ArgumentNullException("animator component");
		}
        if (!Utilities.IsMainMenu())
        {
            transform.localPosition = new Vector3(0f, -0.849777f, 0f);
        }

        if (_medkitPrefab != null)
        {
            _medkitModel = (GameObject)Instantiate(_medkitPrefab, _weaponPivot.transform.position, _weaponPivot.transform.rotation);
            _medkitModel.transform.parent = _weaponPivot.transform;
            _medkitModel.transform.localScale = Vector3.one;
            _medkitModel.transform.localPosition = _medkitSpawnOffset;
            _medkitModel.SetActive(false);
        }
        if (_bombInHandsPrefab != null)
        {
            _bombInHandInstance = (GameObject)Instantiate(_bombInHandsPrefab, _bombHandPivot.transform.position, _bombHandPivot.transform.rotation);
            _bombInHandInstance.transform.parent = _bombHandPivot.transform;
            _bombInHandInstance.transform.localScale = Vector3.one;
            _bombInHandInstance.transform.localPosition = _medkitSpawnOffset;
            _bombInHandInstance.SetActive(false);
        }
        // Starts with the invincibility shader factor at 0.
        EnableInvincibleEffect(false);
	}

    void Update()
	{
		if (!_updateAnimationController)
		{
			return;
		}

		// Damped SetFloat with a 0.1 s damp time, so the blend parameters ease toward the new
		// values instead of jumping.
		_animator.SetFloat("VerAimAngle", AngleCameraY, 0.1f, Time.deltaTime);
		_animator.SetFloat("Horizontal", MoveSpeed.x, 0.1f, Time.deltaTime);
		_animator.SetFloat("Vertical", MoveSpeed.y, 0.1f, Time.deltaTime);
		_animator.SetBool("Crouching", _isCrouching);
		
	}

    /// <summary>
    /// The old weapon goes back to the pool before the arguments are checked, so a call that throws
    /// still leaves the character with no weapon.
    /// </summary>
    public void SetCurrentWeapon(Dom.WeaponTemplate weaponTemplate, int[] gadgets, int camo)
    {
        DestroyCurrentWeapon();

        if (weaponTemplate == null)
        {
            throw new System.ArgumentNullException("WeaponTemplate");
        }
        if (_weaponPivot == null)
        {
            throw new System.InvalidOperationException("No pivot for weapon specified");
        }

        // Instances come from Weapon3rdCache keyed by template Id; DestroyCurrentWeapon pushes
        // them back under the same Id.
        GameObject _currentWeaponInstance = Weapon3rdCache.AllocateWeapon(weaponTemplate.Id);


        Transform t = _currentWeaponInstance.transform;
        t.position = _weaponPivot.transform.position;
        t.rotation = _weaponPivot.transform.rotation;
        // The world pose is copied from the pivot before parenting, then the scale is reset so the
        // pooled model is not distorted by the pivot's scale.
        t.parent = _weaponPivot.transform;
        t.localScale = Vector3.one;

        _currentWeapon = _currentWeaponInstance.GetComponent<WeaponThirdPersonBehaviour>();
        _currentWeapon.gameObject.SetActive(true);

        if (_medkitModel != null)
        {
            _medkitModel.SetActive(false);
        }

        // The new weapon adds renderers, so the lightmap lighter rebuilds its list.
        if (_ligtmapLighter != null)
        {
            _ligtmapLighter.UpdateRenderList();
        }

        _currentWeapon.SetupWeapon(weaponTemplate);

        _currentItemViewData = ViewSettings.GetWeaponViewDataById(weaponTemplate.Id);
        _currentItemReference = weaponTemplate;

        // Camouflage and gadgets are applied after SetupWeapon has configured the instance.
        SetWeaponCamouflage(camo);
        SetWeaponGadgets(gadgets);
    }

    /// <summary>
    /// Writes _InvFactor as 1 or 0 on every non-null soldier material. The customization behaviour
    /// is only told when a soldier renderer is assigned.
    /// </summary>
    private void EnableInvincibleEffect(bool state)
    {
        if (_soldierRenderer != null)
        {
            Material[] materials = _soldierRenderer.materials;

            foreach (Material mat in materials)
            {
                if (mat != null)
                {
                    mat.SetFloat("_InvFactor", state ? 1 : 0);
                }
            } 
            ThirdPersonCustomizatinBehaviour.EnableInvulnerabilityEffect(state);
        }
    }

    private void SetWeaponCamouflage(int camo)
    {
        // Camo ids missing from the template table are ignored, and the weapon keeps whatever
        // camouflage it already had.
        if (CoreModel.StaticGameData.CamouflageTemplates.ContainsKey(camo))
        {
            _currentWeapon.InstallCamouflage(camo);
        }
    }

    private void SetWeaponGadgets(int[] gadgets)
    {
        // Gadgets are skipped entirely unless the game setting enables third-person gadgets.
        if (!CoreModel.GameSettings.UseThirdPersonGadgets)
        {
            return;
        }
        if (_currentWeapon == null || gadgets == null)
        {
            return;
        }
        _currentWeapon.IntallGadgets(gadgets);
    }

    private void DestroyCurrentWeapon()
    {
        if (_currentWeapon == null)
        {
            return;
        }
        // The pool key comes from the weapon's own reference, not from _currentItemReference.
        Weapon3rdCache.PushWeapon(_currentWeapon.gameObject, _currentWeapon.GetWeaponReference().Id);
        _currentWeapon = null;
        _currentItemReference = null;
    }

    /// <summary>
    /// One sound and one animation play per call, but count tracers are spawned with independent
    /// spread; e.g. count 8 gives eight tracers and one shot sound.
    /// </summary>
    public void Shoot(Vector3 direction, float spread, int count)
	{
        PlayShootSound();

		//Shooting animation
        if (gameObject.GetActive())
        {
            StopCoroutine(PlayShoot());
            StartCoroutine(PlayShoot());
        }

		//Spawn projectiles
		for (int i = 0; i < count; i++)
		{
			SpawnProjectile(direction, spread);
		}
	}

    /// <summary>
    /// The muzzle type selects the clip list. Muzzle types other than Fire and Silenced, or an
    /// empty list, play nothing. Otherwise one clip is picked at random.
    /// </summary>
    private void PlayShootSound()
    {
        if (_currentWeapon != null)
        {
            List<AudioClip> shootSounds = null;
            switch (_currentWeapon.GetCurrentMuzzleType())
            {
                case WeaponMuzzleType.Fire:
                    shootSounds = _currentItemViewData.ShootSounds;
                    break;
                case WeaponMuzzleType.Silenced:
                    shootSounds = _currentItemViewData.SilencedShootSounds;
                    break;
            }
            if (shootSounds != null && shootSounds.Count > 0)
            {
                _audio.PlayOneShot(shootSounds[UnityEngine.Random.Range(0, shootSounds.Count)]);
            }
        }
        
    }

	/// <summary>
	/// Silenced muzzles and weapons without a tracer prefab spawn nothing. Tracers come from a
	/// FastPool keyed by the prefab.
	/// </summary>
	private void SpawnProjectile(Vector3 direction, float spread)
	{
		if (_currentWeapon == null)
		{
			return;
		}
        if (_currentWeapon.GetCurrentMuzzleType() == WeaponMuzzleType.Silenced)
        {
            //No projectile from silencer's muzzle.
            return;
        }
		// projectile from prefab
		GameObject projectile = _currentItemViewData.ProjectileTracer;
		if (projectile == null)
		{
			return;
		}

		FastPool myPool = FastPoolManager.GetPool(projectile, true);

		if (myPool == null)
		{
			return;
		}
		var randomDirection = GetRandomSpreadDirection(direction, spread);
		// The tracer starts at the weapon's fire point, rotated so its forward axis points along
		// the spread direction.
		var projectileObj =  myPool.FastInstantiate(_currentWeapon.GetFirePoint().transform.position, Quaternion.FromToRotation(Vector3.forward, randomDirection), null);
        var tracer = projectileObj.GetComponent<ProjectileTracer>();
        tracer.IsPlayerShooting = true;
		// The source prefab is recorded on the tracer before Reset, so Reset sees the fields
		// already set.
		tracer.PoolGameObject = projectile;
		tracer.Reset();
	}

	/// <summary>
	/// A half-angle is drawn uniformly from 0 to spread/2 and capped at 45 degrees. A random XY
	/// vector is normalized, scaled by the tangent of that angle, rotated into the frame of
	/// direction, added, and the sum is normalized. For a unit direction and spread 20, an angle of
	/// up to 10 degrees gives an offset of about 0.176, which tilts the shot by about 10 degrees.
	/// </summary>
	private Vector3 GetRandomSpreadDirection(Vector3 direction, float spread)
	{
		var spreadPartTest = UnityEngine.Random.Range(0, spread/2f);
		if(spreadPartTest > 45f){
			spreadPartTest = 45f;
		}
		var randomDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0).normalized;

		randomDir *= Mathf.Tan(Mathf.Deg2Rad*spreadPartTest);

		var squatRotation = Quaternion.LookRotation(direction);
		randomDir = squatRotation*randomDir;
		return (direction+randomDir).normalized;
	}

	/// <summary>
	/// Setting _isCancelReloading makes a running shotgun reload skip its remaining shells. The
	/// muzzle effect stays visible for 0.2 s.
	/// </summary>
	public IEnumerator PlayShoot()
	{
        if (_currentWeapon == null)
        {
            yield break;
        }
		_isCancelReloading = true;
		StateMuzzleEffect(true);
		if (_animator != null)
		{
			_animator.Play("Shooting", ANIMATOR_ACTIONS_LAYER, 0f);
		}
		yield return new WaitForSeconds(0.2f);
		StateMuzzleEffect(false);
	}

	private void StateMuzzleEffect(bool state)
	{
		WeaponThirdPersonBehaviour currentWeapon = _currentWeapon;
        // Knives have no muzzle effect.
        if (currentWeapon == null || _currentItemReference.Category == Dom.WeaponCategory.Knife)
        {
            return;
        }
		WeaponMuzzleThirdPersonBehaviour weaponMuzzleThirdPersonBehaviour = currentWeapon.GetMuzzkeMuzzleThirdPersonBehaviour();
		if (weaponMuzzleThirdPersonBehaviour == null)
		{
			Debug.LogWarning("No muzzle effect on " + currentWeapon.GetWeaponReference().Name);
			return;
		}
		// The effect is chosen by the muzzle currently installed, so fire and silenced muzzles can
		// show different roots.
		WeaponMuzzle muzzleEffect = weaponMuzzleThirdPersonBehaviour.GetMuzzleEffect(currentWeapon.GetCurrentMuzzleType());
		if(muzzleEffect != null && muzzleEffect._muzzleRoot != null)
		{
			muzzleEffect._muzzleRoot.SetActive(state);
		}
	}

	/// <summary>
	/// Nothing happens without a weapon or an Animator. Simply plays a single reload clip; any
	/// other type loads shells one at a time, leftBullets times.
	/// </summary>
	public void Reload(WeaponReloadType reloadType, int leftBullets)
	{
        if (_currentWeapon == null)
        {
            return;
        }
		if (_animator != null)
		{
            if (reloadType == WeaponReloadType.Simply)
            {
                // single reload
                _audio.PlayOneShot(_currentItemViewData.ReloadSound);
                _animator.Play("Reloading", ANIMATOR_ACTIONS_LAYER, 0f);
            }
            else
            {
                StartCoroutine(ReloadShotgunProcess(leftBullets));
            }
		}
	}

    /// <summary>
    /// Once cancelled, the loop continues without yielding, so the remaining iterations finish in
    /// the same frame and the end animation still plays. E.g. with 4 iterations and a shot during
    /// shell 2, shells 3 and 4 are skipped and ShotgunEndReloading starts after shell 2's wait.
    /// </summary>
    private IEnumerator ReloadShotgunProcess(int iterations)
    {
        _isCancelReloading = false;
        for (int i = 0; i < iterations; ++i)
        {
            if (_isCancelReloading)
            {
                continue;
            }
            //Start Animation
            _audio.PlayOneShot(_currentItemViewData.ReloadSound);
            _animator.Play("ShotgunReloading", ANIMATOR_ACTIONS_LAYER, 0f);
            //Wait animation
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimationLength(_animator, "ShotgunReloading", ANIMATOR_ACTIONS_LAYER));
        }
        //Animation end reload
        _animator.Play("ShotgunEndReloading", ANIMATOR_ACTIONS_LAYER, 0f);
    }

	public void Hit()
	{
		if (_animator != null)
		{
			_animator.Play("Hit", ANIMATOR_HIT_LAYER);
		}
	}

	/// <summary>
	/// A null weapon is silently ignored here, unlike SetCurrentWeapon, which throws. The pose
	/// coroutine only starts on an active object, because StartCoroutine needs an active
	/// GameObject.
	/// </summary>
	public void ChangeWeapon(Dom.WeaponTemplate weapon, int[] gadgets, int camo)
	{
        if (weapon == null)
        {
            return;
        }

        SetCurrentWeapon(weapon, gadgets, camo);
        if (gameObject.activeSelf)
        {
            StartCoroutine(ChangePoseAnimator(weapon));
        }
	}

    /// <summary>
    /// Throws when the GameObject has no customization component.
    /// </summary>
    public void SetHelmet(int hatId)
    {
        if (ThirdPersonCustomizatinBehaviour != null)
        {
            ThirdPersonCustomizatinBehaviour.SetHelmet(hatId);
        }
        else
        {
            throw new System.NullReferenceException("customize is null");
        }
    }

	/// <summary>
	/// Waits until the Animator is cached. Type is 0 for rifles and shotguns, 1 for pistols and 2
	/// for knives; any other category leaves Type unchanged.
	/// </summary>
	private IEnumerator ChangePoseAnimator(Dom.WeaponTemplate weapon)
	{
        while (_animator == null)
        {
            yield return null;
        }

        switch (weapon.Category)
        {
            case CaltaTix.Legion.Dom.WeaponCategory.AssaultRifle:
            case CaltaTix.Legion.Dom.WeaponCategory.SniperRifle:
            case CaltaTix.Legion.Dom.WeaponCategory.Shotgun:
                _animator.SetFloat("Type", 0f);
                break;
            case CaltaTix.Legion.Dom.WeaponCategory.Pistol:
                _animator.SetFloat("Type", 1f);
                break;
            case CaltaTix.Legion.Dom.WeaponCategory.Knife:
                _animator.SetFloat("Type", 2f);
                break;
        }
	}

	public void ThrowGrenade()
	{
		StartCoroutine(ThrowGrenadeRoutine());
	}

	/// <summary>
	/// The animation starts 0.8 s after the call.
	/// </summary>
	private IEnumerator ThrowGrenadeRoutine()
	{
		yield return new WaitForSeconds(0.8f);
		_animator.Play("Grenade", ANIMATOR_ACTIONS_LAYER, 0f);
	}

	public void Healing()
	{
        StartCoroutine(ProcessHealing());
	}

    /// <summary>
    /// Swaps the weapon for the medkit, waits for the actions layer to finish, then swaps back.
    /// Without an Animator the swap back happens in the same frame.
    /// </summary>
    private IEnumerator ProcessHealing()
    {
        if (_currentWeapon != null)
        {
            _currentWeapon.gameObject.SetActive(false);
        }

        if (_medkitModel != null)
        {
            _medkitModel.SetActive(true);
        }
        if (_animator != null)
        {
            _animator.Play("Healing", ANIMATOR_ACTIONS_LAYER);
            yield return StartCoroutine(WaitAnimations.WaitForEndAnimation(_animator, ANIMATOR_ACTIONS_LAYER));
        }
        if (_currentWeapon != null)
        {
            _currentWeapon.gameObject.SetActive(true);
        }
        if (_medkitModel != null)
        {
            _medkitModel.SetActive(false);
        }
    }

	/// <summary>
	/// _isDead makes repeat calls no-ops until Respawn. The game setting chooses between the
	/// Animator death flag and the ragdoll. Either way the weapon returns to the pool and the
	/// invincibility effect is cleared.
	/// </summary>
	public void Die(int weaponId, int weaponPower, Vector3 origin, Vector3 direction)
	{
		if (!_isDead)
		{
            if (!CoreModel.GameSettings.UseDeathRagdoll)
            {
                if (_animator != null)
                {
                    _animator.SetBool("IsDead", true);
                }
            }
            else
            {
                PlayRagdoll(weaponId, weaponPower, origin, direction);
            }
			_isDead = true;
			PlayDeathSound();
            DestroyCurrentWeapon();
            EnableInvincibleEffect(false);
        }
	}

    /// <summary>
    /// Melee weapons use a fixed force of 3 instead of the scaled power. The first collider on the
    /// ray gets the force at the hit point if it has a rigidbody; otherwise DefaultHitPoint is
    /// pushed.
    /// </summary>
    private void PlayRagdoll(int weaponId, int weaponPower, Vector3 origin, Vector3 direction)
    {
        RagdollController.EnableRagdoll();

        var shootRay = new Ray(origin, direction);
        RaycastHit hitInfo;
        float force = Mathf.Clamp(weaponPower * HitForceFactor, 0, MaxForce);

        Dom.WeaponTemplate weaponTemplate = CoreModel.StaticGameData.ContainWeapon(weaponId) ? CoreModel.StaticGameData.GetWeapon(weaponId) : null;

        if (weaponTemplate != null && weaponTemplate.Slot == Dom.WeaponSlot.Melee)
        {
            force = 3f;
        }

        if (Physics.Raycast(shootRay, out hitInfo) && hitInfo.rigidbody != null)
        {
            hitInfo.rigidbody.AddForceAtPosition(shootRay.direction * force, hitInfo.point, ForeMode);
        }
        else
        {
            DefaultHitPoint.AddForce(shootRay.direction * force, ForeMode);
        }
    }

	/// <summary>
	/// Die already returned the weapon to the pool, so the weapon is only re-shown here if a new
	/// one was set in between.
	/// </summary>
	public void Respawn()
	{
		_isDead = false;
		if (_animator != null)
		{
			_animator.SetBool("IsDead", false);
		}
		RagdollController.DisableRagdoll();

		transform.localPosition = new Vector3(0f, -0.849777f, 0f);
		if (_currentWeapon != null)
		{
            _currentWeapon.gameObject.SetActive(true);
		}

        if (_medkitModel != null)
        {
            _medkitModel.SetActive(false);
        }
		// for fixing bug invisible on reset rigidbody
        if (gameObject.activeSelf)
        {
            StartCoroutine(FixInvisible());
        }
        if (_ligtmapLighter != null)
        {
            _ligtmapLighter.UpdateRenderList();
        }
	}

    /// <summary>
    /// Animates for one frame with culling disabled, then switches to CullUpdateTransforms.
    /// </summary>
    private IEnumerator FixInvisible()
    {
        if (_animator != null)
        {
            _animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            yield return null;
            _animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }
    }

	public void SetCrouching(bool crouch)
	{
		_isCrouching = crouch;
	}

	/// <summary>
	/// Only teams 0 and 1 are accepted. Material 0 gets the body texture and material 1 the legs
	/// texture. Any id other than 0 that gets past the checks, including a negative one other than
	/// the stored team, gets the team B textures.
	/// </summary>
	public void SetTeam(int teamId)
	{
		// for footQ3 models, only 2 team is supported
		if (teamId > 1)
		{
			throw new System.InvalidOperationException("team " + teamId + " not supported.");
		}
		if (_currentTeam == teamId)
		{
			return;
		}

		_currentTeam = teamId;

		_soldierRenderer.materials[0].mainTexture = teamId == 0 ? _teamABodyCamo : _teamBBodyCamo;
		_soldierRenderer.materials[1].mainTexture = teamId == 0 ? _teamALegsCamo : _teamBLegsCamo;
	}

	/// <summary>
	/// Picks a random clip and skips null entries; an empty list plays nothing.
	/// </summary>
	public void PlayDeathSound()
	{
        if (DeathSound.Count == 0)
        {
            return;
        }

		AudioClip deathSound = DeathSound[UnityEngine.Random.Range(0, DeathSound.Count)];

        if (deathSound != null)
        {
            PW_AudioSys.instance.Play(deathSound, transform, PW_AudioSys.instance.GetEffectsVolume(), 1, true, false, false);
        }
	}

	public void SetEnabled(bool enabled)
	{
		if (_sceneTitle != null)
		{
			_sceneTitle.Enabled = enabled;
		}
	}

	public void SetHealth(float health)
	{
		if (_sceneTitle != null)
		{
			_sceneTitle.SetHealth(health);
		}
	}

	public void SetAlly(bool isAlly)
	{
		if (_sceneTitle != null)
		{
			_sceneTitle.SetAlly(isAlly);
		}
	}

	/// <summary>
	/// Fetches and caches the SceneTitle, which the health, ally and enabled setters depend on.
	/// </summary>
	public void SetNameTitle(string name)
	{
		if (_sceneTitle == null)
		{
			_sceneTitle = GetComponent<SceneTitle>();
		}
		_sceneTitle.SetText(name);
	}

	public void SetBombIconInTitle(bool enabled)
	{
        if (_sceneTitle == null)
        {
            _sceneTitle = GetComponent<SceneTitle>();
        }
        _sceneTitle.HasBomb = enabled;
	}

    /// <summary>
    /// Clears the ragdoll and the Animator death flag on enable and on disable, but leaves the
    /// _isDead field unchanged.
    /// </summary>
    void OnEnable()
    {
        if (RagdollController != null)
        {
            RagdollController.DisableRagdoll();
        }
        if (_animator != null)
        {
            _animator.SetBool("IsDead", false);
        }
    }

    void OnDisable()
    {
        if (RagdollController != null)
        {
            RagdollController.DisableRagdoll();
        }
        if (_animator != null)
        {
            _animator.SetBool("IsDead", false);
        }
    }

    /// <summary>
    /// True hides the weapon, shows the in-hand bomb and starts a routine that calls this method
    /// again with false when the plant state nears its end. Calling with false directly does not
    /// stop that routine.
    /// </summary>
    public void PlantBombAnimate(bool isAnimate)
    {
        if (_currentWeapon != null)
        {
            _currentWeapon.gameObject.SetActive(!isAnimate);
        }
        if (_bombInHandInstance != null)
        {
            _bombInHandInstance.SetActive(isAnimate);
        }
        if (_animator != null)
        {
            _animator.SetBool("BombPlant", isAnimate);
        }
        if (isAnimate)
        {
            if (_plantBombCoroutine != null)
            {
                StopCoroutine(_plantBombCoroutine);
            }
            _plantBombCoroutine = StartCoroutine(PlantBombRoutine());
        }
    }

    /// <summary>
    /// Works like PlantBombAnimate but has no in-hand model; only the weapon is hidden.
    /// </summary>
    public void DiffuseBombAnimate(bool isAnimate)
    {
        if (_animator != null)
        {
            _animator.SetBool("BombDiffuse", isAnimate);
        }
        if (_currentWeapon != null)
        {
            _currentWeapon.gameObject.SetActive(!isAnimate);
        }
        if (isAnimate)
        {
            if (_diffuseBombCoroutine != null)
            {
                StopCoroutine(_diffuseBombCoroutine);
            }
            _diffuseBombCoroutine = StartCoroutine(DiffuseBombRoutine());
        }
    }

    private IEnumerator PlantBombRoutine()
    {
        // Waits on layer 5 until the Plant state reaches 0.95 normalized time.
        yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_animator, "Plant", 5, 0.95f));
        PlantBombAnimate(false);
    }

    private IEnumerator DiffuseBombRoutine()
    {
         yield return StartCoroutine(WaitAnimations.WaitForEndAnimationState(_animator, "Diffuse", 5, 0.95f));
         DiffuseBombAnimate(false);
    }

    /// <summary>
    /// Public entry point that forwards invincibility changes to the shader and customization
    /// effect.
    /// </summary>
    public void OnInvincibleStateChanged(bool state)
    {
        EnableInvincibleEffect(state);
    }

}
