/*
 * Base first-person weapon: Awake collects every Renderer in its hierarchy and caches their
 * material instances, so camouflage and the invincibility effect reach all of them at once.
 * SetupWeapon binds a template and profile, moves the hierarchy to the Player layer, restores
 * scale and local position, and passes setup to an optional customization component before the
 * OnWeaponSetup hook. Renderers are shown or hidden as a block. Subclasses fill the empty virtual
 * hooks for shooting, gadgets and reset.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;

public class WeaponBehaviour : LegionBehaviour
{
    /// <summary>
    /// Local position restored by ResetWeaponPosition on every setup.
    /// </summary>
    public Vector3 _defaultWeaponFPSPosition;
    public Vector3 _SightHeightVector3;
    public const string WEAPON_LAYER = "Player";

    public WeaponProfile Profile { get; private set; }
    public WeaponTemplate Template { get; private set; }
    public WeaponViewSettings WeaponViewData { get; private set; }

    [HeaderAttribute("Enable zoom state")]
    public bool _enableZooming = true;

    /// <summary>
    /// Last value applied by StateRenders, so repeated calls with the same value do nothing.
    /// </summary>
    private bool _rendersState;

    private Dictionary<string, Material> Materials = new Dictionary<string, Material>();
    private List<Renderer> Renders = new List<Renderer>();

    [HeaderAttribute("Play relasx animation or not")]
    public bool _haveRelaxAnimations = false;

    private Animator _animationRoot;

    protected WeaponCustomizationBehaviour _weaponCustomizationbehaviour;
    protected WeaponCustomizationController _weaponCustomizationController;

    protected WeaponAnimationStateController _stateController;

    public GameObject Blood;
    public GameObject Sparkle;

    public GameObject WoodSfx;
    public GameObject WaterSfx;
    public GameObject GroundSfx;

    /// <summary>
    /// Searched scene-wide on first access, and again on every access while none exists.
    /// </summary>
    public WeaponCustomizationController WeaponCustomizationController
    {
        get
        {
            if (_weaponCustomizationController == null)
            {
                _weaponCustomizationController = FindObjectOfType<WeaponCustomizationController>();
            }

            return _weaponCustomizationController;
        }
    }

    public WeaponCustomizationBehaviour WeaponCustomizationBehaviour
    {
        get
        {
            if (_weaponCustomizationbehaviour == null)
            {
                _weaponCustomizationbehaviour = GetComponent<WeaponCustomizationBehaviour>();
            }

            return _weaponCustomizationbehaviour;
        }
    }

    /// <summary>
    /// The first Animator found on this object or any descendant.
    /// </summary>
    public Animator AnimationRoot
    {
        get
        {
            if (_animationRoot == null)
            {
                _animationRoot = transform.GetComponentInChildren<Animator>();
            }

            return _animationRoot;
        }
    }

    /// <summary>
    /// Renderers must be gathered before materials, since GenerateMaterialList reads Renders.
    /// </summary>
    protected virtual void Awake()
    {
        _stateController = GetComponent<WeaponAnimationStateController>();
        GenerateRendersList();
        GenerateMaterialList();
    }

    /// <summary>
    /// The root's own renderer comes first, then every descendant depth-first.
    /// </summary>
    private void GenerateRendersList()
    {
        if (Renders != null)
        {
            Renders.Clear();
        }
        else
        {
            Renders = new List<Renderer>();
        }

        Renderer r = transform.GetComponent<Renderer>();
        if (r != null)
        {
            Renders.Add(r);
        }

        FindRendersList(transform);
    }

    private void FindRendersList(Transform rootTransform)
    {
        foreach (Transform C in rootTransform)
        {
            Renderer r = C.gameObject.GetComponent<Renderer>();
            if (r != null)
            {
                Renders.Add(r);
            }

            FindRendersList(C);
        }
    }

    private void GenerateMaterialList()
    {
        if (Materials == null)
        {
            Materials = new Dictionary<string, Material>();
        }

        foreach (Renderer r in Renders)
        {
            if (r == null)
            {
                continue;
            }

            // Renderer.materials returns this renderer's own instances, so later texture changes
            // affect only this weapon.
            for (int i = 0; i < r.materials.Length; i++)
            {
                Material m = r.materials[i];

                if (m != null)
                {
                    // Keys are object name plus slot index, such as "Barrel_1"; a second object
                    // with the same name is skipped.
                    string key = r.gameObject.name + "_" + i;
                    if (!Materials.ContainsKey(key))
                    {
                        Materials.Add(key, m);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A default camo gets ViewSettings.BlankTexture; only materials collected in Awake are
    /// changed.
    /// </summary>
    public void SetCamouflage(CamouflageTemplate camo)
    {
        if (Materials == null)
        {
            return;
        }

        foreach (KeyValuePair<string, Material> pair in Materials)
        {
            if (pair.Value == null)
            {
                continue;
            }

            pair.Value.SetTexture("_CamoTex", camo.IsDefault ? ViewSettings.BlankTexture : camo.Texture);
        }
    }

    /// <summary>
    /// Template must be non-null. The missing-controller check runs after the layer, scale and
    /// position have already changed.
    /// </summary>
    public virtual void SetupWeapon(WeaponTemplate template, WeaponProfile weapon)
    {
        Profile = weapon;
        Template = template;
        WeaponViewData = ViewSettings.GetWeaponViewDataById(template.Id);

        AssignWeaponLayer(transform);

        ResetScale();
        ResetWeaponPosition();

        if (WeaponCustomizationController == null)
        {
            throw new System.NullReferenceException("No customization controller");
        }

        if (WeaponCustomizationBehaviour != null)
        {
            WeaponCustomizationBehaviour.SetupWeapon(Template, Profile, true);
        }

        OnWeaponSetup();
    }

    private void AssignWeaponLayer(Transform root)
    {
        // Every descendant goes to the Player layer by depth-first recursion.
        gameObject.layer = LayerMask.NameToLayer(WEAPON_LAYER);

        foreach (Transform children in root)
        {
            children.gameObject.layer = LayerMask.NameToLayer(WEAPON_LAYER);
            AssignWeaponLayer(children);
        }
    }

    public void ResetWeaponPosition()
    {
        transform.localPosition = _defaultWeaponFPSPosition;
    }

    private void ResetScale()
    {
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// True activates the animator's GameObject, false deactivates it.
    /// </summary>
    public void StateWeapon(bool hide = true)
    {
        AnimationRoot.gameObject.SetActive(hide);
    }

    /// <summary>
    /// Sets _InvFactor to 1 or 0 on every cached material, then forwards the state.
    /// </summary>
    public void EnableInvincibleEffect(bool state)
    {
        foreach (var material in Materials.Values)
        {
            if (material != null)
            {
                material.SetFloat("_InvFactor", state ? 1 : 0);
            }
        }

        // Forwards the effect to the customization behaviour when one is present.
        if (WeaponCustomizationBehaviour != null)
        {
            WeaponCustomizationBehaviour.EnableInvincibleEffect(state);
        }
    }

    public virtual void Reset()
    {
    }

    public virtual void OnGadgetInstalled(GadgetTemplate gadget)
    {
    }

    public virtual void OnGadgetRemoved(GadgetTemplate gadget)
    {
    }


    protected virtual void OnWeaponSetup()
    {
    }

    public WeaponCustomizationBehaviour GetWeaponCustomizationBehaviour()
    {
        return WeaponCustomizationBehaviour;
    }

    public bool GetEnableZooming()
    {
        return _enableZooming;
    }

    public virtual void PlayShootAnimation(bool speacialAttack = false)
    {
    }

    public virtual bool GetCanDrawZoomState()
    {
        return true;
    }

    /// <summary>
    /// Renderer state and gadget renderers are switched together.
    /// </summary>
    public virtual void StateRenders(bool state)
    {
        if (_rendersState == state)
        {
            return;
        }

        foreach (Renderer r in Renders)
        {
            r.enabled = state;
        }

        if (WeaponCustomizationBehaviour != null)
        {
            WeaponCustomizationBehaviour.StateGadgetRenders(state);
        }

        _rendersState = state;
    }
}
