/*
 * Base for gadget mount points. Awake resolves the customization controller and throws if the
 * scene has none, and WeaponCustomizationGadget calls OnGadgetInstold after each non-null install.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;


public class WeaponCustomizationHolderBase : MonoBehaviour {
  #region Private Field
  private WeaponCustomizationController   _customizationController      = null;
  /// <summary>
  /// Gadget slot this mount point belongs to, set in the inspector.
  /// </summary>
  public GadgetSlot Slot;
  #endregion
  #region Private Methods
  private void UpdateHighlightState() {
  }
  #endregion

  #region Unity methods
  protected virtual void Awake () {
    _customizationController            = WeaponCustomizationController.GetInstance ();
    if ( _customizationController == null ) {
      throw new System.NullReferenceException ("Customization controller isnt Found for "+name);
    }
  }

  protected virtual void Start () {

  }
  
  protected virtual void Update () {
  }

  #endregion
  #region Public methods
  public void OnGadgetInstold( GadgetTemplate gadget ) {
    UpdateHighlightState();
  }
  #endregion
}
