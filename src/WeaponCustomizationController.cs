/*
 * Drives the weapon preview used for customization. Assigning an item picks a prefab for its slot,
 * spawns a copy under this object, then applies the player's owned gadgets or the template
 * defaults, and finally the preview pose. In the main menu, weapon prefabs load asynchronously
 * through a coroutine that shows the loading box and sets isLoading until the mesh is swapped in;
 * elsewhere they load at once. The spawned mesh is the shared state: the customization and shooter
 * behaviours are read from it on demand, and its bounds are summed from its renderers. The stat
 * getters multiply base item stats by the factors of the gadgets fitted to it, and gadget or
 * camouflage installs go through CoreModel and roll the preview back when refused.
 */
using System; // Requered for events
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;


/// <summary>
/// Single scene instance: Awake registers itself in _instance, holders reach it through
/// GetInstance, and the save controller finds it with GetComponent on the same object.
/// </summary>
public class WeaponCustomizationController : LegionBehaviour {

  #region Private data

  /// <summary>
  /// Item being previewed; it is written only through CurrentItem, so every change rebuilds the
  /// mesh.
  /// </summary>
  private IItem                                 _currentItem;
  private WeaponCustomizationWeaponTransformBehaviour  _weaponCustomizationWeaponTransform = null;

  private WeaponCustomizationBehaviour          _currentItemCustomizationBehaviour = null;
  private WeaponShooterBehaviour                _currentWeaponShooterBehaviour     = null;

  /// <summary>
  /// Spawned copy of the current prefab, owned by this controller: the WeaponMesh setter destroys
  /// it before replacing it.
  /// </summary>
  private GameObject                            _weaponMesh;
  /// <summary>
  /// Component-wise sum of the sizes of the mesh's MeshRenderer bounds, rebuilt by
  /// CalculateWeaponBounds.
  /// </summary>
  private Vector3                               _weaponBounds         = Vector3.zero;

  private MainMenuUiLoadingBoxBehaviour         _loadingBehaviour     = null;
  private MainMenuUiWeaponShopBehaviour         _shopBehaviour        = null;

  private static WeaponCustomizationController  _instance;

  /// <summary>
  /// True from the start of an asynchronous weapon load until the loaded mesh has been spawned.
  /// </summary>
  [HideInInspector]
  public bool                                   isLoading;

  /// <summary>
  /// Falls back to a scene search when Awake found no shop, and keeps the first non-null result.
  /// </summary>
  private MainMenuUiWeaponShopBehaviour     ShopBehaviour {
    get {
      if ( _shopBehaviour == null ) {
        _shopBehaviour  = FindObjectOfType<MainMenuUiWeaponShopBehaviour>();
      }
      return _shopBehaviour;
    }
  }

  public IItem CurrentItem {
    get {
      return _currentItem;
    }
    // Reassigning the same non-null item is ignored; any other assignment runs
    // OnCustomizationWeaponChange, which swaps the mesh and raises the change event.
    set {
      if (_currentItem == value && value != null)
      {
        return;
      }

      _currentItem = value;
      OnCustomizationWeaponChange(_currentItem);
    }
  }

  /// <summary>
  /// Looked up on the current mesh instance on every read, so it follows whichever mesh is spawned;
  /// null while no mesh exists. CurrentWeaponShooterBehaviour works the same way.
  /// </summary>
  public WeaponCustomizationBehaviour CurrentWeaponCustomizationBehaviour {
    get {
      if ( _weaponMesh == null ) {
        return null;
      }

      _currentItemCustomizationBehaviour = _weaponMesh.GetComponent<WeaponCustomizationBehaviour>( );
      return _currentItemCustomizationBehaviour;
    }
  }

  public WeaponShooterBehaviour CurrentWeaponShooterBehaviour {
    get {
      if ( _weaponMesh == null ) {
        return null;
      }

      _currentWeaponShooterBehaviour = _weaponMesh.GetComponent<WeaponShooterBehaviour>( );
      return _currentWeaponShooterBehaviour;
    }
  }

  public GameObject WeaponMesh {
    get {
      return _weaponMesh;
    }
    // Takes a prefab, not an instance: the old copy is destroyed and a new one is instantiated at
    // this object's position and rotation, then bounds and skinned-mesh processing run on it. The
    // getter returns the spawned copy, and assigning null only removes the current mesh.
    set {
      if ( _weaponMesh != null) {
        Destroy( _weaponMesh );
      }
      _weaponMesh = null;

      if ( value != null ) {
        _weaponMesh = Instantiate( value, _customizationRoot.position, _customizationRoot.rotation) as GameObject;
        UpdateWeaponMesh();
      }
    }
  }

  public Vector3 WeaponBounds {
    get {
      return _weaponBounds;
    }
    set {
      _weaponBounds = value;
    }
  }

  /// <summary>
  /// Spawn point for the preview mesh; it is this controller's own transform.
  /// </summary>
  Transform _customizationRoot {
    get {
      return transform;
    }
  }

  #endregion
  #region Events
  /// <summary>
  /// Raised at the end of every OnCustomizationWeaponChange. It starts with an empty handler so it
  /// can be invoked without a null check. In the asynchronous path it fires before the new mesh
  /// exists.
  /// </summary>
  public event Action             OnCustomizationWeaponChangeEvent     = () => {}; 

  #endregion
  #region Public Methods
  /// <summary>
  /// Returns the instance set in Awake, or searches the scene when that Awake has not run yet, so
  /// callers whose Awake runs first can still find it.
  /// </summary>
  public static WeaponCustomizationController GetInstance( ) {
    if ( _instance == null ) {
      _instance = FindObjectOfType<WeaponCustomizationController>();
    }
    return _instance;
  }
  #endregion
  #region Unity Methods
  /// <summary>
  /// Caches the loading box and shop once; ShopBehaviour retries the shop lookup later if it is
  /// missing here.
  /// </summary>
  void Awake( ) {
    _instance = this;
    _weaponCustomizationWeaponTransform = GetComponent< WeaponCustomizationWeaponTransformBehaviour>();
    _loadingBehaviour = FindObjectOfType< MainMenuUiLoadingBoxBehaviour>();
    _shopBehaviour    = FindObjectOfType< MainMenuUiWeaponShopBehaviour>();
  }

  void OnDestroy( ) {
    if ( IsCoreModelExists ) {
      CoreModel.DataUpdated -= OnProfileDataUpdated;
    }
  }
  #endregion

  #region Private Methods
  private void OnProfileDataUpdated( ) {}




  #endregion
  #region Public Methods

  public void SetWeapon( IItem item ) {
    CurrentItem = item;
  }



  /// <summary>
  /// Builds the weapons offered for the shop's selected slot, dropping templates of other slots,
  /// editor-only templates outside the editor and templates without a shop offer. The view-data
  /// check runs before the slot test, so any template lacking view data throws even if it belongs
  /// to another slot.
  /// </summary>
  private List<WeaponTemplate> GetAllowedWeaponList() {
    var filteredWeaponsList = new List<WeaponTemplate>();
    foreach ( var weapon in CoreModel.StaticGameData.WeaponTemplates.Values ) {
      var weaponViewSettings = ViewSettings.GetWeaponViewDataById(weapon.Id);
      if ( weaponViewSettings == null ) {
        throw new NullReferenceException( "No view Data for weapon: " + weapon.Id);
      }
      var selectdSlot = ShopBehaviour.GetSelectedWeaponSlot();
      if ( weapon.Slot == selectdSlot ) {
        if ( !Application.isEditor && weapon.IsOnlyInEditor ) {
          continue;
        }
        var weaponOffer = CoreModel.Shop.GetWeaponOffer( weapon.Id );
        if ( weaponOffer == null ) {
          continue;
        }
        filteredWeaponsList.Add( weapon );
      }
    }

    return filteredWeaponsList;
  }



  public void NextWeapon( ) {
  }

  public void PrevWeapon( ) {
  }

  /// <summary>
  /// Indexes into the list, so an index outside it throws ArgumentOutOfRangeException; a null entry
  /// is ignored by SetWeaponCustomization.
  /// </summary>
  public void SetWeapon( List<IItem> itemList, int weapon ) {
    IItem item        = itemList[weapon];
    SetWeaponCustomization( item);
  }

  /// <summary>
  /// Unlike assigning CurrentItem directly, null is dropped here and leaves the current preview
  /// untouched.
  /// </summary>
  public void SetWeaponCustomization(IItem item ) {
    if ( item == null ) {
      return;
    }
    CurrentItem = item;
  }

  /// <summary>
  /// Coroutine for main-menu weapon loads: it shows the loading box, hides the old mesh and polls
  /// the request once per frame. It then unloads unused assets and spawns the loaded prefab through
  /// WeaponMesh, which destroys the hidden old copy. The loading state is cleared before
  /// OnLoadCompleted applies gadgets and pose.
  /// </summary>
  private IEnumerator WaitingMeshLoad(ResourceRequest request, IItem item) {

    if ( _loadingBehaviour != null ) {
      _loadingBehaviour.StateLoading( true);
    }
    if ( WeaponMesh != null ) {
      WeaponMesh.gameObject.SetActive ( false );
    }
    isLoading = true;
    while (!request.isDone) {
      yield return null;
    }
    Resources.UnloadUnusedAssets();
    WeaponMesh = ( GameObject ) request.asset;
    // SetParent keeps the world pose, so the mesh stays at the controller's position and rotation
    // where it was spawned.
    WeaponMesh.transform.SetParent( this.transform );
    isLoading = false;
    if ( _loadingBehaviour != null ) {
      _loadingBehaviour.StateLoading( false);
    }
    if ( item != null) {
      OnLoadCompleted (item);
    }
  }

  /// <summary>
  /// Chooses the prefab by item. The default helmet and armor placeholders use the no_item
  /// resource; medkits, armor and helmets use their own view data; weapons load their hands prefab,
  /// asynchronously in the main menu and at once elsewhere.
  /// </summary>
  private void OnCustomizationWeaponChange( IItem newItem)
  {
    GameObject weaponPrefab = null;
    if ( newItem == EmptyItem.DefaultHelmet || newItem == EmptyItem.DefaultArmor ) {
      weaponPrefab = Resources.Load( "no_item") as GameObject;
    } else
    if ( newItem.GetSlot() == WeaponSlot.Medkit ) {
      weaponPrefab = ViewSettings.GetItemViewDataById( newItem.GetId() ).Prefab;
    } else if ( newItem.GetSlot() == WeaponSlot.Armor) {
      weaponPrefab = ViewSettings.GetArmorViewDataById( newItem.GetId() ).Prefab;
    } else if ( newItem.GetSlot() == WeaponSlot.Helmet) {
      weaponPrefab = ViewSettings.GetPersonalViewDataById( newItem.GetId() ).Prefab;
    } else if ( Utilities.IsMainMenu() ) {
      // This branch leaves weaponPrefab null, so the block below is skipped and WaitingMeshLoad
      // finishes the swap later.
      ResourceRequest request = ViewSettings.GetWeaponViewDataById( newItem.GetId() ).LoadHandlsPrefabAsync();
      StartCoroutine( WaitingMeshLoad(request, newItem ) );
    } else {
      weaponPrefab = ViewSettings.GetWeaponViewDataById( newItem.GetId() ).LoadHandlsPrefab();
    }

    if ( weaponPrefab != null ) {
      WeaponMesh = weaponPrefab;
      WeaponMesh.transform.SetParent( this.transform );
      OnLoadCompleted( newItem);
    }
    // Raised on both paths, even while a coroutine is still loading the mesh.
    OnCustomizationWeaponChangeEvent();
  }

  /// <summary>
  /// If the profile owns the item, its saved gadgets are applied from the WeaponProfile; otherwise
  /// non-medkit items get the template's default gadgets. Primary and secondary weapons also
  /// configure the shooter, with a null profile when the weapon is not owned. The pose is applied
  /// last, once mesh and gadgets exist.
  /// </summary>
  private void OnLoadCompleted( IItem newItem ) {
    WeaponProfile weaponProfile = null;
    if ( CoreModel.Profile.HaveWeapon(newItem.GetId() ) ) {
      weaponProfile = CoreModel.Profile.GetWeapon(  newItem.GetId() );
      if ( ( newItem.GetSlot() != WeaponSlot.Medkit ) && CurrentWeaponCustomizationBehaviour != null) {
        CurrentWeaponCustomizationBehaviour.SetupWeapon( newItem.GetWeaponTemplate() , weaponProfile, true);
      }
    } else 
    if ( ( newItem.GetSlot() != WeaponSlot.Medkit ) ) {
      LoadDefaultGadgets( newItem.GetWeaponTemplate() );
    }
    if ( newItem.GetSlot() == WeaponSlot.Primary || newItem.GetSlot() == WeaponSlot.Secondary ) {
      CurrentWeaponShooterBehaviour.SetupWeapon( newItem.GetWeaponTemplate() , weaponProfile);
    }

    SetCustomizationPose();
    _lastAsset = newItem;
  }

  /// <summary>
  /// Acts only in the main menu; a mesh without a WeaponCustomizationPose component on its root
  /// keeps its default pose.
  /// </summary>
  private void SetCustomizationPose()
  {
    if ( !CaltaTix.Legion.Utilities.IsMainMenu() ) {
      return;
    }
    var customizationPoseBehaviour = WeaponMesh.GetComponent< WeaponCustomizationPose>( );
    if ( customizationPoseBehaviour != null) {
      customizationPoseBehaviour.SetPose();
    }
  }

  /// <summary>
  /// Applies the template's included gadgets with no profile. The camouflage is the first included
  /// one, or 0 when the template lists none. SetupWeapon runs first with the template, then the
  /// gadget ids and camo are loaded onto it.
  /// </summary>
  private void LoadDefaultGadgets( WeaponTemplate weaponTemplate ) {
    if ( weaponTemplate == null) {
      return;
    }

    var gadgetIds         = weaponTemplate.IncludedGadgets;
    int defaultCamoId     = 0;
    if ( weaponTemplate.IncludedCamouflages.Count > 0 ) {
      defaultCamoId     = weaponTemplate.IncludedCamouflages.First();
    }
    CurrentWeaponCustomizationBehaviour.SetupWeapon( weaponTemplate, null, false);
    CurrentWeaponCustomizationBehaviour.LoadCustomGadgets( gadgetIds, defaultCamoId );
  }

  /// <summary>
  /// Gadget changes alter the mesh's renderers, so the summed bounds are rebuilt whatever
  /// saveGadget is.
  /// </summary>
  public void OnCustomizationGadgetChange( bool saveGadget ) {
    CalculateWeaponBounds( );

    if ( !saveGadget ) {
      return;
    }
  }

  /// <summary>
  /// Asks CoreModel to install the gadget on the current item. When it refuses, the preview reverts
  /// to the last saved customization so it matches the profile again.
  /// </summary>
  public bool TrySaveGadget(GadgetTemplate gadget) {
    var result = CoreModel.TryInstallGatget(CurrentItem.GetId(), gadget.Id);

    if (!result)
    {
      CurrentWeaponCustomizationBehaviour.LoadLastSavedCustomization();
    }
    return result;
  }

  /// <summary>
  /// Same pattern as TrySaveGadget, for camouflage.
  /// </summary>
  public bool TryInstallCamo( CamouflageTemplate camo)
  {
    var result = CoreModel.TryInstallCamouflage(CurrentItem.GetId(), camo.Id);

    if (!result)
    {
      CurrentWeaponCustomizationBehaviour.LoadLastSavedCustomization();
    }
    return result;
  }
 
  /// <summary>
  /// Runs after each mesh spawn: bounds first, then every descendant has its skinned renderers
  /// disabled and is moved to the Customization layer.
  /// </summary>
  private void UpdateWeaponMesh( ) {
    if ( WeaponMesh == null ) {
      return;
    }
    CalculateWeaponBounds( );
    RecurseHideSkinnedMeshes( WeaponMesh.transform );
  }

  /// <summary>
  /// Resets to zero first, so a missing mesh yields a zero vector and repeated calls do not
  /// accumulate.
  /// </summary>
  private void CalculateWeaponBounds( ) {
    WeaponBounds = Vector3.zero;
    if ( WeaponMesh  != null ) {
      RecurceWeaponBounds( WeaponMesh.transform );
    }
  }

  /// <summary>
  /// Depth-first over descendants only, so a MeshRenderer on the root itself is not counted. Sizes
  /// are added component-wise: renderers of size (0.5, 0.1, 0.2) and (0.3, 0.1, 0.1) give (0.8,
  /// 0.2, 0.3), not an enclosing box.
  /// </summary>
  private void RecurceWeaponBounds( Transform root ) {
    foreach(Transform child in root) {
      RecurceWeaponBounds( child );
      MeshRenderer rendereComponent = child.gameObject.GetComponent<MeshRenderer>();
      if ( rendereComponent != null) {
        WeaponBounds                = WeaponBounds + rendereComponent.bounds.size;
      }
    }
  }

  /// <summary>
  /// Also visits only descendants: the root keeps its layer, and any skinned renderer on it stays
  /// enabled.
  /// </summary>
  private void RecurseHideSkinnedMeshes( Transform root ) {
    foreach(Transform child in root) {
      RecurseHideSkinnedMeshes( child );
      SkinnedMeshRenderer rendereComponent = child.gameObject.GetComponent<SkinnedMeshRenderer>();
      if ( rendereComponent != null) {
        rendereComponent.enabled = false;
      }
      child.gameObject.layer = LayerMask.NameToLayer("Customization");
    }
  }

  #endregion
  #region Public Get Methods
  /// <summary>
  /// Multiplies the base rating by the DpsFactor of every filled gadget entry in the aim, barrel,
  /// holder and cage lists; empty entries are skipped. Example: rating 100 with factors 1.1 and 0.9
  /// gives 99. Without a customization behaviour, the base value is returned.
  /// </summary>
  public float GetWeaponDps(bool withGadgets = true) {
    if (CurrentItem == null) {
      return 0;
    }
    var dps = CurrentItem.GetDisplayRating();
    if ( withGadgets ) {
      if ( CurrentWeaponCustomizationBehaviour == null) {
        return dps;
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._aimGadget) {
        if ( gadget.Gadget != null ) {
          dps    *= gadget.Gadget.DpsFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._barrelGadget) {
        if ( gadget.Gadget != null ) {
          dps    *= gadget.Gadget.DpsFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._holderGadget) {
        if ( gadget.Gadget != null) {
          dps    *= gadget.Gadget.DpsFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._cageGadget) {
        if ( gadget.Gadget != null) {
          dps    *= gadget.Gadget.DpsFactor;
        }
      }
    }
    return dps;
  }

  /// <summary>
  /// Same multiplication with FirePowerFactor; displaySettings picks the display value over the raw
  /// power. Example: power 40 with aim 1.25 and cage 0.8 gives 40.
  /// </summary>
  public float GetDisplayFirepower(bool withGadgets = true, bool displaySettings = true) {
    if (CurrentItem == null) {
      return 0;
    }
    var power = displaySettings ? CurrentItem.GetDisplayPower() : CurrentItem.GetPower();
    if ( withGadgets ) {
      if ( CurrentWeaponCustomizationBehaviour == null) {
        return power;
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._aimGadget) {
        if ( gadget.Gadget != null ) {
          power  *= gadget.Gadget.FirePowerFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._barrelGadget) {
        if ( gadget.Gadget != null ) {
          power  *= gadget.Gadget.FirePowerFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._holderGadget) {
        if ( gadget.Gadget != null) {
          power  *= gadget.Gadget.FirePowerFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._cageGadget) {
        if ( gadget.Gadget != null) {
          power  *= gadget.Gadget.FirePowerFactor;
        }
      }
    }
    return power;
  }

  /// <summary>
  /// Same scheme with AccuracyFactor, starting from display or raw accuracy.
  /// </summary>
  public float GetDisplayAccuracy(bool withGadgets = true, bool displaySettings = true) {
    if (CurrentItem == null) {
      return 0;
    }
    var accuracy = displaySettings ? CurrentItem.GetDisplayAccuracy() : CurrentItem.GetAccuracy();
    if ( withGadgets ) {
      if ( CurrentWeaponCustomizationBehaviour == null) {
        return accuracy;
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._aimGadget) {
        if ( gadget.Gadget != null ) {
          accuracy *= gadget.Gadget.AccuracyFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._barrelGadget) {
        if ( gadget.Gadget != null ) {
          accuracy *= gadget.Gadget.AccuracyFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._holderGadget) {
        if ( gadget.Gadget != null) {
          accuracy *= gadget.Gadget.AccuracyFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._cageGadget) {
        if ( gadget.Gadget != null) {
          accuracy *= gadget.Gadget.AccuracyFactor;
        }
      }
    }
    return accuracy;
  }

  /// <summary>
  /// Divides raw accuracy by the product of every fitted gadget's AccuracyFactor, the inverse of
  /// GetDisplayAccuracy: accuracy 3 with factors 1.5 and 2 gives 3 / 3 = 1. Gadgets always count
  /// here.
  /// </summary>
  public float GetRealAccuracy()
  {
    if (CurrentItem == null) {
      return 0;
    }
    var accuracy = CurrentItem.GetAccuracy();

      if ( CurrentWeaponCustomizationBehaviour == null) {
      return accuracy;
      }
      var delimer = 1.0f;
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._aimGadget) {
        if ( gadget.Gadget != null ) {
        delimer *= gadget.Gadget.AccuracyFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._barrelGadget) {
        if ( gadget.Gadget != null ) {
        delimer *= gadget.Gadget.AccuracyFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._holderGadget) {
        if ( gadget.Gadget != null) {
        delimer *= gadget.Gadget.AccuracyFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._cageGadget) {
        if ( gadget.Gadget != null) {
        delimer *= gadget.Gadget.AccuracyFactor;
        }
      }

      return accuracy/delimer;
   }


  /// <summary>
  /// Same scheme with RateOfFireFactor.
  /// </summary>
  public float GetDisplayFireRate(bool withGadgets = true, bool displaySettings = true) {
    if (CurrentItem == null) {
      return 0;
    }
    var fireRate = displaySettings
      ? CurrentItem.GetDisplayRateOfFire()
      : CurrentItem.GetRateOfFire();
    if ( withGadgets ) {
      if ( CurrentWeaponCustomizationBehaviour == null) {
        return fireRate;
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._aimGadget) {
        if ( gadget.Gadget != null ) {
          fireRate    *= gadget.Gadget.RateOfFireFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._barrelGadget) {
        if ( gadget.Gadget != null ) {
          fireRate    *= gadget.Gadget.RateOfFireFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._holderGadget) {
        if ( gadget.Gadget != null) {
          fireRate    *= gadget.Gadget.RateOfFireFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._cageGadget) {
        if ( gadget.Gadget != null) {
          fireRate    *= gadget.Gadget.RateOfFireFactor;
        }
      }
    }
    return fireRate;
  }

  /// <summary>
  /// Treats the raw rate of fire as seconds per shot: the factors scale it, and 60 divided by the
  /// result gives shots per minute. Example: 0.1 gives 600 with no gadgets; with a 0.5 factor it
  /// becomes 0.05, so 1200.
  /// </summary>
  public float GetFireRatePerMinute(bool withGadgets = true) {
    if (CurrentItem == null) {
      return 0;
    }
    var rateOfFire = CurrentItem.GetRateOfFire();
    if ( withGadgets ) {
      if ( CurrentWeaponCustomizationBehaviour == null) {
        return 60 / rateOfFire;
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._aimGadget) {
        if ( gadget.Gadget != null ) {
          rateOfFire  *= gadget.Gadget.RateOfFireFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._barrelGadget) {
        if ( gadget.Gadget != null ) {
          rateOfFire  *= gadget.Gadget.RateOfFireFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._holderGadget) {
        if ( gadget.Gadget != null) {
          rateOfFire  *= gadget.Gadget.RateOfFireFactor;
        }
      }
      foreach (var gadget in CurrentWeaponCustomizationBehaviour._cageGadget) {
        if ( gadget.Gadget != null) {
          rateOfFire  *= gadget.Gadget.RateOfFireFactor;
        }
      }
    }
    return 60 / rateOfFire;
  }

  /// <summary>
  /// Customization mode flag, changed only through SetEnableCustomize.
  /// </summary>
  bool              isEnabled         = false;
  private IItem _lastAsset;
  public bool       IsCustomizeActive() {
    return isEnabled;
  }

  /// <summary>
  /// Acts only on a real change. Turning customization off destroys the preview mesh, while turning
  /// it on spawns nothing by itself.
  /// </summary>
  public void SetEnableCustomize( bool enable ) {
    if ( isEnabled == enable ) {
      return;
    }
    isEnabled = enable;

    if ( !isEnabled ) {
      WeaponMesh      = null;
    }
  }
  #endregion
}
