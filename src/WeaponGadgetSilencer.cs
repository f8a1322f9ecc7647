/*
 * Muzzle attachment that switches the weapon's muzzle effect to _newMuzzleEffecType when installed
 * and back to _lastMuzzleType when removed.
 */
using CaltaTix.Legion.Dom;

public class WeaponGadgetSilencer : WeaponGadgetBehaviour
{
  public WeaponMuzzleType _lastMuzzleType;
  public WeaponMuzzleType _newMuzzleEffecType = WeaponMuzzleType.Silenced;

  /// <summary>
  /// Looked up on every access rather than cached; null when no weapon is set.
  /// </summary>
  private WeaponShooterBehaviour _shooter
  {
    get
    {
      return (_weapon == null) ? (null) : (_weapon.GetComponent<WeaponShooterBehaviour>());
    }
  }

  private WeaponThirdPersonBehaviour _thirdPersonShooter
  {
    get
    {
      if (_weaponGameObject != null)
      {
        return _weaponGameObject.GetComponent<WeaponThirdPersonBehaviour>();
      }
      return null;
    }
  }

  public override void OnGadgetInstold()
  {
    base.OnGadgetInstold();
    // The first-person shooter takes priority; the third-person component is used only when the
    // weapon has no shooter.
    if (_shooter != null)
    {
      _shooter.SetCurrentMuzzleEffectType(_newMuzzleEffecType);
    }
    else if (_thirdPersonShooter != null)
    {
      _thirdPersonShooter.SetCurrentMuzzleEffectType(_newMuzzleEffecType);
    }
  }

  public override void OnGadgetRemoved()
  {
    base.OnGadgetRemoved();
    if (_shooter == null)
    {
      return;
    }
    _shooter.SetCurrentMuzzleEffectType(_lastMuzzleType);
  }
}
