/*
 * Read-only contract for an item that exposes its slot, status, sell type, weapon and item
 * templates, bonus, shop icon sprite, stats, ids, level, names and flags, all through getters.
 */
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    public interface IItem
    {
        WeaponSlot GetSlot();
        WeaponStatus GetStatus();
        SellType GetSellType();
        WeaponTemplate GetWeaponTemplate();
        Bonus GetBonus();
        ItemTemplate GetItemTemplate();
        Sprite GetShopIcon();
        /// <summary>
        /// Rating, power, accuracy and rate of fire each come as a plain float getter and a
        /// matching Display getter.
        /// </summary>
        float GetRating();
        float GetDisplayRating();
        float GetPower();
        float GetDisplayPower();
        float GetAccuracy();
        float GetDisplayAccuracy();
        float GetRateOfFire();
        float GetDisplayRateOfFire();
        /// <summary>
        /// An item carries two separate ids: GetId and GetInventoryId.
        /// </summary>
        int GetId();
        int GetInventoryId();
        int GetLevel();
        int GetInvetoryOrderPriority();
        string GetName();
        string GetDisplayName();
        string GetDisplayDescription();
        string GetDisplayDescriptionLong();
        bool IsBreakable();
        bool IsOnlyInEditor();
        bool HaveItem();
        bool IsDefault();
    }
}
