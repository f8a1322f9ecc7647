/*
 * Adapts an ArmorTemplate to the IItem interface so armor can be listed like other items. Id,
 * name, display rating, level and resist are read from the template. Display strings come from I2
 * localization keys built from the template name, and the shop icon comes from ViewData's armor
 * entries. Weapon-only values such as power, accuracy and rate of fire return 0, and the slot is
 * always Armor.
 */
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    public class ItemArmor : IItem
    {
        private readonly Model _model;
        private readonly ViewData _viewSettings;
        private readonly ArmorTemplate _armorTemplate;

        public ItemArmor(ArmorTemplate template, Model model, ViewData viewSettings)
        {
            _armorTemplate = template;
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
            return null;
        }

        public ItemTemplate GetItemTemplate()
        {
            return null;
        }

        public ArmorTemplate GetArmorTemplate()
        {
            return _armorTemplate;
        }

        /// <summary>
        /// Returns 0 when no template is set; the other accessors read _armorTemplate directly and
        /// need it to be non-null.
        /// </summary>
        public int GetId()
        {
            if (_armorTemplate == null)
            {
                return 0;
            }
            return _armorTemplate.Id;
        }

        public int GetInventoryId()
        {
            return 0;
        }

        public string GetName()
        {
            return _armorTemplate.Name;
        }

        /// <summary>
        /// The key is "Armor/" plus the raw name, so a template named Vest looks up "Armor/Vest".
        /// The description keys below append the name with no separator, for example
        /// "Armor/DescriptionVest".
        /// </summary>
        public string GetDisplayName()
        {
            return I2.Loc.ScriptLocalization.Get("Armor/" + GetName());
        }

        public string GetDisplayDescription()
        {
            return I2.Loc.ScriptLocalization.Get("Armor/Description" + GetName());
        }

        public string GetDisplayDescriptionLong()
        {
            return I2.Loc.ScriptLocalization.Get("Armor/DescriptionLong" + GetName());
        }


        /// <summary>
        /// Answered by the profile's HasArmor check; neither the template nor its id is passed.
        /// </summary>
        public bool HaveItem()
        {
            return _model.Profile.HasArmor();
        }


        /// <summary>
        /// GetArmorViewDataById returns null for an id with no armor view data, so this needs an
        /// entry for GetId() in ViewData.
        /// </summary>
        public UnityEngine.Sprite GetShopIcon()
        {
            return _viewSettings.GetArmorViewDataById(GetId()).ViewSettings.WeaponShopSprite;
        }


        public WeaponSlot GetSlot()
        {
            return WeaponSlot.Armor;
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
            return _armorTemplate.DisplayRating;
        }

        /// <summary>
        /// The power column shows the armor's Resist value.
        /// </summary>
        public float GetDisplayPower()
        {
            return _armorTemplate.Resist;
        }

        public float GetDisplayAccuracy()
        {
            return 0;
        }

        public int GetLevel()
        {
            return _armorTemplate.RequiredLevel;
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
