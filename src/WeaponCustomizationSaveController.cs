/*
 * Pushes the previewed weapon's gadgets to the player's profile on request. The request is ignored
 * outside the main menu unless SaveOnlyInMainMenu is off, and is otherwise dispatched by SaveType.
 * The server path reads the first aim, holder and barrel gadget from the controller on the same
 * object, and installs each one the profile owns but has not equipped.
 */
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class WeaponCustomizationSaveController : LegionBehaviour {

  #region Const Fields
  const string                          CUSTOMIZATION_WEAPON_KEY        = "CustomizationWeapon";
  const string                          CUSTOMIZATION_WEAPON_AIM_KEY    = "Aim";
  const string                          CUSTOMIZATION_WEAPON_HOLDER_KEY = "Holder";
  const string                          CUSTOMIZATION_WEAPON_BARREL_KEY = "Barrel";
  const string                          CUSTOMIZATION_WEAPON_CAGE_KEY   = "Cage";
  const string                          CUSTOMIZATION_WEAPON_CAMO_KEY   = "Camo";
  #endregion

  #region Inspector fields
  [Header ("Synchronization type")]    
  public WeaponCustomizationSaveType   SaveType;
  #endregion

  #region Private fields
  private WeaponCustomizationController _currentItemCustomizationController = null;
  #endregion

  #region Public Properties
  /// <summary>
  /// Looked up on this GameObject, so it resolves only when both controllers share a GameObject.
  /// </summary>
  public WeaponCustomizationController CurrentWeaponCustomizationController {
    get {
      if ( _currentItemCustomizationController == null ) {
        _currentItemCustomizationController = GetComponent<WeaponCustomizationController> ( );
      }
      return _currentItemCustomizationController;
    }
  }

  public bool SaveOnlyInMainMenu  = true;
  #endregion

  #region public Methods
  public void OnCustomizationSaveRequest() {
    if ( SaveOnlyInMainMenu && !Utilities.IsMainMenu() ) {
      return;
    }
    switch ( SaveType ) {
      case WeaponCustomizationSaveType.Localy:
        SaveLocaly();
        break;
      case WeaponCustomizationSaveType.Server:
        SynchronizaWithServer();
        break;
    }
  }
  #endregion

  #region Local Save Method
  void SaveLocaly() {
  }

  #endregion

  #region Server Save Method
  /// <summary>
  /// Medkits carry no gadgets and are skipped. Cage gadgets and camouflage are not sent on this
  /// path, and an empty slot list leaves its gadget null, which TryInstallGatget rejects.
  /// </summary>
  void SynchronizaWithServer( ) {
    IItem            item          = CurrentWeaponCustomizationController.CurrentItem;

    if ( item.GetSlot() == WeaponSlot.Medkit ) {
      return;
    }

    var weaponTemplate              = item.GetWeaponTemplate();

    var weaponCustomization   = CurrentWeaponCustomizationController.CurrentWeaponCustomizationBehaviour;

    GadgetTemplate           aimGadget = null;
    GadgetTemplate        holderGadget  = null;
    GadgetTemplate        barrelGadget  = null;

    if ( weaponCustomization._aimGadget.Count > 0 ) {
      aimGadget = weaponCustomization._aimGadget.First().Gadget;
    }

    if ( weaponCustomization._holderGadget.Count > 0 ) {
      holderGadget = weaponCustomization._holderGadget.First().Gadget;
    }

    if ( weaponCustomization._barrelGadget.Count > 0 ) {
      barrelGadget = weaponCustomization._barrelGadget.First().Gadget;
    }

    var weaponProfile = CoreModel.Profile.GetWeapon(weaponTemplate.Id);
    TryInstallGatget(weaponProfile, aimGadget);
    TryInstallGatget(weaponProfile, holderGadget);
    TryInstallGatget(weaponProfile, barrelGadget);
  }

  #endregion

  /// <summary>
  /// Returns false for a null or unowned gadget and true otherwise, including when the gadget is
  /// already equipped and nothing changes. An empty stub is not installed itself: the profile's
  /// gadget for that slot is looked up and installed instead.
  /// </summary>
  public bool TryInstallGatget( WeaponProfile weapon, GadgetTemplate gadget)
  {

    if (gadget == null)
    {
      return false;
    }

    if (!weapon.HaveGadget(gadget.Id))
    {
      return false;
    }

    var equippedGadgets = weapon.EquippedGatgets;

    if (!equippedGadgets.Contains(gadget.Id))
      {
        if ( gadget.IsEmptyStub ) {
          GadgetTemplate gadgetProifle;
          if ( weapon.TryGetGadget(gadget.Slot, CoreModel.StaticGameData,  out gadgetProifle ) ) {
            CoreModel.InstallGatget( gadgetProifle, weapon );
          }
        } else {
          CoreModel.InstallGatget( gadget, weapon );
        }
      }
    return true;
  }
}
