/*
 * Flags a player who empties a full magazine faster than the weapon's fire rate allows. The
 * target's shoot, reload and weapon-change events drive it: the first shot starts a wall-clock
 * timer, reload or weapon change resets counters and recomputes the allowed period, and Update
 * advances frame time and samples ping while shots are counted. When the count reaches magazine
 * capacity inside the period and the ping-stretched elapsed time still fits, OnDetected fires and
 * the listeners are removed.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FastShootDetector : CheatDetectorBase, IDisposable
{
    /// <summary>
    /// The computed period is shortened by this fraction, a 3% allowance, before any comparison.
    /// </summary>
    private const float ERROR_PERIOD = 0.03f;
    private NetworkPlayer _targetPlayer;
    private float _periodTime;
    private float _currentTime;
    private DateTime _startDetectTime;
    private int _maxCountShootPerPeriod;
    private int _currentCountShootPerPeriod;
    private WeaponTemplate _currentWeaponTemplate = null;
    private List<float> _pingValuesPerPeriod = new List<float>();

    public FastShootDetector(NetworkPlayer localPlayer, NetworkPlayer checkedPlayer) : base(checkedPlayer, localPlayer)
    {
        _targetPlayer = IsLocalPlayer() ? localPlayer : checkedPlayer;
        AddEventListeners();

        // A remote, non-spectating target gets its weapon and period set at once instead of
        // waiting for its first weapon change.
        if (!_targetPlayer.NetworkView.isMine && (!_targetPlayer.IsSpectator))
            OnRespawn();
    }

    private void OnSomePlayerShoot(WeaponTemplate weaponTemplate, Vector3 direction, float spread, int count)
    {
        _currentCountShootPerPeriod++;

        //Стартуем таймер проверки когда первый валидный выстрел
        if (_currentCountShootPerPeriod == 1)
            _startDetectTime = DateTime.Now;

        Check();
    }

    private void OnSomePlayerReload()
    {
        ResetValues();
    }

    private void OnSomePlayerChangeWeapon(WeaponTemplate weaponTemplate)
    {
        ResetValues(weaponTemplate);
    }

    private void OnRespawn()
    {
        WeaponTemplate weaponTemplate = IsLocalPlayer() ? _targetPlayer.MspFps.CurrentWeapon.Template : _targetPlayer.ThirdPersonController.GetWeaponTemplate();

        if (weaponTemplate != null)
            ResetValues(weaponTemplate);
    }

    public override void Update()
    {
        // Time only advances after the first counted shot, and stops once detection has fired.
        if (IsDetected || _currentCountShootPerPeriod == 0) return;
        _currentTime += Time.deltaTime;

        if (_currentTime < _periodTime)
            _pingValuesPerPeriod.Add(GetPingInSecondsForTargetPlayer());
    }

    private void Check()
    {
        // All four must hold: frame time inside the period and above zero, at least a magazine's
        // worth of shots, and the ping-adjusted wall time still below the period.
        if (_currentTime < _periodTime && _currentTime > 0 && _currentCountShootPerPeriod >= _maxCountShootPerPeriod && CheckСonsideringPing())
        {
            OnDetected();
            RemoveEventListeners();
        }
    }

    private bool CheckСonsideringPing()
    {
        float pingInSecondTargetPlayer;

        if (_pingValuesPerPeriod.Count > 0)
            pingInSecondTargetPlayer = _pingValuesPerPeriod.Average();
        else
            pingInSecondTargetPlayer = GetPingInSecondsForTargetPlayer();

        float targetPlayerLag = (float)DateTime.Now.Subtract(_startDetectTime).TotalSeconds;
        float targetPlayerOffsetForTime = targetPlayerLag * pingInSecondTargetPlayer;
        float localPlayerOffsetForTime = IsLocalPlayer() ? 0.0f : targetPlayerLag * GetPingInSecondsForLocalPlayer();
        // The total is elapsed × (1 + target ping + local ping); e.g. 2.0 s elapsed with 0.05 s
        // pings gives 2.0 + 0.1 + 0.1 = 2.2 s, below a 2.813 s period, so the check passes; the
        // local term is zero when the target is local.
        float totalTimeOffsetWithError = targetPlayerOffsetForTime + localPlayerOffsetForTime + targetPlayerLag;

        return totalTimeOffsetWithError < _periodTime;
    }

    private float GetPingInSecondsForTargetPlayer()
    {
        return _targetPlayer.NetworkView.owner.GetPing() / 1000.0f;
    }

    private float GetPingInSecondsForLocalPlayer()
    {
        return Utilities.CurrentPlayer.NetworkView.owner.GetPing() / 1000.0f;
    }

    private void ResetValues(WeaponTemplate weaponTemplate = null)
    {
        // A null argument, as on reload, keeps the current weapon; with no weapon ever set, the
        // method returns and leaves the counters as they are.
        _currentWeaponTemplate = (weaponTemplate != null) ? weaponTemplate : _currentWeaponTemplate;
        if (_currentWeaponTemplate == null) return;
        _currentTime = 0.0f;
        // Capacity 30, rate of fire 0.1 and multiplier 1 give 29 × 0.1 = 2.9 s, less 3% (0.087),
        // so 2.813 s, and 30 shots are needed.
        _periodTime = ((int)_currentWeaponTemplate.MagazineCapacity - 1) * ((float)_currentWeaponTemplate.RateOfFire * GetFireRateFromAllGadgets());
        _periodTime -= _periodTime * ERROR_PERIOD;
        _currentCountShootPerPeriod = 0;
        _maxCountShootPerPeriod = (int)_currentWeaponTemplate.MagazineCapacity;
        _pingValuesPerPeriod.Clear();
    }

    private float GetFireRateFromAllGadgets()
    {
        // Only primary and secondary weapons take gadget fire-rate multipliers; any other slot
        // uses 1.
        if (_currentWeaponTemplate.Slot != WeaponSlot.Primary && _currentWeaponTemplate.Slot != WeaponSlot.Secondary)
            return 1.0f;

        float fireRateMultipyer = 1.0f;

        if (IsLocalPlayer())
            fireRateMultipyer = _targetPlayer.MspFps.ShooterBehaviour.GetFireRateFromAllGadgets();
        else
            fireRateMultipyer = _targetPlayer.ThirdPersonController.GetWeaponThirdPersonBehaviour().WeaponThirdPersonCustomization.GetFireRateFromAllGadgets();

        return fireRateMultipyer;
    }

    public void Dispose()
    {
        RemoveEventListeners();
    }

    private void AddEventListeners()
    {
        _targetPlayer.OnEventSomePlayerShoot += OnSomePlayerShoot;
        _targetPlayer.OnEventSomePlayerReload += OnSomePlayerReload;
        _targetPlayer.OnEventSomePlayerChangeWeapon += OnSomePlayerChangeWeapon;
    }

    private void RemoveEventListeners()
    {
        _targetPlayer.OnEventSomePlayerShoot -= OnSomePlayerShoot;
        _targetPlayer.OnEventSomePlayerReload -= OnSomePlayerReload;
        _targetPlayer.OnEventSomePlayerChangeWeapon -= OnSomePlayerChangeWeapon;
    }
}
