/*
 * Dresses a menu character. Setting Kit starts a coroutine that runs only in the main menu state:
 * it waits for the profile, picks the kit's primary weapon or the default primary template, and
 * once the view is loaded hands the weapon, its gadgets and its camouflage to
 * ThirdPersonController. Setting Helmet replaces any spawned helmet with a new instance under
 * _headTransform, collects its materials and clears their invulnerability factor. OnEnable applies
 * the stored kit again, since the Kit setter starts the coroutine only while the object is active.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class ThirdPersonCustomizationBehaviour : LegionBehaviour
{
	public int CharacterId = 2;
	public Transform CameraPivot;
	public Transform _cameraLook;
	public Transform _headTransform;

	private int _kit;
	private ThirdPersonController _thirdPersonController;
	private LegionStateMachine _stateMachine;
	private GameObject _helmetGameObject;
	private PersonalItemBehaviour _helmet;
	
	private List<Material> _materialList = new List<Material>();
	
	public int Kit
	{
		get
		{
			return _kit;
		}
		set
		{
			_kit = value;
			// Coroutines cannot run on an inactive object, so an inactive character only stores
			// the kit, and OnEnable applies it later.
			if (gameObject.activeSelf && gameObject.activeInHierarchy)
			{
				StartCoroutine(OnKitLoaded());
			}
		}
	}

	public PersonalItemBehaviour Helmet
	{
		get
		{
			return _helmet;
		}
		set
		{
			_helmet = value;
			OnHelmetPersonalChanged();
		}
	}
	
	
	void Awake()
	{
		_thirdPersonController = GetComponent<ThirdPersonController>();
		_stateMachine = FindObjectOfType<LegionStateMachine>();
	}
	
	void OnEnable()
	{
		SetKit(_kit);
	}

	public void SetKit(int kit)
		{
		Kit = kit;
	}

	private IEnumerator OnKitLoaded()
	{
		// Outside MAINMENU the coroutine exits; if no state machine was found, it carries on.
		if (_stateMachine != null && _stateMachine.GetCurrentState() != LegionState.MAINMENU)
		{
			yield break;
		}
		// waiting profile
		while (CoreModel.Profile == null)
		{
			yield return null;
		}

		var hasPrimaryWeapon = CoreModel.Profile.HaveKit(Kit) && CoreModel.Profile.GetKitAt(Kit).ContainsSlot(WeaponSlot.Primary);
		// Without the kit or its primary slot, the first primary template flagged IsDefault is
		// used; First throws if there is none.
		var weaponId = hasPrimaryWeapon ? CoreModel.Profile.GetKitAt(Kit).GetIdAt(WeaponSlot.Primary) : CoreModel.StaticGameData.WeaponTemplates.Values.First(template => template.Slot == WeaponSlot.Primary && template.IsDefault).Id; 
		
		var weaponTemplate = CoreModel.StaticGameData.GetWeapon(weaponId);
		if (weaponTemplate == null)
		{
			yield break;
		}
		var profileWeapon = CoreModel.Profile.GetWeapon(weaponTemplate.Id);
			
		var gadgets = profileWeapon.EquippedGatgets;
		// waiting sceleton initialized
		while (!IsViewLoaded)
		{
			yield return null;
		}
		_thirdPersonController.SetCurrentWeapon(weaponTemplate, gadgets.ToArray(), profileWeapon.Camouflage);
	}

	#region Public Character Equipment

	public void SetHelmet(int helmetId)
	{
		// Zero or negative Ids remove the current helmet.
		if (helmetId <= 0)
		{
			Helmet = null;
			return;
		}
		var data = ViewSettings.GetPersonalViewDataById(helmetId);
		if (data == null)
		{
			throw new System.NullReferenceException("cant load helmet: " + helmetId);
		}
		
		// Stores the prefab's component; OnHelmetPersonalChanged spawns a copy from it.
		Helmet = data.Prefab.GetComponent<PersonalItemBehaviour>();
	}

    public void EnableInvulnerabilityEffect(bool state)
    {
        foreach (var mat in _materialList)
        {
            if (mat != null)
            {
                // Sets _InvFactor to 1 or 0 on every collected helmet material.
                mat.SetFloat("_InvFactor", state ? 1 : 0);
            }
        }
    }

    

	private void GenerateMaterialList()
	{
		_materialList.Clear();
		var meshRenderers = _helmetGameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (var meshRenderer in meshRenderers)
		{
			if (meshRenderer == null)
			{
				continue;
			}
			// Renderer.materials returns per-renderer instances, so the factor set later affects
			// only this helmet.
			for (var i = 0; i < meshRenderer.materials.Length; i++)
			{
				var material = meshRenderer.materials[i];
				_materialList.Add(material);
			}
		}
	}

	private void OnHelmetPersonalChanged()
	{
		if (_helmetGameObject != null)
		{
			// The old helmet is destroyed before a new one is spawned, so at most one exists at a
			// time.
			Destroy(_helmetGameObject.gameObject);
			_helmetGameObject = null;
		}
		if (_helmet == null)
		{
			return;
		}
		_helmetGameObject = Instantiate(_helmet.gameObject,
			_headTransform.transform.position, _headTransform.transform.rotation) as GameObject;
		
		// Parenting and then resetting the local scale and position seats the helmet at the head
		// transform's origin at unit scale.
		_helmetGameObject.transform.parent = _headTransform.transform;
		_helmetGameObject.transform.localScale = Vector3.one;
		_helmetGameObject.transform.localPosition = Vector3.zero;
				
		GenerateMaterialList();

		EnableInvulnerabilityEffect(false);
	}
		
	
	#endregion
}
