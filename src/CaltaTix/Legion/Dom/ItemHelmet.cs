/*
 * Adapts a PersonCustomizeTemplate to IItem for the helmet slot. Id, name, bonus, display rating
 * and level come from the template. Display text uses I2 localization keys under "Helmet/", and
 * the icon comes from ViewData's personal view data. Unlike the armor, item and weapon classes, it
 * also reads the player profile's personal items, both to find the inventory entry that holds this
 * template and to ask whether it is owned. Weapon-only stats return 0.
 */
using System;
using System.Collections.Generic;
using Rnd = UnityEngine.Random;
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    public class ItemHelmet : IItem
    {
        private readonly Model _model;
        private readonly ViewData _viewSettings;
        private readonly PersonCustomizeTemplate _template;

        public ItemHelmet(PersonCustomizeTemplate template, Model model, ViewData viewSettings)
        {
            _template = template;
            _viewSettings = viewSettings;
            _model = model;
        }

        public SellType GetSellType()
        {
            return SellType.Shop;
        }

        public WeaponStatus GetStatus()
        {
            return WeaponStatus.STANDART;
        }

        public Bonus GetBonus()
        {
            return _template.Bonus;
        }

        public ItemTemplate GetItemTemplate()
        {
            return null;
        }

        public PersonCustomizeTemplate GetPersonCustomizeTemplate()
        {
            return _template;
        }

        /// <summary>
        /// Returns 0 when no template is set; the other accessors read _template directly and need
        /// it to be non-null.
        /// </summary>
        public int GetId()
        {
            if (_template == null)
            {
                return 0;
            }
            return _template.Id;
        }

        public string GetName()
        {
            return _template.Name;
        }

        /// <summary>
        /// Scans the profile's personal items in enumeration order and returns the Id of the first
        /// entry whose ItemId equals this template's id. For example, an entry {Id 57, ItemId 12}
        /// gives 57 for template 12. Returns 0 when there is no model or no match.
        /// </summary>
        public int GetInventoryId()
        {
            if (_model != null)
            {
                foreach (KeyValuePair<int, PersonalItemProfile> profile in _model.Profile.PersonalItems)
                {
                    if (profile.Value.ItemId == GetId())
                    {
                        return profile.Value.Id;
                    }
                }
            }
            return 0;
        }

        public string GetDisplayName()
        {
            return I2.Loc.ScriptLocalization.Get("Helmet/" + GetName());
        }

        public string GetDisplayDescription()
        {
            return I2.Loc.ScriptLocalization.Get("Helmet/Description" + GetName());
        }

        public string GetDisplayDescriptionLong()
        {
            return I2.Loc.ScriptLocalization.Get("Helmet/DescriptionLong" + GetName());
        }


        /// <summary>
        /// HaveItem uses the profile's HaveHead check, while HaveThisItemInInventory below asks
        /// about this particular id as a CUSTOMIZE_ITEM.
        /// </summary>
        public bool HaveItem()
        {
            return _model.Profile.HaveHead();
        }

        public bool HaveThisItemInInventory()
        {
            return _model.Profile.HavePersonalCustomizeItem(GetId(), PersonalItemType.CUSTOMIZE_ITEM);
        }

        /// <summary>
        /// GetPersonalViewDataById logs an error and returns null for an unknown id, so this needs
        /// a personal view entry for GetId().
        /// </summary>
        public UnityEngine.Sprite GetShopIcon()
        {
            return _viewSettings.GetPersonalViewDataById(GetId()).ViewSettings.WeaponShopSprite;
        }

        public WeaponSlot GetSlot()
        {
            return WeaponSlot.Helmet;
        }

        public WeaponTemplate GetWeaponTemplate()
        {
            return null;
        }

        public float GetRating()
        {
            return 0;
        }

        public float GetPower()
        {
            return 0;
        }

        public float GetAccuracy()
        {
            return 0;
        }

        public float GetDisplayRating()
        {
            return _template.DisplayRating;
        }

        public float GetDisplayPower()
        {
            return 0;
        }

        public float GetDisplayAccuracy()
        {
            return 0;
        }

        public int GetLevel()
        {
            return _template.RequiredLevel;
        }

        public float GetRateOfFire()
        {
            return 0;
        }

        public float GetDisplayRateOfFire()
        {
            return 0;
        }

        public bool IsBreakable()
        {
            return false;
        }

        public bool IsOnlyInEditor()
        {
            return false;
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
