/*
 * Adapts a WeaponTemplate to IItem. Unlike the other item types, nearly every member reads the
 * template, including sell type, status, bonus, the editor-only and default flags, slot and
 * inventory order priority. Power and accuracy are computed from raw template stats, while the
 * Display members return the template's precomputed values. Ownership is answered by the profile,
 * and the shop icon by ViewData's weapon settings, matched by weapon name.
 */
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    public class ItemWeapon : IItem
    {
        private Model _model;
        private ViewData _viewSettings;
        private WeaponTemplate _weaponTemplate;

        public ItemWeapon(WeaponTemplate template, Model model, ViewData viewSettings)
        {
            _weaponTemplate = template;
            _viewSettings = viewSettings;
            _model = model;
        }

        public SellType GetSellType()
        {
            return _weaponTemplate.SellType;
        }

        public ItemTemplate GetItemTemplate()
        {
            return null;
        }

        public Bonus GetBonus()
        {
            return _weaponTemplate.Bonus;
        }

        public WeaponStatus GetStatus()
        {
            return _weaponTemplate.Status;
        }

        public int GetInventoryId()
        {
            return 0;
        }

        public bool IsOnlyInEditor()
        {
            return _weaponTemplate.IsOnlyInEditor;
        }

        public WeaponTemplate GetWeaponTemplate()
        {
            return _weaponTemplate;
        }

        /// <summary>
        /// Returns 0 when no template is set; the other accessors read _weaponTemplate directly and
        /// need it to be non-null.
        /// </summary>
        public int GetId()
        {
            if (_weaponTemplate == null)
            {
                return 0;
            }
            return _weaponTemplate.Id;
        }


        public string GetName()
        {
            return _weaponTemplate.Name;
        }
        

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

        /// <summary>
        /// Level is cast to int, dropping any fraction.
        /// </summary>
        public int GetLevel()
        {
            return (int)_weaponTemplate.Level;
        }

        public bool IsBreakable()
        {
            return _weaponTemplate.IsBreakable;
        }

        public float GetRating()
        {
            return _weaponTemplate.DisplayRating;
        }

        /// <summary>
        /// Damage and FireCount are each cast to int before multiplying, so fractions are dropped
        /// first. If Damage is 12.7 and FireCount is 8, the result is 12 * 8 = 96.
        /// </summary>
        public float GetPower()
        {
            return (int)_weaponTemplate.Damage * (int)_weaponTemplate.FireCount;
        }

        /// <summary>
        /// Sniper rifles use FirstShotDispersion and all other categories use FireDispersion.
        /// Either value is scaled by ZoomDispersionFactor, for example 0.5 * 0.4 = 0.2.
        /// </summary>
        public float GetAccuracy()
        {
            if (_weaponTemplate.Category == WeaponCategory.SniperRifle)
            {
                return (float)_weaponTemplate.FirstShotDispersion * _weaponTemplate.ZoomDispersionFactor;
            }
            else
            {
                return (float)_weaponTemplate.FireDispersion * _weaponTemplate.ZoomDispersionFactor;
            }
        }

        public float GetRateOfFire()
        {
            return (float)_weaponTemplate.RateOfFire;
        }

        public float GetDisplayRateOfFire()
        {
            return _weaponTemplate.DisplayRateOfFire;
        }

        public float GetDisplayRating()
        {
            return _weaponTemplate.DisplayRating;
        }

        public float GetDisplayPower()
        {
            return _weaponTemplate.DisplayPower;
        }

        public float GetDisplayAccuracy()
        {
            return _weaponTemplate.DisplayAccuracy;
        }



        public bool HaveItem()
        {
            return _model.Profile.HaveItem(_weaponTemplate);
        }

        /// <summary>
        /// When no settings match this weapon's name, GetWeaponViewDataById returns another
        /// weapon's settings or null, so the sprite may belong to a different weapon.
        /// </summary>
        public UnityEngine.Sprite GetShopIcon()
        {
            var viewSettings = _viewSettings.GetWeaponViewDataById(GetId());
            return  viewSettings.WeaponShopSprite;
        }


        public bool IsDefault()
        {
            return _weaponTemplate.IsDefault;
        }


        public WeaponSlot GetSlot()
        {
            return _weaponTemplate.Slot;
        }

        public int GetInvetoryOrderPriority()
        {
            return _weaponTemplate.InventoryPriority;
        }
    }
}
