/*
 * Manages the sight, muzzle and grip slots and the camouflage of a third-person weapon model. On
 * Awake it finds the child transform named by CUSTOMIZTION_ROOT and maps every holder beneath it
 * by slot. It then binds the three gadget wrappers to their holders and collects the materials
 * that can take camouflage. InstallGadget and the Remove methods swap the template in a wrapper,
 * whose setter rebuilds the visual, and report each change to the WeaponThirdPersonBehaviour on
 * the same object. Stat multipliers come back as the product of the installed templates' factors,
 * and InstallCamouflage retextures the collected materials.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using System;


public class WeaponCustomizationThirdPersonBehaviour : LegionBehaviour
{
    /// <summary>
    /// Maps each slot to all gadget templates of that slot. It stays empty until
    /// SetupGadgetsStorages runs on an install, so the factor getters return their default before
    /// the first install.
    /// </summary>
    Dictionary<GadgetSlot, List<GadgetTemplate>> _gadgetsDictionary = new Dictionary<GadgetSlot, List<GadgetTemplate>>();
    
    const string CUSTOMIZTION_ROOT = "Customization";

    WeaponTemplate _weapon;

    WeaponThirdPersonBehaviour _weaponThirdPersonBehaviour;

    public WeaponCustomizationThirdPersonGadget _aimGadget;
    public WeaponCustomizationThirdPersonGadget _barrelGadget;
    public WeaponCustomizationThirdPersonGadget _holderGadget;

    /// <summary>
    /// Holders found under the customization root, keyed by slot. Only one holder per slot is
    /// allowed, since Add throws on a repeated key.
    /// </summary>
    public Dictionary<GadgetSlot, WeaponCustomizationHolderBehaviour> _customizationHolders = new Dictionary<GadgetSlot, WeaponCustomizationHolderBehaviour>();

    /// <summary>
    /// Camouflage-capable materials keyed by renderer object name plus material index, filled once
    /// in Awake.
    /// </summary>
    private Dictionary<string, Material> Materials = new Dictionary<string, Material>();
    
    Transform _customizationHoldersRoot;

    void Awake()
    {
        // Holders must be collected before SetupGadgets, which reads them by slot. The weapon
        // behaviour is fetched first because the gadget wrappers keep a reference to it.
        _weaponThirdPersonBehaviour = GetComponent<WeaponThirdPersonBehaviour>();
        SetupHolders();
        SetupGadgets();
        GenerateMaterialList();
    }

    public float GetFireRateFromAllGadgets()
    {
        return GetFactorFromAllGadgets(GadgetFactorType.RateOfFire, 1f);
    }
    
    public float GetFirePowerFromAllGadgets()
    {
        return GetFactorFromAllGadgets(GadgetFactorType.FirePowerFactor, 1f);
    }
    
    public float GetAccuracyFromAllGadgets()
    {
        return GetFactorFromAllGadgets(GadgetFactorType.AccuracyFactor, 1f);
    }

    /// <summary>
    /// Multiplies the default by each wrapper's factor, and an empty or unassigned slot counts as
    /// 1. For example, sight 1.1, muzzle 0.9 and no grip give 1 × 1.1 × 0.9 = 0.99.
    /// </summary>
    float GetFactorFromAllGadgets(GadgetFactorType factorType, float defaultValue)
    {
        float factor = defaultValue;
        
        if (_gadgetsDictionary == null || _gadgetsDictionary.Count == 0)
        {
            return factor;
        }
        
        factor *= GetGadgetFactorValue(_aimGadget, factorType);
        factor *= GetGadgetFactorValue(_holderGadget, factorType);
        factor *= GetGadgetFactorValue(_barrelGadget, factorType);

        return factor;
    }

    float GetGadgetFactorValue(WeaponCustomizationThirdPersonGadget gadgetCustomization, GadgetFactorType factorType)
    {
        if (gadgetCustomization == null || gadgetCustomization.Gadget == null)
        {
            return 1f;
        }

        float value;
        
        switch (factorType)
        {
            case GadgetFactorType.AccuracyFactor:
                value = gadgetCustomization.Gadget.AccuracyFactor;
                break;
            case GadgetFactorType.FirePowerFactor:
                value = gadgetCustomization.Gadget.FirePowerFactor;
                break;
            case GadgetFactorType.RateOfFire:
                value = gadgetCustomization.Gadget.RateOfFireFactor;
                break;
            default:
                throw new Exception("Unsupported gadget factor type: " + factorType);
        }

        return value;
    }
    
    void SetupGadgets()
    {
        // Wrappers are bound only in the main menu or when third-person gadgets are enabled;
        // otherwise they keep no holder. The indexer throws if no holder was found for Sight,
        // Muzzle or Grip.
        if (Utilities.IsMainMenu() || CoreModel.GameSettings.UseThirdPersonGadgets)
        {
            _aimGadget.Setup(_weaponThirdPersonBehaviour, _customizationHolders[GadgetSlot.Sight]);
            _barrelGadget.Setup(_weaponThirdPersonBehaviour, _customizationHolders[GadgetSlot.Muzzle]);
            _holderGadget.Setup(_weaponThirdPersonBehaviour, _customizationHolders[GadgetSlot.Grip]);
        }
    }

    void SetupHolders()
    {
        FindCustomizationChild(transform);
        // Without a root, the holder map is left as it was.
        if (_customizationHoldersRoot == null)
        {
            return;
        }
        ClearRenders();
        SetupRendersRecurse(_customizationHoldersRoot);
    }

    void ClearRenders()
    {
        _customizationHolders.Clear();
    }

    /// <summary>
    /// Walks depth-first, so a child's descendants are registered before the child itself, and
    /// every level is scanned.
    /// </summary>
    void SetupRendersRecurse(Transform root)
    {
        foreach (Transform child in root)
        {
            SetupRendersRecurse(child);
            var holder = child.gameObject.GetComponent<WeaponCustomizationHolderBehaviour>();
            if (holder != null)
            {
                _customizationHolders.Add(holder.Slot, holder);
            }
        }
    }

    /// <summary>
    /// Checks the node itself first, then its direct children, then recurses into each child. A
    /// direct-child match ends that level, but a match inside a subtree lets the loop continue, so
    /// a later sibling's match replaces it.
    /// </summary>
    void FindCustomizationChild(Transform root)
    {
        if (root.name == CUSTOMIZTION_ROOT)
        {
            _customizationHoldersRoot = root;
            Debug.LogError(_customizationHoldersRoot);
            return;
        }

        foreach (Transform child in root)
        {
            if (child.name == CUSTOMIZTION_ROOT)
            {
                _customizationHoldersRoot = child;
                break;
            }
            
            FindCustomizationChild(child);
        }
    }

    /// <summary>
    /// Rebuilds the per-slot lists from the static gadget templates. Every GadgetSlot value gets a
    /// list, which may be empty, in the order the template collection enumerates.
    /// </summary>
    void SetupGadgetsStorages()
    {
        if (_gadgetsDictionary == null)
        {
            _gadgetsDictionary = new Dictionary<GadgetSlot, List<GadgetTemplate>>();
        }
        
        _gadgetsDictionary.Clear();

        var gadgets = CoreModel.StaticGameData.GadgetTemplates;

        if (gadgets == null)
        {
            throw new NullReferenceException("gadget list is null");
        }
        
        foreach (var keyValue in Enum.GetValues(typeof(GadgetSlot)))
        {
            var type = (GadgetSlot)keyValue;
            var list = new List<GadgetTemplate>();
            
            foreach (var kvp in gadgets)
            {
                if (kvp.Value.Slot == type)
                {
                    list.Add(kvp.Value);
                }
            }
            
            _gadgetsDictionary.Add(type, list);
        }
    }


    void GenerateMaterialList()
    {
        if (Materials == null)
        {
            Materials = new Dictionary<string, Material>();
        }
        
        var renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (var meshRenderer in renderers)
        {
            if (meshRenderer == null)
            {
                continue;
            }

            // Renderer.materials returns this renderer's own material instances, so later
            // camouflage changes stay on this weapon.
            for (var i = 0; i < meshRenderer.materials.Length; ++i)
            {
                var material = meshRenderer.materials[i];

                if (material == null)
                {
                    continue;
                }

                // Only materials with both camouflage properties and an assigned mask texture take
                // part.
                if (material.HasProperty("_CamoTex") && material.HasProperty("_CamoMask") && material.GetTexture("_CamoMask") != null)
                {
                    // A renderer on 'Body' whose second material qualifies gets the key 'Body_1'.
                    // Renderers that share a name and index keep only the first material.
                    var id = meshRenderer.gameObject.name + "_" + i;

                    if (!Materials.ContainsKey(id))
                    {
                        Materials.Add(id, material);
                    }
                }
            }
        }
    }
    


    /// <summary>
    /// Editor-only shortcuts: U clears all three slots, and I, O and P step to the next sight,
    /// muzzle or grip.
    /// </summary>
    void DebugCommans()
    {
        if (!Application.isEditor)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            RemoveGadgets();
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            InstallNextGadget(GadgetSlot.Sight);
        }
        
        if (Input.GetKeyDown(KeyCode.O))
        {
            InstallNextGadget(GadgetSlot.Muzzle);
        }
        
        if (Input.GetKeyDown(KeyCode.P))
        {
            InstallNextGadget(GadgetSlot.Grip);
        }
    }

    void InstallNextGadget(GadgetSlot type)
    {
        SetupGadgetsStorages();
        
        WeaponCustomizationThirdPersonGadget currentGadgetCustomization = null;
        
        
        switch (type)
        {
            case GadgetSlot.Sight:
                currentGadgetCustomization = _aimGadget;
                break;
            case GadgetSlot.Muzzle:
                currentGadgetCustomization = _barrelGadget;
                break;
            case GadgetSlot.Grip:
                currentGadgetCustomization = _holderGadget;
                break;
            case GadgetSlot.Cage:
                break;
        }
        
        var gadgets = _gadgetsDictionary[type];
        // IndexOf gives -1 when the slot is empty or its template is not in the list, so the step
        // lands on the first entry. Past the end it wraps, e.g. index 2 of 3 becomes 3 and then 0.
        var index = gadgets.IndexOf(currentGadgetCustomization.Gadget);
        
        index++;

        if (index >= gadgets.Count)
        {
            index = 0;
        }
        
        InstallGadget(_gadgetsDictionary[type][index]);
    }

    public void InstallCamouflage(CamouflageTemplate camouflage)
    {
        if (Materials == null)
        {
            return;
        }
        
        foreach (var pair in Materials)
        {
            if (pair.Value == null)
            {
                continue;
            }

            // A default camouflage gets the blank texture instead of its own.
            pair.Value.SetTexture("_CamoTex", camouflage.IsDefault ? ViewSettings.BlankTexture : camouflage.Texture);
        }
    }
    

    /// <summary>
    /// Rebuilds the slot lists, then removes the slot's current gadget and reports that removal. It
    /// assigns the new template, whose setter destroys the old instance and spawns the new one, and
    /// tells the weapon about the install last. A cage gadget only triggers RemoveCage and is
    /// stored in no wrapper.
    /// </summary>
    public void InstallGadget(GadgetTemplate gadget)
    {
        SetupGadgetsStorages();

        if (gadget == null)
        {
            throw new NullReferenceException("gadget is null for instal");
        }
        
        switch (gadget.Slot)
        {
            case GadgetSlot.Sight:
                RemoveAim();
                _aimGadget.Gadget = gadget;
                break;
            case GadgetSlot.Muzzle:
                RemoveBarrel();
                _barrelGadget.Gadget = gadget;
                break;
            case GadgetSlot.Grip:
                RemoveHolder();
                _holderGadget.Gadget = gadget;
                break;
            case GadgetSlot.Cage:
                RemoveCage();
                break;
        }

        OnGadgetInstold(_weaponThirdPersonBehaviour, gadget);
    }

    /// <summary>
    /// Clears sight, muzzle and grip; the cage slot is not touched.
    /// </summary>
    public void RemoveGadgets()
    {
        RemoveAim();
        RemoveBarrel();
        RemoveHolder();
    }

    void RemoveCage()
    {
    }

    /// <summary>
    /// Reads the template before clearing so the removal notice carries the old gadget. Assigning
    /// null makes the wrapper destroy its spawned instance.
    /// </summary>
    void RemoveHolder()
    {
        var gadget = _holderGadget.Gadget;
        _holderGadget.Gadget = null;
        if (gadget != null)
        {
            OnGadgetRemoved(_weaponThirdPersonBehaviour, gadget);
        }
    }

    /// <summary>
    /// Same capture-then-clear order as RemoveHolder, applied to the muzzle.
    /// </summary>
    void RemoveBarrel()
    {
        var gadget = _barrelGadget.Gadget;
        _barrelGadget.Gadget = null;
        if (gadget != null)
        {
            OnGadgetRemoved(_weaponThirdPersonBehaviour, gadget);
        }
    }

    void RemoveAim()
    {
        var gadget = _aimGadget.Gadget;
        _aimGadget.Gadget = null;
        if (gadget != null)
        {
            OnGadgetRemoved(_weaponThirdPersonBehaviour, gadget);
        }
    }

    /// <summary>
    /// The weapon parameter is not used; notices go to the behaviour cached in Awake.
    /// </summary>
    void OnGadgetInstold(WeaponThirdPersonBehaviour weapon, GadgetTemplate newGadget)
    {
        _weaponThirdPersonBehaviour.OnGadgetInstold(newGadget);
    }
    
    void OnGadgetRemoved(WeaponThirdPersonBehaviour weapon, GadgetTemplate newGadget)
    {
        _weaponThirdPersonBehaviour.OnGadgetRemoved(newGadget);
    }

    /// <summary>
    /// Only wrappers that hold a template are asked to optimize.
    /// </summary>
    public void OptimizeGadgets()
    {
        if (_holderGadget != null && _holderGadget.Gadget != null)
        {
            _holderGadget.OptimizeGadget();
        }

        if (_aimGadget != null && _aimGadget.Gadget != null)
        {
            _aimGadget.OptimizeGadget();
        }

        if (_barrelGadget != null && _barrelGadget.Gadget != null)
        {
            _barrelGadget.OptimizeGadget();
        }
    }

    enum GadgetFactorType
    {
        RateOfFire,
        FirePowerFactor,
        AccuracyFactor
    }
}
