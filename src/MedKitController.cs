/*
 * Controls medkit use during battle. It caches the profile's count for the equipped medkit and
 * refreshes it in Initial, in OnEnable and on every item update event. UseMedkit runs only when
 * CanUseMedkit passes. It then starts a MedKitEffect's reload and heal coroutines, spends one
 * medkit from the battle state and the profile item, plays the sound and notifies the UI. Initial
 * must run first because it supplies the fps and UI references. OnDisable stops the coroutines,
 * and OnEnable then drops the effect.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using ItemProfile = CaltaTix.Legion.Dom.ItemProfile;

public class MedKitController : LegionBehaviour {
  private MSPFps _mspFps;
  private PlayerUiMedkit _playerUiMedkit;

  private MedKitEffect _currentEffect;

  public AudioClip _useMedkitSound;

  /// <summary>
  /// Profile-side count of the current medkit item; it keeps its last value whenever the battle
  /// state has no medkit, because UpdateMedkitCount returns early.
  /// </summary>
  private ObscuredInt _medkitCountProfile;

  public void Initial(MSPFps fps, PlayerUiMedkit uiMedkit) {
    _mspFps = fps;
    _playerUiMedkit = uiMedkit;
    CoreModel.Quark.ItemUpdated += OnProfileUpdated;
    
    UpdateMedkitCount();
  }

  void OnDestroy() {
    CoreModel.Quark.ItemUpdated -= OnProfileUpdated;
  }

  void OnProfileUpdated(ItemProfile item) {
    UpdateMedkitCount();
  }

  void UpdateMedkitCount() {
    if( !CoreModel.PlayerBattleState.HasMedkit ) {
      return;
    }
    
    _medkitCountProfile = CoreModel.Profile.GetItemProfile( CoreModel.PlayerBattleState.CurrentMedkit.Id, WeaponSlot.Medkit ).Count;
  }

  /// <summary>
  /// Button availability needs a medkit equipped and both counts above zero; unlike CanUseMedkit it
  /// ignores reloading and full health.
  /// </summary>
  public bool CanUseButton() {
    return CoreModel.PlayerBattleState.MedkitCount > 0 && CoreModel.PlayerBattleState.HasMedkit && _medkitCountProfile > 0;
  }
  
  public bool CanUseMedkit() {
    return CoreModel.PlayerBattleState.MedkitCount > 0 && _medkitCountProfile > 0 && !IsReloading() && !CoreModel.PlayerBattleState.HealthIsMaximum();
  }

  public bool IsReloading() {
    if (_currentEffect == null) return false;
    return _currentEffect.IsReloading();
  }

  public int GetReloadTime() {
    if (_currentEffect == null) return 0;
    return _currentEffect.RelaodTime;
  }
  
  public float GetReloadProcent() {
    if (_currentEffect == null) return 0.0f;
    return _currentEffect.ReloadProcent;
  }

  public void UseMedkit() {
    if (!CanUseMedkit()) return;
    // Each use replaces the previous effect, so reload queries read only the newest one.
    _currentEffect = new MedKitEffect(_mspFps, this, CoreModel.PlayerBattleState, MedKitEffectType.HEALING);
    // The reload coroutine starts first so its first step sets the reload start time before the
    // heal coroutine's loop condition reads it.
    StartCoroutine(_currentEffect.ReloadingEnumerator());
    StartCoroutine(_currentEffect.UpdateEnumerator());

    CoreModel.PlayerBattleState.SpendMedkit(1);

    int curMedkitId = CoreModel.PlayerBattleState.CurrentKit.GetIdAt(WeaponSlot.Medkit);
    var curMedkit = CoreModel.Profile.GetItemProfile(curMedkitId, WeaponSlot.Medkit);
    if (curMedkit != null) {
      int medkitId = curMedkit.Id;
      CoreModel.Quark.SpendItem(medkitId);
    
      if (_useMedkitSound != null) {
        GetComponent<AudioSource>().PlayOneShot(_useMedkitSound, PW_AudioSys.instance.GetEffectsVolume() );
      }
      if (_playerUiMedkit != null) _playerUiMedkit.OnUseItem();
    }
    else {
      // By this point the battle-state medkit is already spent and the effect is already running.
      Debug.LogError("medkit is not found!");
    }
  }

  void OnDisable() {
    StopAllCoroutines();
  }

  private void Reset() {
    _currentEffect = null;
  }

  void OnEnable() {
    UpdateMedkitCount();
    // Clearing the effect makes IsReloading false and reload readouts zero, because OnDisable
    // stopped the coroutines mid-reload.
    Reset();
  }

  public void OnReloadCompleted() {
    if (_playerUiMedkit != null) _playerUiMedkit.OnReloadCompleted();
  }

  public bool IsPlayerCriticalState() {
    // Health of 50 or below counts as critical.
    return CoreModel.PlayerBattleState.Health <= 50;
  }
}
