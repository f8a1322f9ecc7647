/*
 * Finds weapon attachment points and swaps gadgets and camouflage on them. Awake searches the
 * hierarchy for children named by CUSTOMIZTION_ROOT and adds one entry to each of the four slot
 * lists per such root. It then collects the holder components below those roots and binds the nth
 * entry of a slot to the nth holder of that slot. Installing a gadget clears its slot and puts the
 * same template on every entry of it. Installs and removals are passed to view adjusters, the
 * WeaponBehaviour and, when present, the customization controller with a save flag, and saved or
 * supplied id lists replay through the same install path.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class WeaponCustomizationBehaviour : LegionBehaviour
{
    private const string CUSTOMIZTION_ROOT = "Customization";

    private WeaponTemplate _weapon;
    private WeaponProfile _weaponProfile;
    private WeaponBehaviour _weaponBehaviour;
    private WeaponCustomizationController _weaponCustomizationController;

    private List<MeshRenderer> _weaponRenderers;

    /// <summary>
    /// Holder components under the customization roots, in the depth-first order
    /// SetupRendersRecurse finds them; GatCustomizationHolder indexes into this order.
    /// </summary>
    private List<WeaponCustomizationHolderBehaviour> _customizationHolders = new List<WeaponCustomizationHolderBehaviour>();
    private List<Transform> _customizationHoldersRoot = new List<Transform>();
    /// <summary>
    /// Gadget templates from static game data grouped by slot, rebuilt by SetupGadgetsStorages.
    /// </summary>
    private Dictionary<GadgetSlot, List<GadgetTemplate>> _gadgetsDictionary = new Dictionary<GadgetSlot, List<GadgetTemplate>>();
    /// <summary>
    /// Adjusters anywhere under this object, notified of gadget installs, removals and zoom
    /// changes.
    /// </summary>
    private List<WeaponCustomizationViewAdjuster> _adjustersList = new List<WeaponCustomizationViewAdjuster>();

    /// <summary>
    /// AddCustomizationPoint appends entries to these lists; the entry at index n is bound to the
    /// nth holder of its slot, and all entries of a slot carry the same template.
    /// </summary>
    public List<WeaponCustomizationGadget> _aimGadget = new List<WeaponCustomizationGadget>();
    public List<WeaponCustomizationGadget> _barrelGadget = new List<WeaponCustomizationGadget>();
    public List<WeaponCustomizationGadget> _holderGadget = new List<WeaponCustomizationGadget>();
    public List<WeaponCustomizationGadget> _cageGadget = new List<WeaponCustomizationGadget>();

    /// <summary>
    /// This is a serializable plain class in a public field, so Unity creates the instance;
    /// SetupGadgets must give it the weapon before any camouflage is set.
    /// </summary>
    public WeaponCustomizationCamouflage _camouflage;

    [Header("Use this for place knife under customization point")]
    public Transform _changeWeapomRoot;
    /// <summary>
    /// Acted on only in the main menu, by ChangeCustomizationRoot.
    /// </summary>
    public bool _changeWeaponRootToZero;

    [Header("Customization positions")]
    public Vector3 _customizationWeaponRotation = Vector3.zero;
    public Vector3 _customizationWeaponPosition = Vector3.zero;
    public float _customizationBoundBoxFactor = 1f;

    /// <summary>
    /// The order matters: SetupHolders creates the slot entries and collects the holders, and
    /// SetupGadgets then binds them by index. The controller lookup stays null in scenes without
    /// one.
    /// </summary>
    void Awake()
    {
        _weaponCustomizationController = FindObjectOfType<WeaponCustomizationController>();
        _weaponBehaviour = GetComponent<WeaponBehaviour>();
        SetupHolders();
        SetupGadgets();
        ChangeCustomizationRoot();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        DebugCommans();
    }

    private void DebugCommans()
    {
        if (!Application.isEditor)
            return;
    }

    /// <summary>
    /// Cycles the slot to the next template of that slot, wrapping to the first. If the installed
    /// template is not in the list, IndexOf gives -1 and the first template is chosen; with three
    /// templates and the current one at index 2, the index becomes 3 and wraps to 0. The slot list
    /// needs at least one entry, since First throws on an empty list.
    /// </summary>
    private void InstallNextGadget(GadgetSlot type, bool save)
    {
        if (_gadgetsDictionary.Count == 0)
            SetupGadgetsStorages();

        WeaponCustomizationGadget aimGadget = null;
        switch (type)
        {
            case GadgetSlot.Sight:
                aimGadget = _aimGadget.First();
                break;
            case GadgetSlot.Muzzle:
                aimGadget = _barrelGadget.First();
                break;
            case GadgetSlot.Grip:
                aimGadget = _holderGadget.First();
                break;
            case GadgetSlot.Cage:
                aimGadget = _cageGadget.First();
                break;
        }

        List<GadgetTemplate> gadgets = _gadgetsDictionary[type];
        int currentIndex = gadgets.IndexOf(aimGadget.Gadget);
        currentIndex++;
        if (currentIndex >= gadgets.Count)
            currentIndex = 0;

        InstallGadget(_gadgetsDictionary[type][currentIndex], save);
    }

    public void InstallCamouflage(CamouflageTemplate camouflage, bool save)
    {
        _camouflage.Camouflage = camouflage;
        OnCamoInstalled(_weaponBehaviour, camouflage, save);
    }

    /// <summary>
    /// Rebuilds the slot dictionary on every call, then clears the slot with save false so the
    /// removal does not carry the caller's flag. Every entry of the slot then gets the new template
    /// with its 1-based holder index. The install notification afterwards carries the caller's save
    /// flag; a slot outside the four cases changes nothing but is still reported as installed.
    /// </summary>
    public void InstallGadget(GadgetTemplate gadget, bool save)
    {
        SetupGadgetsStorages();

        if (gadget == null)
            throw new System.NullReferenceException("gadget is null for instal");

        switch (gadget.Slot)
        {
            case GadgetSlot.Sight:
                {
                    RemoveAim(false);
                    int barrel = 1;
                    foreach (WeaponCustomizationGadget newGadget in _aimGadget)
                    {
                        newGadget.SetupGadget(_weaponBehaviour, GatCustomizationHolder(gadget.Slot, barrel), gadget);
                        barrel++;
                    }
                    break;
                }
            case GadgetSlot.Muzzle:
                {
                    RemoveBarrel(false);
                    int barrel = 1;
                    foreach (WeaponCustomizationGadget newGadget in _barrelGadget)
                    {
                        newGadget.SetupGadget(_weaponBehaviour, GatCustomizationHolder(gadget.Slot, barrel), gadget);
                        barrel++;
                    }
                    break;
                }
            case GadgetSlot.Grip:
                {
                    RemoveHolder(false);
                    int barrel = 1;
                    foreach (WeaponCustomizationGadget newGadget in _holderGadget)
                    {
                        newGadget.SetupGadget(_weaponBehaviour, GatCustomizationHolder(gadget.Slot, barrel), gadget);
                        barrel++;
                    }
                    break;
                }
            case GadgetSlot.Cage:
                {
                    RemoveCage(false);
                    int barrel = 1;
                    foreach (WeaponCustomizationGadget newGadget in _cageGadget)
                    {
                        newGadget.SetupGadget(_weaponBehaviour, GatCustomizationHolder(gadget.Slot, barrel), gadget);
                        barrel++;
                    }
                    break;
                }
        }

        OnGadgetInstalled(_weaponBehaviour, gadget, save);
    }

    /// <summary>
    /// Returns the barrel-th holder (1-based) among those with the given slot, in collection order,
    /// or null when none has that slot. barrel must not exceed the number of matching holders: with
    /// two Sight holders, barrel 3 makes the list indexer throw.
    /// </summary>
    public WeaponCustomizationHolderBehaviour GatCustomizationHolder(GadgetSlot slot, int barrel = 1)
    {
        bool contains = false;
        List<WeaponCustomizationHolderBehaviour> holders = new List<WeaponCustomizationHolderBehaviour>();
        foreach (WeaponCustomizationHolderBehaviour holder in _customizationHolders)
        {
            if (holder.Slot == slot)
            {
                holders.Add(holder);
                contains = true;
            }
        }
        if (contains)
        {
            return holders[barrel - 1];
        }

        return null;
    }

    public void RemoveGadgets()
    {
        // These removals report save true, whereas the removals inside the install and load paths
        // pass false.
        RemoveAim(true);
        RemoveBarrel(true);
        RemoveHolder(true);
        RemoveCage(true);
    }

    /// <summary>
    /// Reads the template from the first entry before clearing, since every entry of a slot holds
    /// the same one. A slot that is already empty clears silently with no notification.
    /// </summary>
    private void RemoveHolder(bool save)
    {
        GadgetTemplate newGadget = null;
        if (_holderGadget.Count > 0)
        {
            newGadget = _holderGadget.First().Gadget;
        }
        foreach (WeaponCustomizationGadget gadget in _holderGadget)
        {
            gadget.Gadget = null;
        }

        if (newGadget != null)
            OnGadgetRemoved(_weaponBehaviour, newGadget, save);
    }

    private void RemoveCage(bool save)
    {
        GadgetTemplate newGadget = null;
        if (_cageGadget.Count > 0)
        {
            newGadget = _cageGadget.First().Gadget;
        }
        foreach (WeaponCustomizationGadget gadget in _cageGadget)
        {
            gadget.Gadget = null;
        }

        if (newGadget != null)
            OnGadgetRemoved(_weaponBehaviour, newGadget, save);
    }

    private void RemoveBarrel(bool save)
    {
        GadgetTemplate newGadget = null;
        if (_barrelGadget.Count > 0)
        {
            newGadget = _barrelGadget.First().Gadget;
        }
        foreach (WeaponCustomizationGadget gadget in _barrelGadget)
        {
            gadget.Gadget = null;
        }

        if (newGadget != null)
            OnGadgetRemoved(_weaponBehaviour, newGadget, save);
    }

    private void RemoveAim(bool save)
    {
        GadgetTemplate newGadget = null;
        if (_aimGadget.Count > 0)
        {
            newGadget = _aimGadget.First().Gadget;
        }
        foreach (WeaponCustomizationGadget gadget in _aimGadget)
        {
            gadget.Gadget = null;
        }

        if (newGadget != null)
            OnGadgetRemoved(_weaponBehaviour, newGadget, save);
    }

    /// <summary>
    /// Stores the template and profile that LoadLastSavedCustomization needs; without loadGadgets
    /// the current attachments stay as they are.
    /// </summary>
    public void SetupWeapon(WeaponTemplate weapon, WeaponProfile weaponPforile, bool loadGadgets = true)
    {
        _weapon = weapon;
        _weaponProfile = weaponPforile;

        if(loadGadgets)
            LoadLastSavedCustomization();
    }

    /// <summary>
    /// Does nothing unless both a weapon and a profile were given through SetupWeapon. All four
    /// slots are cleared, then each equipped id is looked up, and ids with no template are skipped;
    /// every step passes save false. A camouflage id of 0 means the default camouflage, while a
    /// nonzero id with no template leaves the current camouflage in place.
    /// </summary>
    public void LoadLastSavedCustomization()
    {
        if (_weapon == null) return;

        if (_weaponProfile == null) return;

        RemoveAim(false);
        RemoveBarrel(false);
        RemoveHolder(false);
        RemoveCage(false);

        for (int i = 0; i < _weaponProfile.EquippedGatgets.Count; i++)
        {
            int gadgetId = _weaponProfile.EquippedGatgets[i];
            GadgetTemplate gadget = CoreModel.StaticGameData.GetGadget(gadgetId);
            if (gadget != null)
                InstallGadget(gadget, false);
        }

        if (_weaponProfile.Camouflage != 0)
        {
            CamouflageTemplate camouflage = CoreModel.StaticGameData.GetCamouflage(_weaponProfile.Camouflage);
            if (camouflage != null)
                InstallCamouflage(camouflage, false);
        }
        else
        {
            InstallCamouflage(CamouflageTemplate.Default, false);
        }
    }

    /// <summary>
    /// Replays a supplied id list the same way and needs only a weapon. Only the sight, muzzle and
    /// grip slots are cleared up front; any slot named in the list is replaced anyway by
    /// InstallGadget.
    /// </summary>
    public void LoadCustomGadgets(List<int> gadgets, int camoId)
    {
        if (_weapon == null)
        {
            Debug.LogError("Weapon is null!!!!");
            return;
        }

        RemoveAim(false);
        RemoveBarrel(false);
        RemoveHolder(false);

        foreach (int gadgetId in gadgets)
        {
            GadgetTemplate gadget = CoreModel.StaticGameData.GetGadget(gadgetId);
            if (gadget != null)
                InstallGadget(gadget, false);
        }

        if (camoId != 0)
        {
            CamouflageTemplate camouflage = CoreModel.StaticGameData.GetCamouflage(camoId);
            if (camouflage != null)
                InstallCamouflage(camouflage, false);
        }
        else
        {
            InstallCamouflage(CamouflageTemplate.Default, false);
        }


    }

    /// <summary>
    /// Depth-first search for roots. A matching transform is taken and not searched further.
    /// Otherwise children are scanned in order: non-matching children are searched recursively, and
    /// the first matching child is taken and ends the scan, so later siblings are not visited. Each
    /// root found adds one entry to every slot list, so two roots give each list two entries.
    /// </summary>
    private void FindCustomizationChild(Transform root)
    {
        if (root.name == CUSTOMIZTION_ROOT)
        {
            _customizationHoldersRoot.Add(root);
            AddCustomizationPoint();
        }
        else
        {
            foreach (Transform child in root)
            {
                if (child.name == CUSTOMIZTION_ROOT)
                {
                    _customizationHoldersRoot.Add(child);
                    AddCustomizationPoint();
                    break;
                }
                else
                {
                    FindCustomizationChild(child);
                }
            }
        }
    }

    /// <summary>
    /// Runs only when _changeWeaponRootToZero is set and the main menu is active. Without
    /// _changeWeapomRoot, each MeshRenderer below this object with no SkinnedMeshRenderer beside it
    /// is reparented under this object and given the configured local position and world rotation.
    /// With _changeWeapomRoot set, only that transform is moved this way.
    /// </summary>
    private void ChangeCustomizationRoot()
    {
        if (!_changeWeaponRootToZero) return;
        if (!Utilities.IsMainMenu()) return;

        if (_weaponRenderers == null)
            _weaponRenderers = new List<MeshRenderer>();

        // GetComponentsInChildren skips inactive objects by default and includes this object
        // itself.
        List<MeshRenderer> childrens = gameObject.GetComponentsInChildren<MeshRenderer>().ToList();
        foreach (MeshRenderer render in childrens)
        {
            SkinnedMeshRenderer meshRender = render.GetComponent<SkinnedMeshRenderer>();
            if (meshRender == null)
                _weaponRenderers.Add(render);
        }

        if (_changeWeapomRoot == null)
        {
            foreach (MeshRenderer render in _weaponRenderers)
            {
                render.transform.SetParent(transform);
                render.transform.localPosition = _customizationWeaponPosition;
                render.transform.rotation = Quaternion.Euler(_customizationWeaponRotation);
            }
        }
        else
        {
            _changeWeapomRoot.transform.SetParent(transform);
            _changeWeapomRoot.transform.localPosition = _customizationWeaponPosition;
            _changeWeapomRoot.transform.rotation = Quaternion.Euler(_customizationWeaponRotation);
        }
    }

    private void AddCustomizationPoint()
    {
        WeaponCustomizationGadget gadget = new WeaponCustomizationGadget();
        _aimGadget.Add(gadget);
        WeaponCustomizationGadget gadget1 = new WeaponCustomizationGadget();
        _barrelGadget.Add(gadget1);
        WeaponCustomizationGadget gadget2 = new WeaponCustomizationGadget();
        _holderGadget.Add(gadget2);
        WeaponCustomizationGadget gadget3 = new WeaponCustomizationGadget();
        _cageGadget.Add(gadget3);
    }

    /// <summary>
    /// Holders are collected only under the roots found here, and the adjuster list is replaced
    /// with every adjuster under this object.
    /// </summary>
    private void SetupHolders()
    {
        FindCustomizationChild(transform);
        if (_customizationHoldersRoot == null)
            throw new System.NullReferenceException("No customization holder, cant setup customization!! - _customizationHoldersRoot");

        ClearRendersAndAdjusterList();

        SetupVisualAbjustment();
        foreach (Transform root in _customizationHoldersRoot)
        {
            SetupRendersRecurse(root);
        }


    }

    /// <summary>
    /// Clears and refills the dictionary with one list per GadgetSlot value, which is empty when
    /// static data has no template for that slot, so lookups by a defined slot do not miss.
    /// Templates keep the order of the static data's values, which sets the cycling order of
    /// InstallNextGadget.
    /// </summary>
    private void SetupGadgetsStorages()
    {
        if (_gadgetsDictionary == null)
            _gadgetsDictionary = new Dictionary<GadgetSlot, List<GadgetTemplate>>();

        _gadgetsDictionary.Clear();

        List<GadgetTemplate> gadgets = CoreModel.StaticGameData.GadgetTemplates.Values.ToList();
        foreach (GadgetSlot enumValue in System.Enum.GetValues(typeof(GadgetSlot)))
        {
            List<GadgetTemplate> filteredGadgets = gadgets.Where(gadget => gadget.Slot == enumValue).ToList();
            _gadgetsDictionary.Add(enumValue, filteredGadgets);
        }
    }

    private void OnCamoInstalled(WeaponBehaviour weapon, CamouflageTemplate camouflage, bool saveGadget)
    {
    }

    /// <summary>
    /// The controller is told first, then the adjusters, then the weapon; removal below reverses
    /// this and tells the controller last.
    /// </summary>
    private void OnGadgetInstalled(WeaponBehaviour weapon, GadgetTemplate newGadget, bool saveGadget)
    {
        UpdateGadget(saveGadget);

        foreach (WeaponCustomizationViewAdjuster adjuster in _adjustersList)
        {
            adjuster.OnGadgetChange(newGadget);
        }

        _weaponBehaviour.OnGadgetInstalled(newGadget);
    }

    private void OnGadgetRemoved(WeaponBehaviour weapon, GadgetTemplate newGadget, bool saveGadget)
    {
        foreach (WeaponCustomizationViewAdjuster adjuster in _adjustersList)
        {
            adjuster.OnGadgetRemoved(newGadget);
        }

        _weaponBehaviour.OnGadgetRemoved(newGadget);

        UpdateGadget(saveGadget);
    }

    /// <summary>
    /// The controller is optional; without one the save flag goes nowhere.
    /// </summary>
    private void UpdateGadget(bool save)
    {
        if (_weaponCustomizationController != null)
        {
            _weaponCustomizationController.OnCustomizationGadgetChange(save);
        }
    }

    /// <summary>
    /// Must run after SetupHolders, since binding reads _customizationHolders by slot and 1-based
    /// index, and a slot with no holders binds null. This also gives the camouflage its weapon,
    /// which its setter requires.
    /// </summary>
    public void SetupGadgets()
    {
        int barrel = 1;
        foreach (WeaponCustomizationGadget gadget in _aimGadget)
        {
            gadget.Setup(_weaponBehaviour, GatCustomizationHolder(GadgetSlot.Sight, barrel));
            barrel++;
        }

        int barrel1 = 1;
        foreach (WeaponCustomizationGadget gadget in _barrelGadget)
        {
            gadget.Setup(_weaponBehaviour, GatCustomizationHolder(GadgetSlot.Muzzle, barrel1));
            barrel1++;
        }

        int barrel2 = 1;
        foreach (WeaponCustomizationGadget gadget in _holderGadget)
        {
            gadget.Setup(_weaponBehaviour, GatCustomizationHolder(GadgetSlot.Grip, barrel2));
            barrel2++;
        }

        int barrel3 = 1;
        foreach (WeaponCustomizationGadget gadget in _cageGadget)
        {
            gadget.Setup(_weaponBehaviour, GatCustomizationHolder(GadgetSlot.Cage, barrel3));
            barrel3++;
        }

        _camouflage.Setup(_weaponBehaviour);
    }

    private void ClearRendersAndAdjusterList()
    {
        _customizationHolders.Clear();
        _adjustersList.Clear();
    }

    private void SetupVisualAbjustment()
    {
        _adjustersList = gameObject.GetComponentsInChildren<WeaponCustomizationViewAdjuster>().ToList();
    }

    /// <summary>
    /// Checks every descendant but not the root itself. A child's descendants are added before the
    /// child, so nested holders come before their parents in _customizationHolders.
    /// </summary>
    private void SetupRendersRecurse(Transform root)
    {
        foreach (Transform child in root)
        {
            SetupRendersRecurse(child);

            WeaponCustomizationHolderBehaviour holder = child.gameObject.GetComponent<WeaponCustomizationHolderBehaviour>();
            if (holder != null)
                _customizationHolders.Add(holder);
        }
    }

    /// <summary>
    /// Toggles the renderers on every slot entry and passes the same flag to each adjuster as the
    /// zoom state.
    /// </summary>
    public void StateGadgetRenders(bool state)
    {
        foreach (WeaponCustomizationGadget gadget in _aimGadget)
        {
            if (gadget != null)
                gadget.StateRenders(state);
        }

        foreach (WeaponCustomizationGadget gadget in _barrelGadget)
        {
            if (gadget != null)
                gadget.StateRenders(state);
        }

        foreach (WeaponCustomizationGadget gadget in _holderGadget)
        {
            if (gadget != null)
                gadget.StateRenders(state);
        }

        foreach (WeaponCustomizationGadget gadget in _cageGadget)
        {
            if (gadget != null)
                gadget.StateRenders(state);
        }

        foreach (WeaponCustomizationViewAdjuster adjuster in _adjustersList)
        {
            adjuster.OnZoomStateChangerd(state);
        }
    }

    public void EnableInvincibleEffect(bool state)
    {
        foreach (WeaponCustomizationGadget gadget in _aimGadget)
        {
            if (gadget != null)
                gadget.EnableInvincibleEffect(state);
        }

        foreach (WeaponCustomizationGadget gadget in _barrelGadget)
        {
            if (gadget != null)
                gadget.EnableInvincibleEffect(state);
        }

        foreach (WeaponCustomizationGadget gadget in _holderGadget)
        {
            if (gadget != null)
                gadget.EnableInvincibleEffect(state);
        }

        foreach (WeaponCustomizationGadget gadget in _cageGadget)
        {
            if (gadget != null)
                gadget.EnableInvincibleEffect(state);
        }
    }

    /// <summary>
    /// Reads only the first sight entry, since all sight entries share one template. Returns null
    /// when there is no entry, no gadget transform or no aim sight component on it.
    /// </summary>
    public WeaponGadgetAimSight GetCurrentAimGadget()
    {
        if (_aimGadget != null && _aimGadget.Count > 0)
        {
            WeaponCustomizationGadget gadget = _aimGadget.First();

            if (gadget != null)
            {
                Transform trans = gadget.GetGadgetTransform();
                if (trans != null)
                {
                    return trans.GetComponent<WeaponGadgetAimSight>();
                }
            }
        }

        return null;
    }

    public float GetBoundBoxFactor()
    {
        return _customizationBoundBoxFactor;
    }

    public Vector3 GetWeaponPosition()
    {
        return _customizationWeaponPosition;
    }

    public Vector3 GetWeaponRotation()
    {
        return _customizationWeaponRotation;
    }

    public WeaponTemplate GetWeaponTemplate()
    {
        return _weapon;
    }
}
