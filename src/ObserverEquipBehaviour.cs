/*
 * Rebuilds, every frame, the item shown in each inventory slot widget. The slot's WeaponSlot
 * selects an id: armor comes from the profile's last equipped armor, and every other slot comes
 * from the current battle kit. The id is turned into a medkit, armor or weapon item built from
 * static game data. An id of 0 stands for an empty slot and yields a null item.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using IItem = CaltaTix.Legion.Dom.IItem;
using ItemWeapon = CaltaTix.Legion.Dom.ItemWeapon;

public class ObserverEquipBehaviour : LegionBehaviour
{
    public Animator _animator;
    public List<MainMenuUiInventorySlot> _slotList;

    void Start()
    {

    }

    void Update()
    {
        RelaodSlots();
    }

    public void OnSelection()
    {
        if (_animator != null)
        {
            // Plays from normalized time 0 on layer 0, so a repeated selection restarts the
            // animation.
            _animator.Play("CurrentKitSelection", 0, 0);
        }
    }

    void RelaodSlots()
    {
        for (int i = 0; i < _slotList.Count; i++)
        {
            var slot = _slotList[i];
            if (slot == null) continue;

            var weaponSlot = slot.GetCurrentSlot();
            var id = GetIdAtSlot(weaponSlot);

            var iitem = CreateIItemFor(weaponSlot, id);
            slot.SetItem(iitem);
        }
    }

    int GetIdAtSlot(WeaponSlot slot)
    {
        if (slot == WeaponSlot.Armor)
        {
            // Armor reads 0, the empty id, when the profile has no earlier equipped armor.
            return CoreModel.Profile.HasEarlierEquippedArmor() ? CoreModel.Profile.LastEquippedArmor.Id : 0;
        }

        var kit = CoreModel.PlayerBattleState.CurrentKit;
        // Slots missing from the kit map to 0, the empty id.
        return kit.ContainsSlot(slot) ? kit.GetIdAt(slot) : 0;
    }

    IItem CreateIItemFor(WeaponSlot slot, int id)
    {
        if (id != 0)
        {
            if (slot == WeaponSlot.Medkit)
            {
                return new CaltaTix.Legion.Dom.ItemMedkit(CoreModel.StaticGameData.GetItem(id), CoreModel, ViewSettings);
            }

            if (slot == WeaponSlot.Armor)
            {
                return new CaltaTix.Legion.Dom.ItemArmor(CoreModel.StaticGameData.GetArmorTemplate(id), CoreModel, ViewSettings);
            }

            // Any slot other than Medkit and Armor is built as a weapon.
            return new ItemWeapon(CoreModel.StaticGameData.GetWeapon(id), CoreModel, ViewSettings);
        }

        return null;
    }
}
