/*
 * Keeps two weapon tables for the local player: every non-throwable weapon from the profile's
 * kits, instantiated once under _inventoryRoot and keyed by weapon id, and the weapons currently
 * wielded, keyed by slot. Awake fills the id table, and SetWeapon and RestoreProfileWeapons then
 * choose which of those instances occupy each slot, creating a missing one on demand. Lookups by
 * slot fall back through Primary, Secondary and Melee, while lookups by id throw for a weapon that
 * was never created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Gameplay;
using UnityEngine;
using CaltaTix.Legion.UI;

public class InventoryBehaviour : LegionBehaviour
{
    /// <summary>
    /// One instance per weapon id; entries are added only by CreateAndAddBehaviour, so callers
    /// check ContainsKey before creating.
    /// </summary>
    private Dictionary<int, WeaponBehaviour> _weaponsBehaviours = new Dictionary<int, WeaponBehaviour>();

    /// <summary>
    /// At most one weapon per slot; assigning a slot replaces its previous weapon.
    /// </summary>
    private Dictionary<WeaponSlot, WeaponBehaviour> _wieldedWeaponsBehaviours =
        new Dictionary<WeaponSlot, WeaponBehaviour>();

    public Transform _inventoryRoot;

    private void Awake()
    {
        IstantiateWeapons();
    }

    /// <summary>
    /// Walks every non-empty kit and creates an instance for each weapon id the profile owns. An id
    /// listed in several kits is created once: kits {1,2} and {2,3} yield instances 1, 2 and 3.
    /// </summary>
    private void IstantiateWeapons()
    {
        if (_weaponsBehaviours == null)
        {
            _weaponsBehaviours = new Dictionary<int, WeaponBehaviour>();
        }

        _weaponsBehaviours.Clear();

        for (int i = 0; i < CoreModel.Profile.KitList.Count; i++)
        {
            if (CoreModel.Profile.KitList[i].IsEmpty())
            {
                continue;
            }

            List<int> kitWeaponIds = CoreModel.Profile.GetKitAt(i).GetItems();
            for (int j = 0; j < kitWeaponIds.Count; j++)
            {
                var weaponId = kitWeaponIds[j];

                WeaponProfile profileWeapon = null;

                // Ids the profile does not own leave profileWeapon null and are skipped.
                if (CoreModel.Profile.HaveWeapon(weaponId))
                {
                    profileWeapon = CoreModel.Profile.GetWeapon(weaponId);
                }

                if (profileWeapon == null)
                {
                    continue;
                }

                bool contains = _weaponsBehaviours.ContainsKey(weaponId);

                if (!contains)
                {
                    CreateAndAddBehaviour(profileWeapon);
                }
            }
        }
    }

    /// <summary>
    /// Loads the weapon's hands prefab, instantiates it at the inventory root's pose, sets it up
    /// and registers it by template id. Throwables return early, so they never get an instance.
    /// </summary>
    private void CreateAndAddBehaviour(WeaponProfile weapon)
    {
        var id = weapon.Id;

        WeaponTemplate weaponTemplate = CoreModel.StaticGameData.GetWeapon(id);
        if (weaponTemplate.Slot == WeaponSlot.Throwable)
        {
            return;
        }

        WeaponViewSettings weaponViewData = ViewSettings.GetWeaponViewDataById(id);

        var handlsPrefab = weaponViewData.LoadHandlsPrefab();

        WeaponBehaviour newHandl = handlsPrefab.GetComponent<WeaponBehaviour>();

        GameObject weaponBehaviourGo = (GameObject) Instantiate(handlsPrefab, _inventoryRoot.transform.position,
            _inventoryRoot.transform.rotation);
        // Setting the parent keeps the world pose just applied, so the instance sits exactly at
        // the root.
        weaponBehaviourGo.transform.parent = _inventoryRoot.transform;

        WeaponBehaviour weaponBehaviourWeaponBehaviour = weaponBehaviourGo.GetComponent<WeaponBehaviour>();
        // SetupWeapon throws when the scene has no customization controller; the instance then
        // exists but is never registered.
        weaponBehaviourWeaponBehaviour.SetupWeapon(weaponTemplate, weapon);

        _weaponsBehaviours.Add(weaponTemplate.Id, weaponBehaviourWeaponBehaviour);

        Weapon3rdCache.CreateInstance(weaponTemplate.Id);
    }

    /// <summary>
    /// Returns a live view: later SetWeapon or RemoveWeapon calls change what a caller sees, and
    /// changing a slot during enumeration throws.
    /// </summary>
    public IEnumerable<WeaponBehaviour> GetWieldedWeapons()
    {
        return _wieldedWeaponsBehaviours.Values;
    }

    /// <summary>
    /// Affects every created instance, wielded or not.
    /// </summary>
    public void DisableWeapons()
    {
        foreach (KeyValuePair<int, WeaponBehaviour> pair in _weaponsBehaviours)
        {
            var weapon = pair.Value;
            if (weapon != null)
            {
                weapon.gameObject.SetActive(false);
            }
        }
    }

    public void ResetWeapons()
    {
        foreach (KeyValuePair<int, WeaponBehaviour> pair in _weaponsBehaviours)
        {
            var weapon = pair.Value;
            if (weapon != null)
            {
                weapon.Reset();
            }
        }
    }

    /// <summary>
    /// Priority is Primary, then Secondary, then Melee; any other slot is never returned, and an
    /// exception is thrown when all three are empty.
    /// </summary>
    public WeaponBehaviour GetAvailableWeaponBehaviour()
    {
        if (_wieldedWeaponsBehaviours.ContainsKey(WeaponSlot.Primary))
        {
            return _wieldedWeaponsBehaviours[WeaponSlot.Primary];
        }

        if (_wieldedWeaponsBehaviours.ContainsKey(WeaponSlot.Secondary))
        {
            return _wieldedWeaponsBehaviours[WeaponSlot.Secondary];
        }

        if (_wieldedWeaponsBehaviours.ContainsKey(WeaponSlot.Melee))
        {
            return _wieldedWeaponsBehaviours[WeaponSlot.Melee];
        }

        throw new Exception("No available weapons!");
    }

    /// <summary>
    /// An empty slot falls back to the priority pick, so asking for Secondary with only Primary
    /// wielded returns the Primary weapon.
    /// </summary>
    public WeaponBehaviour GetWeaponBehaviour(WeaponSlot slot)
    {
        if (!_wieldedWeaponsBehaviours.ContainsKey(slot))
        {
            return GetAvailableWeaponBehaviour();
        }

        return _wieldedWeaponsBehaviours[slot];
    }

    public WeaponBehaviour GetWeaponBehaviour(int weaponId)
    {
        if (!_weaponsBehaviours.ContainsKey(weaponId))
        {
            throw new InvalidOperationException(string.Format("No weapon found by id {0}. Weapon possibly has been never set.", weaponId));
        }
        return _weaponsBehaviours[weaponId];
    }

    public bool HasWeapon(WeaponSlot slot)
    {
        return _wieldedWeaponsBehaviours.ContainsKey(slot);
    }

    public bool HasWeaponBehaviour(int weaponId)
    {
        return _weaponsBehaviours.ContainsKey(weaponId);
    }

    public void SetWeapon(WeaponTemplate template)
    {
        SetWeapon(template, null);
    }

    /// <summary>
    /// The id comes from the template, else the profile. A missing instance is created from the
    /// profile first; SetupWeapon then applies the given template and profile over the static-data
    /// template used at creation.
    /// </summary>
    public void SetWeapon(WeaponTemplate template, WeaponProfile profile)
    {
        int id = -1;

        if (template != null)
        {
            id = template.Id;
        }
        else if (profile != null)
        {
            id = profile.Id;
        }

        if (!_weaponsBehaviours.ContainsKey(id))
        {
            CreateAndAddBehaviour(profile);
            // Runs UpdateRenderList on this GameObject's components so the new instance is
            // included.
            SendMessage("UpdateRenderList");
        }

        WeaponBehaviour weaponBehaviour = GetWeaponBehaviour(id);
        weaponBehaviour.SetupWeapon(template, profile);

        SetWeapon(weaponBehaviour);
    }

    /// <summary>
    /// The slot comes from the behaviour's template, so the behaviour must already be set up.
    /// </summary>
    public void SetWeapon(WeaponBehaviour behaviour)
    {
        WeaponSlot slot = behaviour.Template.Slot;

        _wieldedWeaponsBehaviours[slot] = behaviour;
    }

    public void RemoveWeapon(WeaponSlot slot)
    {
        _wieldedWeaponsBehaviours.Remove(slot);
    }

    /// <summary>
    /// Rebuilds the wielded slots from a kit. Primary and Secondary are skipped in knife-only mode;
    /// Primary needs durability above zero and no expiry, Secondary only durability. A failed check
    /// leaves the slot empty, so slot lookups fall through to the next.
    /// </summary>
    public void RestoreProfileWeapons(Kit currentKit)
    {
        _wieldedWeaponsBehaviours.Clear();

        if (!CoreModel.QuarkTournament.IsOnlyKnife)
        {
            if (currentKit.ContainsSlot(WeaponSlot.Primary))
            {
                var primaryId = currentKit.GetIdAt(WeaponSlot.Primary);
                if (_weaponsBehaviours.ContainsKey(primaryId))
                {
                    WeaponBehaviour behaviour = _weaponsBehaviours[primaryId];
                    WeaponProfile profile = CoreModel.Profile.GetWeapon(primaryId);
                    WeaponTemplate template = CoreModel.StaticGameData.GetWeapon(primaryId);
                    // The instance is set up again only if it carries another owner's profile.
                    if (behaviour.Profile.OwnerId != CoreModel.Profile.Id)
                    {
                        behaviour.SetupWeapon(template, profile);
                    }

                    if (profile.Durability > 0f && !profile.IsExpired)
                    {
                        _wieldedWeaponsBehaviours[WeaponSlot.Primary] = behaviour;
                    }
                }
            }

            if (currentKit.ContainsSlot(WeaponSlot.Secondary))
            {
                var secondaryId = currentKit.GetIdAt(WeaponSlot.Secondary);
                WeaponProfile profile = CoreModel.Profile.HaveWeapon(secondaryId) ? CoreModel.Profile.GetWeapon(secondaryId) : null;

                if (profile != null && profile.Durability > 0f &&
                    _weaponsBehaviours.ContainsKey(currentKit.GetIdAt(WeaponSlot.Secondary)))
                {
                    _wieldedWeaponsBehaviours[WeaponSlot.Secondary] =
                        _weaponsBehaviours[currentKit.GetIdAt(WeaponSlot.Secondary)];
                }
            }
        }

        if (currentKit.ContainsSlot(WeaponSlot.Melee) &&
            _weaponsBehaviours.ContainsKey(currentKit.GetIdAt(WeaponSlot.Melee)))
        {
            _wieldedWeaponsBehaviours[WeaponSlot.Melee] = _weaponsBehaviours[currentKit.GetIdAt(WeaponSlot.Melee)];
        }
        else
        {
            // Without a usable kit melee, the first created default melee weapon is used.
            _wieldedWeaponsBehaviours[WeaponSlot.Melee] = _weaponsBehaviours.Values.FirstOrDefault(
                behaviour => behaviour.Template.Slot == WeaponSlot.Melee && behaviour.Template.IsDefault);
        }
    }
}
