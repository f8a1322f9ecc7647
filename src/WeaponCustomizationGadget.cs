/*
 * Manages one gadget slot on a weapon: Setup binds the weapon and the holder, and assigning Gadget
 * replaces the spawned gadget model. Installing destroys the previous instance and spawns the
 * template prefab at the holder, parented with unit local scale on the Player layer. It then
 * notifies both the holder and the gadget's own behaviour. Render and invincibility toggles are
 * forwarded to that behaviour when one exists.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;


[System.Serializable]
public class WeaponCustomizationGadget {

  #region Const Fields
  const string      CUSTOMIZATION_LAYER   = "Player";
  #endregion


  #region Private Fields
  private WeaponBehaviour               _weaponBehaviour       = null;
  private WeaponCustomizationHolderBehaviour _gadgetHolder     = null;
  private WeaponGadgetBehaviour         _gadgetBehaviour       = null;
  private GadgetTemplate                _gadget                = null;

  private GameObject          _gadgetInstance    = null;
  #endregion

  #region Public Properties
  public GadgetTemplate Gadget {
    get { return _gadget; }
    // Every assignment rebuilds the instance, even when the same template is assigned again; null
    // just removes it.
    set {
      _gadget             = value; 
      OnGadgetInstalled(_gadget);
    }
  }

  private GameObject GadgetInstance {
    get { return _gadgetInstance; }
    set { _gadgetInstance = value; }
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// Binding comes before assigning Gadget, since installs parent the prefab to the holder; a null
  /// holder throws here.
  /// </summary>
  public void Setup ( WeaponBehaviour weapon, WeaponCustomizationHolderBehaviour holder  ) {
    _weaponBehaviour    = weapon;
    _gadgetHolder       = holder;

    if ( _gadgetHolder == null) {
      throw new System.NullReferenceException("Gadget can istold on weapon" );
    }
  }

  public void SetupGadget ( WeaponBehaviour weapon, WeaponCustomizationHolderBehaviour holder, GadgetTemplate newGadget ) {
    Setup( weapon, holder );
    Gadget            = newGadget;
  }
 
  /// <summary>
  /// Tells the gadget behaviour it is being removed before destroying the object, then clears both
  /// references.
  /// </summary>
  public void RemoveGadgetInstance( ) {
    if ( GadgetInstance == null ) {
      return;
    }
    if ( _gadgetBehaviour != null ) {
      _gadgetBehaviour.OnGadgetRemoved ();
      _gadgetBehaviour  = null;
    }
    Object.Destroy( GadgetInstance.gameObject );
    GadgetInstance      = null;
  }
  #endregion

  #region Private Methods
  void OnGadgetInstalled(GadgetTemplate gadget)
  {
    RemoveGadgetInstance();

    // A null gadget leaves the slot empty and skips both notifications.
    if ( gadget == null ) {
      return;
    }

    GameObject prefab          = gadget.Prefab;

    if ( prefab != null ) {
      if ( _gadgetHolder == null ) {
        throw new System.NullReferenceException("Gadget holder is null!");
      }
      GadgetInstance          = GameObject.Instantiate( prefab, _gadgetHolder.transform.position, _gadgetHolder.transform.rotation) as GameObject;
      _gadgetBehaviour            = GadgetInstance.GetComponent<WeaponGadgetBehaviour>();
      if ( _gadgetBehaviour != null ) {
        _gadgetBehaviour.Setup( _weaponBehaviour.gameObject, _weaponBehaviour, gadget);
      }
      GadgetInstance.transform.SetParent( _gadgetHolder.transform);
      // SetParent keeps the world scale, so local scale is then forced to one to make the gadget
      // take the holder's scale.
      ResetScale();
      AssignCustomizationLayer( GadgetInstance.transform );
    }

    if ( _gadgetHolder != null) {
      _gadgetHolder.OnGadgetInstold ( gadget );
    }

    if ( _gadgetBehaviour != null) {
      _gadgetBehaviour.OnGadgetInstold ();
    }
  }

  void ResetScale() {
    GadgetInstance.transform.localScale         = Vector3.one;
  }

  /// <summary>
  /// Recurses over the whole hierarchy, root included, so every part of the gadget renders on the
  /// Player layer.
  /// </summary>
  void AssignCustomizationLayer( Transform root ) {
    root.gameObject.layer = LayerMask.NameToLayer( CUSTOMIZATION_LAYER );
    foreach( Transform child in root.transform) {
      child.gameObject.layer = LayerMask.NameToLayer( CUSTOMIZATION_LAYER );
      AssignCustomizationLayer( child );
    }
  }
  #endregion

  #region Public Methods
  public void StateRenders( bool state ) {
    if (_gadgetBehaviour != null ) {
      _gadgetBehaviour.StateRenders( state );
    }
  }
  public void EnableInvincibleEffect(bool state)
  {
    if (_gadgetBehaviour != null)
    {
      _gadgetBehaviour.EnableInvincibleEffect(state);
    }
  }
  #endregion
  #region Public Getters
  public Transform GetGadgetTransform() {
    return GadgetInstance != null ? GadgetInstance.transform : null;
  }

  public Transform GetGadgetHolderTransform( ) {
    if ( _gadgetHolder != null ) {
      return _gadgetHolder.transform;
    }
    return null;
  }

  /// <summary>
  /// Falls back to the holder while no gadget model is spawned.
  /// </summary>
  public Transform GetGadgetOrHolderTransform( ) {
    return GetGadgetTransform() ?? GetGadgetHolderTransform();
  }

  public WeaponBehaviour    GetCurrentWeapon() {
    return _weaponBehaviour;
  }
  public WeaponGadgetBehaviour GetCurrentGadgetBehaviour()
  {
    return _gadgetBehaviour;
  }
  #endregion
}
