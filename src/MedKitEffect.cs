/*
 * Carries out one medkit use as two coroutines started by MedKitController: a five-second reload
 * timer and a gradual heal. ReloadingEnumerator resets the timer fields, adds up frame time, then
 * clears the reloading flag and calls back the controller. UpdateEnumerator heals up to 80 points
 * at 80/6 per second and passes only whole-point steps to the battle state and the fps component.
 * Both coroutines share _reloadTimeStart, which the reload coroutine sets.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using CaltaTix.Legion;
using UnityEngine;

public class MedKitEffect {
  private const float _reloadTimeMax = 5.0f;
  private MSPFps _mspFps;
  private MedKitController _medkitController;
  private PlayerActionParameters _actionParametrs;
  public MedKitEffectType _effectType;
  private bool _isReloading;
  private ObscuredFloat _reloadTime;
  private ObscuredFloat _reloadTimeStart = 0;
  private int _healingMax = 80;
  private ObscuredFloat _healingSeconds = 6.0f;

  public MedKitEffect(MSPFps msp, MedKitController medkitController, PlayerActionParameters actionParameters, MedKitEffectType effect) {
    _mspFps = msp;
    _actionParametrs = actionParameters;
    _medkitController = medkitController;
    _effectType = effect;
  }

  public float ReloadProcent {
    get { 
      // Before the reload coroutine's first step the start time is zero, so progress reads as
      // full.
      if( (float)_reloadTimeStart == 0.0f ) return 1.0f;
      // Accumulated time scaled by one fifth of the reload length; 2.5 seconds in gives 0.5.
      return 0.2f * _reloadTime;
    }
  }

  public int RelaodTime {
    get { 
      // Remaining whole seconds, rounded up by truncating and adding one; 1.2 seconds elapsed
      // gives (int)3.8 + 1 = 4.
      return (int) ( _reloadTimeMax - ( Time.time - _reloadTimeStart ) ) + 1;
    }
  }

  public IEnumerator UpdateEnumerator() {
    float healed = 0.0f;
    float healSpeedPerSecond = _healingMax / (float) _healingSeconds;
    int healedTotal = 0;
    int rounded = 0;
    float lastTime = Time.time;
    while( _reloadTimeStart + _healingMax > Time.time ) {
      yield return null;

      // Healing follows real elapsed time, so the two yields per loop change only how often points
      // are applied, not the rate.
      healed = healed + healSpeedPerSecond * ( Time.time - lastTime );
      lastTime = Time.time;

      rounded = (int)healed;
      if( healedTotal < rounded ) {
        if( healed > _healingMax ) {
          healed = _healingMax;
        }
        
        // Only whole points are applied; if healed rises from 12.9 to 14.2 with 12 already
        // applied, 2 is sent.
        int diff = rounded - healedTotal;
        healedTotal = rounded;
        
        _actionParametrs.Healing( diff );
        _mspFps.OnHealingRecive( diff );
      }

      // Stops early at full health or death, or once the 80-point total is reached.
      if( _actionParametrs.HealthIsMaximum() || _mspFps.IsDead || healed >= _healingMax ) {
        yield break;
      }

      yield return null;
    }
  }

  public IEnumerator ReloadingEnumerator() {
    ResetReloadValues();
    while( _reloadTimeStart + _reloadTimeMax > Time.time ) {
      _reloadTime += Time.deltaTime;
      yield return null;
    }
    // The flag is cleared before the controller is notified, so CanUseMedkit allows a new use once
    // the UI hears of completion.
    ResetReloadValues(false);
    
    if( _medkitController != null ) {
      _medkitController.OnReloadCompleted();
    }
  }

  void ResetReloadValues(bool reloading = true) {
    _reloadTime = 0.0f;
    _reloadTimeStart = Time.time;
    _isReloading = reloading;
  }

  public bool IsReloading() {
    return _isReloading;
  }
}
