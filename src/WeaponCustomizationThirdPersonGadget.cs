/*
 * Wraps one weapon gadget slot, holding the installed template and keeping a spawned low-poly
 * instance under the slot's holder in step with it. Setup must bind the weapon and holder first.
 * After that, every assignment to Gadget destroys the previous instance and notifies its
 * WeaponGadgetBehaviour. For a non-null template it then instantiates the new prefab and notifies
 * the holder and the new behaviour.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;

[System.Serializable]
public class WeaponCustomizationThirdPersonGadget
{
    WeaponThirdPersonBehaviour _weaponBehaviour;
    WeaponCustomizationHolderBehaviour _gadgetHolder;
    WeaponGadgetBehaviour _gadgetBehaviour;

    GadgetTemplate _gadget;

    /// <summary>
    /// Every assignment rebuilds the instance, even with the same template or null.
    /// </summary>
    public GadgetTemplate Gadget
    {
        get { return _gadget; }
        set
        {
            _gadget = value;
            OnGadgetInstold(_gadget);
        }
    }

    GameObject _gadgetInstance;

    public void Setup(WeaponThirdPersonBehaviour weapon, WeaponCustomizationHolderBehaviour holder)
    {
        _weaponBehaviour = weapon;
        _gadgetHolder = holder;
        
        if (_gadgetHolder == null)
        {
            throw new System.NullReferenceException("Gadget can istold on weapon");
        }
    }

    public void RemoveGadgetInstance()
    {
        if (_gadgetInstance == null)
        {
            return;
        }

        if (_gadgetBehaviour != null)
        {
            _gadgetBehaviour.OnGadgetRemoved();
            _gadgetBehaviour = null;
        }

        Object.Destroy(_gadgetInstance.gameObject);
        _gadgetInstance = null;
    }

    void OnGadgetInstold(GadgetTemplate gadget)
    {
        RemoveGadgetInstance();
        
        if (gadget == null)
        {
            return;
        }

        var prefab = gadget.LoadLowpolyPrefab();

        if (prefab != null)
        {
            // Without a holder the method returns here, so neither the holder nor the behaviour is
            // notified.
            if (_gadgetHolder == null)
            {
                return;
            }
            
            // The instance is spawned at the holder's world pose, then parented, and then its
            // local scale is set to 1 so it takes the holder's scale.
            _gadgetInstance = Object.Instantiate(prefab, _gadgetHolder.transform.position, _gadgetHolder.transform.rotation) as GameObject;
            _gadgetBehaviour = _gadgetInstance.GetComponent<WeaponGadgetBehaviour>();

            if (_gadgetBehaviour != null)
            {
                _gadgetBehaviour.Setup(_weaponBehaviour.gameObject, null, gadget);
            }

            _gadgetInstance.transform.parent = _gadgetHolder.transform;
            
            ResetScale();
        }
        else
        {
            // A missing prefab still lets the holder hear of the install, though no behaviour
            // exists to notify.
            Debug.LogError("Gadget prefab is null! " + gadget.Name);
        }
        
        if (_gadgetHolder != null)
        {
            _gadgetHolder.OnGadgetInstold(gadget);
        }

        if (_gadgetBehaviour != null)
        {
            _gadgetBehaviour.OnGadgetInstold();
        }
    }


    public void OptimizeGadget()
    {
        if (_gadgetBehaviour != null)
        {
            _gadgetBehaviour.OptimizeGadget();
        }
    }

    void ResetScale()
    {
        _gadgetInstance.transform.localScale = Vector3.one;
    }

    public Transform GetGadgetTransform()
    {
        return _gadgetInstance != null ? _gadgetInstance.transform : null;
    }

    public Transform GetGadgetHolderTransform()
    {
        return _gadgetHolder.transform;
    }

    public Transform GetGadgetOrHolderTransform()
    {
        // Falls back to the holder when nothing is spawned.
        return GetGadgetTransform() ?? GetGadgetHolderTransform();
    }

    public WeaponThirdPersonBehaviour GetCurrentWeapon()
    {
        return _weaponBehaviour;
    }

    public WeaponGadgetBehaviour GetCurrentGadgetBehaviour()
    {
        return _gadgetBehaviour;
    }
}
