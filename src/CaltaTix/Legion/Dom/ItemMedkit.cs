/*
 * Adapts an entry of the static data's ItemTemplates to IItem. Slot, id, name, level and rating
 * come from the template. The owned check passes the template to the profile's HaveItem, and the
 * icon comes from ViewData's item entries. Display text reuses the Weapons/ localization keys, and
 * every Display stat returns 0 while GetRating returns the template's DisplayRating.
 */
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    public class ItemMedkit : IItem
    {
        private Model _model;
        private ViewData _viewSettings;
        private ItemTemplate _itemTemplate;

        public ItemMedkit(ItemTemplate template, Model model, ViewData viewSettings)
        {
            _itemTemplate = template;
            _viewSettings = viewSettings;
            _model = model;
        }
        public SellType GetSellType()
        {
            return SellType.Shop;
        }

        /// <summary>
        /// The slot comes from the template's equip_type, so this one class serves items of
        /// different slots.
        /// </summary>
        public WeaponSlot GetSlot()
        {
            return _itemTemplate.Slot;
        }

        public WeaponStatus GetStatus()
        {
            return WeaponStatus.STANDART;
        }

        public Bonus GetBonus()
        {
            return null;
        }

        public bool IsOnlyInEditor()
        {
            return false;
        }


        public WeaponTemplate GetWeaponTemplate()
        {
            return null;
        }

        public ItemTemplate GetItemTemplate()
        {
            return _itemTemplate;
        }

        /// <summary>
        /// Returns 0 when no template is set; the other accessors read _itemTemplate directly and
        /// need it to be non-null.
        /// </summary>
        public int GetId()
        {
            if (_itemTemplate == null) {
                return 0;
            }
            return _itemTemplate.Id;
        }

        public int GetInventoryId()
        {
            return 0;
        }

        public string GetName()
        {
            return _itemTemplate.Name;
        }

        /// <summary>
        /// Shares the "Weapons/WeaponName" prefix with ItemWeapon, so a weapon and an item with the
        /// same name resolve to the same string. For example, the name Medkit gives
        /// "Weapons/WeaponNameMedkit".
        /// </summary>
        public string GetDisplayName()
        {
            return I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + GetName());
        }

        public string GetDisplayDescription()
        {
            return I2.Loc.ScriptLocalization.Get("Weapons/WeaponDescription" + GetName());
        }


        public string GetDisplayDescriptionLong()
        {
            return I2.Loc.ScriptLocalization.Get("Weapons/WeaponDescriptionLong" + GetName());
        }

        public int GetLevel()
        {
            return _itemTemplate.RequiredLevel;
        }

        /// <summary>
        /// The rating carries the template's display rating, whereas GetDisplayRating below returns
        /// 0; ItemWeapon returns the display rating from both.
        /// </summary>
        public float GetRating()
        {
            return _itemTemplate.DisplayRating;
        }

        public float GetPower()
        {
            return 0;
        }

        public float GetAccuracy()
        {
            return 0;
        }

        public float GetRateOfFire()
        {
            return 0;
        }

        public float GetDisplayRateOfFire()
        {
            return 0;
        }

        public float GetDisplayRating()
        {
            return 0;
        }

        public float GetDisplayPower()
        {
            return 0;
        }

        public float GetDisplayAccuracy()
        {
            return 0;
        }

        public bool IsBreakable()
        {
            return false;
        }

        public bool HaveItem()
        {
            return _model.Profile.HaveItem(_itemTemplate);
        }

        /// <summary>
        /// GetItemViewDataById returns null when ViewData has no entry for this id, so this call
        /// needs one.
        /// </summary>
        public UnityEngine.Sprite GetShopIcon()
        {
            return _viewSettings.GetItemViewDataById(GetId()).ViewSettings.WeaponShopSprite;
        }

        public bool IsDefault()
        {
            return false;
        }

        public int GetInvetoryOrderPriority()
        {
            return 0;
        }
    }
}
