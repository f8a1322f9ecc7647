using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Defines the <see cref="WeaponShooterBehaviour" />.
/// </summary>
public class WeaponShooterBehaviour : WeaponBehaviour
{
    /// <summary>
    /// Defines the _weaponAmmunitionBelt.
    /// </summary>
    private WeaponAmmunitionBelt _weaponAmmunitionBelt;

    /// <summary>
    /// Gets or sets the weapon count type.
    /// </summary>
    [Header("Double weapons or Single (Use for double pistols/etc)")]
    public WeaponCountType WeaponCountType;

    /// <summary>
    /// Defines the _projectileType.
    /// </summary>
    [Header("Projectile Type")] public WeaponProjectileType _projectileType;

    /// <summary>
    /// Defines the _projectile.
    /// </summary>
    public GameObject _projectile;

    /// <summary>
    /// Defines the _reloadType.
    /// </summary>
    [Header("Reload Type")] public WeaponReloadType _reloadType;

    /// <summary>
    /// Defines the _shootAction.
    /// </summary>
    [Header("Shoot action type (AUTO - Auto/ Bold action - for sniper rifles)")]
    public WeaponShootActionType _shootAction;

    /// <summary>
    /// Defines the _ammoFeedType.
    /// </summary>
    [Header("Ammo Feed")] public WeaponAmmoFeed _ammoFeedType = WeaponAmmoFeed.Ammo;

    /// <summary>
    /// Defines the _muzzleFlashes.
    /// </summary>
    [Header("Link to Muzzle Flash")] public List<WeaponMuzzleBehaviour> _muzzleFlashes;

    /// <summary>
    /// Defines the _shellEjecTransform.
    /// </summary>
    [Header("Shell Eject Position")] public List<Transform> _shellEjecTransform;

    /// <summary>
    /// Defines the _currentMuzzleType.
    /// </summary>
    private WeaponMuzzleType _currentMuzzleType;

    /// <summary>
    /// Defines the TracersPerShot.
    /// </summary>
    [Header("Visual effects")] public int TracersPerShot = 1;

    /// <summary>
    /// Defines the _bullet.
    /// </summary>
    private ObscuredInt _bullet;

    /// <summary>
    /// Defines the _clips.
    /// </summary>
    private ObscuredInt _clips;

    /// <summary>
    /// Defines the _aimingSecondsLeft.
    /// </summary>
    private float _aimingSecondsLeft;

    /// <summary>
    /// Defines the _firePowerFactor.
    /// </summary>
    [Header("Weapon factors")] private ObscuredFloat _firePowerFactor = 1f;

    /// <summary>
    /// Defines the _accuracyFactor.
    /// </summary>
    private ObscuredFloat _accuracyFactor = 1f;

    /// <summary>
    /// Defines the FireShake.
    /// </summary>
    public bool FireShake;

    /// <summary>
    /// Defines the _shellEjectParticles.
    /// </summary>
    private List<ParticleSystem> _shellEjectParticles = new List<ParticleSystem>();

    /// <summary>
    /// Defines the _tracerPerShot.
    /// </summary>
    private int _tracerPerShot;

    /// <summary>
    /// Defines the _currentBarrelPerShot.
    /// </summary>
    private int _currentBarrelPerShot;

    /// <summary>
    /// Gets or sets a value indicating whether CanIncrementAimingTime.
    /// </summary>
    public bool CanIncrementAimingTime { get; set; }

    /// <summary>
    /// The Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        foreach (WeaponMuzzleBehaviour muzzleB in _muzzleFlashes)
        {
            if (muzzleB != null)
            {
                muzzleB.Setup(this);
            }
        }

        _weaponAmmunitionBelt = GetComponent<WeaponAmmunitionBelt>();
    }
    
    private void Update()
    {
        if (!Utilities.IsMainMenu())
        {
            ResetWeaponPosition();
        }
    }

    /// <summary>
    /// The OnWeaponSetup.
    /// </summary>
    protected override void OnWeaponSetup()
    {
        // Particles from an earlier setup are destroyed first so repeated setups do not stack
        // extra shell emitters.
        foreach (ParticleSystem sysPart in _shellEjectParticles)
        {
            if (sysPart != null)
            {
                Destroy(sysPart.gameObject);
            }
        }

        _shellEjectParticles.Clear();

        foreach (Transform shellParent in _shellEjecTransform)
        {
            // Every eject point gets the same shell prefab; without a prefab no particle is added,
            // leaving the list shorter than the eject points.
            GameObject newParticle = WeaponViewData.ShellPrefab;
            if (newParticle != null)
            {
                GameObject particleGO = Instantiate(newParticle);
                particleGO.transform.SetParent(shellParent, false);
                particleGO.transform.localPosition = Vector3.zero;
                _shellEjectParticles.Add(particleGO.GetComponent<ParticleSystem>());
            }
        }
    }

    /// <summary>
    /// The OnGadgetInstalled.
    /// </summary>
    /// <param name="gadget">The gadget<see cref="GadgetTemplate"/>.</param>
    public override void OnGadgetInstalled(GadgetTemplate gadget)
    {
        base.OnGadgetInstalled(gadget);
        OnGadgetChanged();
    }

    /// <summary>
    /// The OnGadgetRemoved.
    /// </summary>
    /// <param name="gadget">The gadget<see cref="GadgetTemplate"/>.</param>
    public override void OnGadgetRemoved(GadgetTemplate gadget)
    {
        base.OnGadgetRemoved(gadget);
        OnGadgetChanged();
    }

    /// <summary>
    /// The OnGadgetChanged.
    /// </summary>
    public void OnGadgetChanged()
    {
        CalculateActualFactors();
    }

    /// <summary>
    /// The Reset.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        ResetAimingTime();
        // Refills without spending, so the reserve returns to its full per-life amount.
        ReloadWeaponAmmo(false);
        _tracerPerShot = 0;
    }

    /// <summary>
    /// The GetClipUpgrades.
    /// </summary>
    /// <returns>The <see cref="GadgetTemplate"/>.</returns>
    public GadgetTemplate GetClipUpgrades()
    {
        // Only the first cage gadget is treated as the magazine upgrade; any further ones are
        // ignored.
        if (_weaponCustomizationbehaviour != null && _weaponCustomizationbehaviour._cageGadget.Count > 0)
        {
            var clipGadget = _weaponCustomizationbehaviour._cageGadget.First();
            return clipGadget.Gadget;
        }
        return null;
    }

    /*AMMO*/
    /// <summary>
    /// The GetBulletPerClip.
    /// </summary>
    /// <returns>The <see cref="int"/>.</returns>
    public int GetBulletPerClip()
    {
        ObscuredInt clipCapacity = Template.MagazineCapacity;

        GadgetTemplate capacityGadget = GetClipUpgrades();

        if (capacityGadget != null)
        {
            float factorMultiply = capacityGadget.AmmoMultiply;
            // Capacity is rounded up, so a 30-round magazine with a 1.25 multiplier holds 38, not
            // 37.
            clipCapacity = (ObscuredInt)Mathf.CeilToInt((int)clipCapacity * factorMultiply);
        }

        return clipCapacity;
    }

    /// <summary>
    /// The GetClipsPerLife.
    /// </summary>
    /// <returns>The <see cref="int"/>.</returns>
    public int GetClipsPerLife()
    {
        // Despite the name this is a bullet count, not a magazine count: 4 magazines of 30 rounds
        // give 120 reserve bullets.
        return Template.TotalMagazineNumber * GetBulletPerClip();
    }

    /// <summary>
    /// The OnShootProcessIteration.
    /// </summary>
    /// <param name="hit">The hit<see cref="RaycastHit"/>.</param>
    /// <param name="VecSread">The VecSread<see cref="Vector3"/>.</param>
    /// <param name="spawnTracer">The spawnTracer<see cref="bool"/>.</param>
    public void OnShootProcessIteration(RaycastHit hit, Vector3 VecSread, bool spawnTracer = true)
    {
        _tracerPerShot++;

        // A tracer is spawned only on every TracersPerShot-th call; with 3, calls one and two only
        // count up and the third spawns. The counter is not reset while spawnTracer is false, so
        // the next allowed call spawns at once.
        if (_tracerPerShot < GetTracersPerShot())
        {
            return;
        }

        if (!spawnTracer)
        {
            return;
        }

        SpawnTracer(hit, VecSread);
        _tracerPerShot = 0;
    }

    /// <summary>
    /// The OnShootEvent.
    /// </summary>
    public void OnShootEvent()
    {
        /*reduce bullets from the client belt*/
        if (_weaponAmmunitionBelt != null)
        {
            // The belt gets the bullet count as it stands when this event runs.
            _weaponAmmunitionBelt.OnShoot((int)GetBulletCount());
        }

        switch (WeaponCountType)
        {
            // Double weapons alternate between barrel 0 and barrel 1 on each shot; this index
            // selects the muzzle, shell eject point and shoot trigger.
            case WeaponCountType.DOUBLE:
            {
                _currentBarrelPerShot++;
                if (_currentBarrelPerShot > 1)
                {
                    _currentBarrelPerShot = 0;
                }
                break;
            }
        }

        switch (_shootAction)
        {
            case WeaponShootActionType.BOLT_ACTION:
            {
                OnBoltActionEvent();
                break;
            }
        }

        SpawnShell();
    }

    /// <summary>
    /// The OnBoltActionEvent.
    /// </summary>
    private void OnBoltActionEvent()
    {
        if (AnimationRoot != null)
        {
            AnimationRoot.SetTrigger("BoltAction");
        }
    }


    /// <summary>
    /// The GetCurrentBarrelIndex.
    /// </summary>
    /// <returns>The <see cref="int"/>.</returns>
    public int GetCurrentBarrelIndex()
    {
        return _currentBarrelPerShot;
    }

    /// <summary>
    /// The GetFirePoint.
    /// </summary>
    /// <returns>The <see cref="GameObject"/>.</returns>
    public GameObject GetFirePoint()
    {
        return GetCurrentMuzzleEffect()._muzzleRoot;
    }

    /// <summary>
    /// The FireMuzzle.
    /// </summary>
    public void FireMuzzle()
    {
        WeaponMuzzle muzzle = GetCurrentMuzzleEffect();
        muzzle.FireMuzzle();
    }

    /// <summary>
    /// The SpawnTracer.
    /// </summary>
    /// <param name="hit">The hit<see cref="RaycastHit"/>.</param>
    /// <param name="spread">The spread<see cref="Vector3"/>.</param>
    public void SpawnTracer(RaycastHit hit, Vector3 spread)
    {
        if (!CoreModel.GameSettings.UseTracers)
        {
            return;
        }

        GameObject tracerPrefab = WeaponViewData.ProjectileTracer;

        if (tracerPrefab == null)
        {
            return;
        }

        //Get transform to spawn from
        GameObject origin = GetCurrentMuzzleEffect()._muzzleRoot;

        //If shotgun change fire point to default - For now.
        if (origin != null && GetCurrentMuzzleType() == WeaponMuzzleType.DEFAULT)
        {
            //Get pool
            FastPool tracerPool = FastPoolManager.GetPool(tracerPrefab, true);
            if (tracerPool == null)
            {
                return;
            }

            //Instantiate tracer
            GameObject tracer = tracerPool.FastInstantiate(origin.transform.position, origin.transform.rotation);

            //Compensate for direction spread. - From center of fire point
            if (hit.collider != null)
            {
                // When something was hit, aiming straight at the hit point replaces the spread
                // correction.
                tracer.transform.LookAt(hit.point);
            }
            else
            {
                // With no hit point the tracer is turned by the spread scaled back toward the
                // centre by the accuracy factor: spread 2 with factor 0.5 gives spreadInCenter -1,
                // so the tracer rotates by 3.
                Vector3 spreadInCenter = (spread * GetAccuracyGadgetsFactor()) - spread;
                tracer.transform.Rotate(spread.x - spreadInCenter.x, spread.y - spreadInCenter.y, spread.z - spreadInCenter.z);
            }

            //Setup
            var projectileTracer = tracer.GetComponent<ProjectileTracer>();
            projectileTracer.IsPlayerShooting = true;
            projectileTracer.PoolGameObject = tracerPrefab;
            projectileTracer.Reset();
            
        }
    }

    /// <summary>
    /// The SpawnShell.
    /// </summary>
    private void SpawnShell()
    {

        if (!CoreModel.GameSettings.UseWeaponShells)
        {
            return;
        }

        ParticleSystem particle = GetShellEjectParticle();
        if (particle == null)
        {
            return;
        }

        // The shell's start rotation follows the eject point's current world rotation, converted
        // to the radians the particle system expects.
        particle.startRotation3D = particle.transform.eulerAngles * Mathf.Deg2Rad;
        particle.Emit(1);
    }

    /*RELOAD*/
    /// <summary>
    /// The OnReloadStartEvent.
    /// </summary>
    public void OnReloadStartEvent()
    {
        if (_weaponAmmunitionBelt != null)
        {
            _weaponAmmunitionBelt.OnReloadStart();
        }
    }

    /// <summary>
    /// The OnReloadEndEvent.
    /// </summary>
    public void OnReloadEndEvent()
    {
        /*reduce ammunition belt*/
        if (_weaponAmmunitionBelt != null)
        {
            _weaponAmmunitionBelt.OnReload();
        }

        _tracerPerShot = 0;
    }

    /*ZOOM*/
    /// <summary>
    /// The OnAimCompleted.
    /// </summary>
    public void OnAimCompleted()
    {
        foreach (WeaponCustomizationGadget aimGadget in _weaponCustomizationbehaviour._aimGadget)
        {
            Transform gadgetGO = aimGadget.GetGadgetTransform();
            if (gadgetGO == null)
            {
                continue;
            }
            WeaponGadgetAimSight aimGadgetBehaviour = gadgetGO.GetComponent<WeaponGadgetAimSight>();
            aimGadgetBehaviour.OnZoomCompleted();
        }
    }

    /// <summary>
    /// The OnAimStart.
    /// </summary>
    public void OnAimStart()
    {
        foreach (WeaponCustomizationGadget aimGadget in _weaponCustomizationbehaviour._aimGadget)
        {
            Transform gadgetGO = aimGadget.GetGadgetTransform();
            if (gadgetGO == null)
            {
                continue;
            }
            WeaponGadgetAimSight aimGadgetBehaviour = gadgetGO.GetComponent<WeaponGadgetAimSight>();
            aimGadgetBehaviour.OnZoomStart();
        }
    }

    /// <summary>
    /// The OnAimEnd.
    /// </summary>
    public void OnAimEnd()
    {
        foreach (WeaponCustomizationGadget aimGadget in _weaponCustomizationbehaviour._aimGadget)
        {
            Transform gadgetGO = aimGadget.GetGadgetTransform();

            if (gadgetGO == null)
            {
                continue;
            }

            WeaponGadgetAimSight aimGadgetBehaviour = gadgetGO.GetComponent<WeaponGadgetAimSight>();
            aimGadgetBehaviour.OnZoomEnd();
        }
    }

    /// <summary>
    /// The ResetWeaponAmmo.
    /// </summary>
    public void ResetWeaponAmmo()
    {
        int magazine = GetBulletPerClip();
        int clip = GetClipsPerLife();

        SetBulletCount(magazine);
        SetClipCount(clip);
    }

    /// <summary>
    /// The ReloadWeaponAmmo.
    /// </summary>
    /// <param name="spendAmmo">The spendAmmo<see cref="bool"/>.</param>
    /// <param name="addAmmo">The addAmmo<see cref="int"/>.</param>
    public void ReloadWeaponAmmo(bool spendAmmo = true, int addAmmo = -1)
    {
        //Calculate bullets to allocate + excess remaining in magazine
        int lastAmmo = 0;
        // Only the Ammo feed type keeps the rounds left in the magazine; any other feed type
        // starts the reload from zero leftover.
        if (GetAmmoFeedType() == WeaponAmmoFeed.Ammo)
        {
            lastAmmo = (int)GetBulletCount();
        }

        // Reserve plus what is still in the magazine, so a partial magazine is not lost: 7 left in
        // the magazine with 60 in reserve gives 67 bullets to load. An explicit addAmmo replaces
        // the reserve count in this sum.
        int bulletsToLoad = (addAmmo == -1 ? (int)GetClipsCount() : addAmmo) + lastAmmo;

        /* normal reload */
        int toInsert = Mathf.Clamp(bulletsToLoad, 0, GetBulletPerClip());

        SetBulletCount(toInsert);

        int clipCapacity = GetClipsPerLife();

        if (spendAmmo)
        {
            // New reserve is reserve plus leftover minus what the full magazine took, capped by
            // what was available: reserve 60, leftover 7, magazine 30 gives 60 + 7 - 30 = 37. When
            // spendAmmo is false the reserve is refilled to the full per-life amount instead.
            clipCapacity = (int)GetClipsCount() + lastAmmo - Mathf.Clamp(GetBulletPerClip(), 0, bulletsToLoad);
        }

        SetClipCount(clipCapacity);
    }



    /// <summary>
    /// The GetCanDrawZoomState.
    /// </summary>
    /// <returns>The <see cref="bool"/>.</returns>
    public override bool GetCanDrawZoomState()
    {
        if (_shootAction == WeaponShootActionType.BOLT_ACTION && _stateController != null)
        {
            WeaponAnimationState currentState = _stateController.GetCurrentState();
            if (currentState != null)
            {
                // Zoom is blocked only while a bolt-action weapon is in its BoltAction animation
                // state.
                return (_stateController.GetCurrentState()._name != "BoltAction");
            }
        }

        return true;
    }

    /// <summary>
    /// The IsWeaponFullWithAmmoClip.
    /// </summary>
    /// <returns>The <see cref="bool"/>.</returns>
    public bool IsWeaponFullWithAmmoClip()
    {
        // True when the magazine is full, the reserve is empty, or (the same test written another
        // way) capacity minus reserve equals capacity, meaning reserve is zero.
        return
            GetBulletCount() >= GetBulletPerClip()
            || GetClipsCount() == 0
            || (GetBulletPerClip() - (int)GetClipsCount()) == GetBulletPerClip();
    }

    /// <summary>
    /// The IsWeaponFullClip.
    /// </summary>
    /// <returns>The <see cref="bool"/>.</returns>
    public bool IsWeaponFullClip()
    {
        return GetBulletCount() >= GetBulletPerClip();
    }

    /// <summary>
    /// The SetBulletCount.
    /// </summary>
    /// <param name="value">The value<see cref="int"/>.</param>
    public void SetBulletCount(int value)
    {
        if (value < 0)
        {
            throw new InvalidOperationException("bullet count cannot be lesser than zero");
        }
        _bullet = value;
    }

    /// <summary>
    /// The SetClipCount.
    /// </summary>
    /// <param name="value">The value<see cref="int"/>.</param>
    public void SetClipCount(int value)
    {
        if (value < 0)
        {
            throw new InvalidOperationException("magazine count cannot be lesser than zero");
        }
        _clips = value;
    }

    /// <summary>
    /// The GetBulletCount.
    /// </summary>
    /// <returns>The <see cref="ObscuredInt"/>.</returns>
    public ObscuredInt GetBulletCount()
    {
        return _bullet;
    }

    public void DecreaseBullets()
    {
        if (_bullet > 0)
        {
            _bullet--;
        }
    }

    /// <summary>
    /// The HaveAmmo.
    /// </summary>
    /// <returns>The <see cref="ObscuredInt"/>.</returns>
    public ObscuredInt HaveAmmo()
    {
        return _clips;
    }

    /// <summary>
    /// The GetClipsCount.
    /// </summary>
    /// <returns>The <see cref="ObscuredInt"/>.</returns>
    public ObscuredInt GetClipsCount()
    {
        return _clips;
    }

    /// <summary>
    /// The GetMuzzleBehaviour.
    /// </summary>
    /// <returns>The <see cref="List{WeaponMuzzleBehaviour}"/>.</returns>
    public List<WeaponMuzzleBehaviour> GetMuzzleBehaviour()
    {
        return _muzzleFlashes;
    }

    /// <summary>
    /// The GetCurrentMuzzleEffect.
    /// </summary>
    /// <returns>The <see cref="WeaponMuzzle"/>.</returns>
    public WeaponMuzzle GetCurrentMuzzleEffect()
    {
        // Throws if the barrel index is past the end of the muzzle list, so double weapons need
        // two entries here.
        return GetMuzzleBehaviour()[_currentBarrelPerShot].GetMuzzleEffect(_currentMuzzleType);
    }

    /// <summary>
    /// The GetShellEjectTransform.
    /// </summary>
    /// <returns>The <see cref="Transform"/>.</returns>
    public Transform GetShellEjectTransform()
    {
        return _shellEjecTransform[_currentBarrelPerShot];
    }

    /// <summary>
    /// The GetShellEjectParticle.
    /// </summary>
    /// <returns>The <see cref="ParticleSystem"/>.</returns>
    public ParticleSystem GetShellEjectParticle()
    {
        // Returns null rather than throwing when the current barrel has no shell particle, for
        // example when no shell prefab is set.
        return _currentBarrelPerShot < _shellEjectParticles.Count
            ? _shellEjectParticles[_currentBarrelPerShot]
            : null;
    }

    /// <summary>
    /// The GetCurrentMuzzleType.
    /// </summary>
    /// <returns>The <see cref="WeaponMuzzleType"/>.</returns>
    public WeaponMuzzleType GetCurrentMuzzleType()
    {
        return _currentMuzzleType;
    }

    /// <summary>
    /// The SetCurrentMuzzleEffectType.
    /// </summary>
    /// <param name="type">The type<see cref="WeaponMuzzleType"/>.</param>
    public void SetCurrentMuzzleEffectType(WeaponMuzzleType type)
    {
        _currentMuzzleType = type;
    }

    /// <summary>
    /// The GetZoomFov.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    [Obsolete]
    public float GetZoomFov()
    {
        float aimFov = 0f;
        if (WeaponCustomizationBehaviour != null
            && WeaponCustomizationBehaviour._aimGadget != null 
            && WeaponCustomizationBehaviour._aimGadget.Count > 0 
            && WeaponCustomizationBehaviour._aimGadget.First().GetCurrentGadgetBehaviour())
        {
            var aimSight = WeaponCustomizationBehaviour._aimGadget.First().GetCurrentGadgetBehaviour().GetComponent<WeaponGadgetAimSight>();
            if (aimSight != null)
            {
                aimFov = aimSight._zoomFactor;
            }
        }
       

        // A sight zoom of zero means none was found, so the template zoom is used.
        return aimFov == 0f ? Template.ZoomFov : aimFov;
    }

    /// <summary>
    /// The GetAimPosition.
    /// </summary>
    /// <returns>The <see cref="Vector3"/>.</returns>
    [Obsolete]
    public Vector3 GetAimPosition()
    {
        if(WeaponCustomizationBehaviour != null
         && WeaponCustomizationBehaviour._aimGadget != null
         && WeaponCustomizationBehaviour._aimGadget.Count > 0
         && WeaponCustomizationBehaviour._aimGadget.First().GetCurrentGadgetBehaviour())
        {
            var aimSight = WeaponCustomizationBehaviour._aimGadget.First().GetCurrentGadgetBehaviour().GetComponent<WeaponGadgetAimSight>();
            if (aimSight == null)
            {
                return WeaponViewData.AimPosition;
            }
                   

            foreach (var sightGadgetPosition in aimSight._gadgetReference.ViewSettings.WeaponGadgetAimPositions)
            {
                // Only an aim position entry whose weapon name matches this template is used; if
                // none matches, the default view aim position is returned.
                if (sightGadgetPosition._weaponName != Template.Name)
                {
                    continue;
                }

                return sightGadgetPosition._aimPosition;
            }
        }         

        return WeaponViewData.AimPosition;
    }

    /// <summary>
    /// The DecrementAimingTime.
    /// </summary>
    public void DecrementAimingTime()
    {
        // Despite the name this adds time, moving back toward the full AimingSeconds; the value
        // stays within zero and AimingSeconds.
        _aimingSecondsLeft = Mathf.Clamp(_aimingSecondsLeft + Time.deltaTime, 0.0f, Template.AimingSeconds);
    }

    /// <summary>
    /// The IncrementAimingTime.
    /// </summary>
    public void IncrementAimingTime()
    {
        if (!CanIncrementAimingTime)
        {
            return;
        }

        // Counts the remaining aim time down toward zero; it only runs after
        // CanIncrementAimingTime is set, and ResetAimingTime clears that flag again.
        _aimingSecondsLeft = Mathf.Clamp(_aimingSecondsLeft - Time.deltaTime, 0.0f, Template.AimingSeconds);
    }

    /// <summary>
    /// The IsAimedTime.
    /// </summary>
    /// <returns>The <see cref="bool"/>.</returns>
    public bool IsAimedTime()
    {
        // Aiming counts as complete once the remaining time reaches zero.
        return _aimingSecondsLeft <= 0f;
    }

    /// <summary>
    /// The ResetAimingTime.
    /// </summary>
    public void ResetAimingTime()
    {
        _aimingSecondsLeft = Template.AimingSeconds;
        CanIncrementAimingTime = false;
    }

    /// <summary>
    /// The GetAimingTime.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    public float GetAimingTime()
    {
        return _aimingSecondsLeft;
    }

    /// <summary>
    /// The GetAmmoFeedType.
    /// </summary>
    /// <returns>The <see cref="WeaponAmmoFeed"/>.</returns>
    public WeaponAmmoFeed GetAmmoFeedType()
    {
        return _ammoFeedType;
    }

    /// <summary>
    /// The GetTracersPerShot.
    /// </summary>
    /// <returns>The <see cref="int"/>.</returns>
    public int GetTracersPerShot()
    {
        return TracersPerShot;
    }

    /// <summary>
    /// The CalculateActualFactors.
    /// </summary>
    private void CalculateActualFactors()
    {
        // Cached here so the per-shot getters return stored values; they must be recalculated
        // whenever gadgets change.
        _accuracyFactor = GetAccuracyFromAllGadgets();
        _firePowerFactor = GetFirePowerFromAllGadgets();
    }

    /// <summary>
    /// The GetAccuracyFromAllGadgets.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    private float GetAccuracyFromAllGadgets()
    {
        // Factors from aim, holder and barrel gadgets multiply together: 0.9 and 0.8 give 0.72.
        // With no customization the neutral 1 is returned.
        float factor = 1f;

        WeaponCustomizationBehaviour customizationBehaviour = GetWeaponCustomizationBehaviour();

        if (customizationBehaviour == null)
        {
            return factor;
        }

        // Aim gadgets
        for (int index = 0; index < customizationBehaviour._aimGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._aimGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.AccuracyFactor;
        }

        // Holder gadgets
        for (int index = 0; index < customizationBehaviour._holderGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._holderGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.AccuracyFactor;
        }

        // Barrel gadgets
        for (int index = 0; index < customizationBehaviour._barrelGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._barrelGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.AccuracyFactor;
        }

        return factor;
    }

    /// <summary>
    /// The GetFirePowerFromAllGadgets.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    private float GetFirePowerFromAllGadgets()
    {
        float factor = 1f;

        WeaponCustomizationBehaviour customizationBehaviour = GetWeaponCustomizationBehaviour();

        if (customizationBehaviour == null)
        {
            return factor;
        }

        // Aim gadgets
        for (int index = 0; index < customizationBehaviour._aimGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._aimGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.FirePowerFactor;
        }

        // Holder gadgets
        for (int index = 0; index < customizationBehaviour._holderGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._holderGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.FirePowerFactor;
        }

        // Barrel gadgets
        for (int index = 0; index < customizationBehaviour._barrelGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._barrelGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.FirePowerFactor;
        }

        return factor;
    }

    /// <summary>
    /// The GetFireRateFromAllGadgets.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    public float GetFireRateFromAllGadgets()
    {
        // This one is recomputed on every call rather than cached.
        float factor = 1f;

        WeaponCustomizationBehaviour customizationBehaviour = GetWeaponCustomizationBehaviour();

        if (customizationBehaviour == null)
        {
            return factor;
        }

        // Aim gadgets
        for (int index = 0; index < customizationBehaviour._aimGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._aimGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.RateOfFireFactor;
        }

        // Holder gadgets
        for (int index = 0; index < customizationBehaviour._holderGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._holderGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.RateOfFireFactor;
        }

        // Barrel gadgets
        for (int index = 0; index < customizationBehaviour._barrelGadget.Count; index++)
        {
            WeaponCustomizationGadget gadget = customizationBehaviour._barrelGadget[index];

            if (gadget == null || gadget.Gadget == null)
            {
                continue;
            }

            factor *= gadget.Gadget.RateOfFireFactor;
        }

        return factor;
    }

    /// <summary>
    /// The GetAccuracyGadgetsFactor.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    public float GetAccuracyGadgetsFactor()
    {
        return _accuracyFactor;
    }

    /// <summary>
    /// The GetFirepowerFactor.
    /// </summary>
    /// <returns>The <see cref="float"/>.</returns>
    public float GetFirepowerFactor()
    {
        return _firePowerFactor;
    }

    /*ANIMATIONS*/
    /// <summary>
    /// The PlayShootAnimation.
    /// </summary>
    /// <param name="spacialAttack">The spacialAttack<see cref="bool"/>.</param>
    public override void PlayShootAnimation(bool spacialAttack = false)
    {
        var animationIndex = string.Empty;
        switch (WeaponCountType)
        {
            case WeaponCountType.DOUBLE:
                // Double weapons use per-barrel triggers such as Shoot0 and Shoot1; single weapons
                // use plain Shoot.
                animationIndex = GetCurrentBarrelIndex().ToString();
                break;
        }

        AnimationRoot.SetTrigger("Shoot" + animationIndex);
    }
}
