using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Defines the <see cref="WeaponThirdPersonBehaviour" />.
/// </summary>
public class WeaponThirdPersonBehaviour : LegionBehaviour
{
    /// <summary>
    /// Defines the _weaponReference.
    /// </summary>
    private WeaponTemplate _weaponReference;

    /// <summary>
    /// Defines the _muzzleFlash.
    /// </summary>
    [Header("Link to Muzzle Flash")] public WeaponMuzzleThirdPersonBehaviour _muzzleFlash;

    /// <summary>
    /// Defines the _currentMuzzleType.
    /// </summary>
    private WeaponMuzzleType _currentMuzzleType;

    /// <summary>
    /// Defines the _weaponThirdPersonCustomization.
    /// </summary>
    private WeaponCustomizationThirdPersonBehaviour _weaponThirdPersonCustomization;

    /// <summary>
    /// Gets or sets the WeaponThirdPersonCustomization.
    /// </summary>
    public WeaponCustomizationThirdPersonBehaviour WeaponThirdPersonCustomization
    {
        // Looked up lazily on first use and cached afterward.
        get { return (_weaponThirdPersonCustomization ?? (_weaponThirdPersonCustomization = GetComponent<WeaponCustomizationThirdPersonBehaviour>())); }
        set { _weaponThirdPersonCustomization = value; }
    }

    /// <summary>
    /// The SetupWeapon.
    /// </summary>
    /// <param name="weapon">The weapon<see cref="WeaponTemplate"/>.</param>
    public void SetupWeapon(WeaponTemplate weapon)
    {
        _weaponReference = weapon;
        // The muzzle flash must be assigned in the inspector, or this throws.
        _muzzleFlash.SetupThirdPersonWeapon(this);
    }

    /// <summary>
    /// The InstallCamouflage.
    /// </summary>
    /// <param name="camo">The camo<see cref="int"/>.</param>
    public void InstallCamouflage(int camo)
    {
        // The camouflage id is resolved through static game data before installation.
        var camoRef = CoreModel.StaticGameData.GetCamouflage(camo);
        WeaponThirdPersonCustomization.InstallCamouflage(camoRef);
    }

    /// <summary>
    /// The IntallGadgets.
    /// </summary>
    /// <param name="gadgets">The gadgets<see cref="int[]"/>.</param>
    public void IntallGadgets(int[] gadgets)
    {
        for (int i = 0; i < gadgets.Length; i++)
        {
            var gadget = gadgets[i];
            GadgetTemplate gadgetRef = CoreModel.StaticGameData.GetGadget(gadget);
            WeaponThirdPersonCustomization.InstallGadget(gadgetRef);
        }
    }

    public void OptimizeGadgets()
    {
        WeaponThirdPersonCustomization.OptimizeGadgets();
    }

    /// <summary>
    /// The GetFirePoint.
    /// </summary>
    /// <returns>The <see cref="Transform"/>.</returns>
    public Transform GetFirePoint()
    {
        return _muzzleFlash.transform;
    }

    /// <summary>
    /// The GetWeaponReference.
    /// </summary>
    /// <returns>The <see cref="WeaponTemplate"/>.</returns>
    public WeaponTemplate GetWeaponReference()
    {
        return _weaponReference;
    }

    /// <summary>
    /// The GetMuzzkeMuzzleThirdPersonBehaviour.
    /// </summary>
    /// <returns>The <see cref="WeaponMuzzleThirdPersonBehaviour"/>.</returns>
    public WeaponMuzzleThirdPersonBehaviour GetMuzzkeMuzzleThirdPersonBehaviour()
    {
        return _muzzleFlash;
    }

    /// <summary>
    /// The GetCurrentMuzzleEffect.
    /// </summary>
    /// <returns>The <see cref="WeaponMuzzle"/>.</returns>
    public WeaponMuzzle GetCurrentMuzzleEffect()
    {
        return _muzzleFlash.GetMuzzleEffect(_currentMuzzleType);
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


    /*GADGETS*/
    /// <summary>
    /// The OnGadgetInstold.
    /// </summary>
    /// <param name="newGadget">The newGadget<see cref="GadgetTemplate"/>.</param>
    public void OnGadgetInstold(GadgetTemplate newGadget)
    {
    }

    /// <summary>
    /// The OnGadgetRemoved.
    /// </summary>
    /// <param name="newGadget">The newGadget<see cref="GadgetTemplate"/>.</param>
    public void OnGadgetRemoved(GadgetTemplate newGadget)
    {
    }
}
