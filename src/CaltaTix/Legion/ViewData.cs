/*
 * Central lookup for presentation data. The constructor builds per-id view data for items, armor
 * and personal customize items from the static game data, calling LoadData on each. It then
 * indexes the weapon settings by prefab name and the currency views by currency. Item classes call
 * the Get methods to find icons: weapons are found through their template name, the others
 * directly by template id. A missed lookup gives a fallback for weapons, null for items and armor,
 * a logged error plus null for personal items, and an exception for currencies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion
{
    public class ViewData
    {
        private Dictionary<string, WeaponViewSettings> _weapons;
        private Dictionary<ShopCurrency, CurrencyView> _currencies;

        private StaticGameData _gameData;
        private Dictionary<int, ItemViewData> ItemData = new Dictionary<int, ItemViewData>();
        private Dictionary<int, ArmorViewData> ArmorData = new Dictionary<int, ArmorViewData>();
        private Dictionary<int, PersonalViewData> PersonalViewData = new Dictionary<int, PersonalViewData>();

        /// <summary>
        /// Static data and weapons are checked here; currencies must be non-null too, since its
        /// Count is read below.
        /// </summary>
        public ViewData (StaticGameData serializedStatidData, List<WeaponViewSettings> weapons,  List<CurrencyView> currencies, Texture blankTexture)
        {
            if (serializedStatidData == null)
            {
                throw new ArgumentNullException("data is empty");
            }
            if (weapons == null)
            {
                throw new ArgumentNullException("weapons");
            }
            _gameData = serializedStatidData;

            LoadItemData(serializedStatidData);
            LoadArmorData(serializedStatidData);
            LoadPersonalItemsData(serializedStatidData);

            // Dictionary.Add throws on a repeated PrefabName or currency, so each must appear only
            // once in its list.
            _weapons = new Dictionary<string, WeaponViewSettings>();
            for (int i = 0; i < weapons.Count; i++) {
                var settings = weapons[i];
                _weapons.Add(settings.PrefabName, settings);
            }

            _currencies = new Dictionary<ShopCurrency, CurrencyView>();
            for (int i = 0; i < currencies.Count; i++) {
                var settings = currencies[i];
                _currencies.Add(settings._currency, settings);
            }

            BlankTexture = blankTexture;
        }

        public Texture BlankTexture { get; private set; }

        /// <summary>
        /// Clears and refills ItemData so each static item template gets one ItemViewData keyed by
        /// template id. Two templates with the same id make Add throw.
        /// </summary>
        private void LoadItemData (StaticGameData serializedStatidData)
        {
            if (ItemData != null)
            {
                ItemData.Clear();
            }
            else
            {
                ItemData = new Dictionary<int, ItemViewData>();
            }

            foreach (KeyValuePair<int, ItemTemplate> itemTemplate in serializedStatidData.ItemTemplates)
            {
                ItemTemplate template = itemTemplate.Value;
                ItemViewData data = new ItemViewData
                {
                    Id = template.Id,
                    Name = template.Name,
                };

                data.LoadData();

                ItemData.Add(template.Id, data);
            }
        }

        /// <summary>
        /// Same clear-and-refill pattern as LoadItemData, applied to armor templates.
        /// </summary>
        private void LoadArmorData(StaticGameData serializedStatidData)
        {
            if (ArmorData != null)
            {
                ArmorData.Clear();
            }
            else
            {
                ArmorData = new Dictionary<int, ArmorViewData>();
            }

            foreach (KeyValuePair<int, ArmorTemplate> itemTemplate in serializedStatidData.ArmorTemplates)
            {
                ArmorTemplate template = itemTemplate.Value;
                ArmorViewData data = new ArmorViewData
                {
                    Id = template.Id,
                    Name = template.Name,
                };

                data.LoadData();

                ArmorData.Add(template.Id, data);
            }
        }

        /// <summary>
        /// Builds PersonalViewData for every customize template, whatever its customize type, keyed
        /// by id.
        /// </summary>
        private void LoadPersonalItemsData(StaticGameData serializedStatidData)
        {
            if (PersonalViewData != null)
            {
                PersonalViewData.Clear();
            }
            else
            {
                PersonalViewData = new Dictionary<int, PersonalViewData>();
            }

            foreach (KeyValuePair<int, PersonCustomizeTemplate> itemTemplate in serializedStatidData.PersonCustomizeTemplates)
            {
                PersonCustomizeTemplate template = itemTemplate.Value;
                PersonalViewData data = new PersonalViewData
                {
                    Id = template.Id,
                    Name = template.Name,
                };

                data.LoadData();

                PersonalViewData.Add(template.Id, data);
            }
        }

        /// <summary>
        /// Возвращает визуальную информацию об оружии по ID оружия
        /// </summary>
        /// <returns>The weapon view data by identifier.</returns>
        /// <param name="weaponID">Weapon identifier.</param>
        public WeaponViewSettings GetWeaponViewDataById (int weaponID)
        {
            // Resolves the weapon template by id, then looks up settings by its Name, which must
            // equal a WeaponViewSettings.PrefabName.
            WeaponTemplate icoWeapon = _gameData.GetWeapon(weaponID);
            var prefabName = icoWeapon.Name;
            if (!_weapons.ContainsKey(prefabName))
            {
                // On a miss this logs, then returns the first settings whose crosshair preset is
                // not none, in dictionary enumeration order, or null if there are none.
                Debug.LogError("No settings found for " + prefabName);
                return _weapons.Values.FirstOrDefault(settings => settings.CrosshairPreset != SimpleCrosshair.preset.none);
            }
            return _weapons[icoWeapon.Name];
        }

        /// <summary>
        /// Returns null for an unknown id without logging.
        /// </summary>
        public ItemViewData GetItemViewDataById(int id)
        {
            ItemViewData itemViewData = null;

            ItemData.TryGetValue(id, out itemViewData);

            return itemViewData;
        }

        public ArmorViewData GetArmorViewDataById(int id)
        {
            ArmorViewData itemViewData = null;

            ArmorData.TryGetValue(id, out itemViewData);

            return itemViewData;
        }

        /// <summary>
        /// An unknown id logs an error and returns null.
        /// </summary>
        public PersonalViewData GetPersonalViewDataById(int id)
        {
            PersonalViewData itemViewData = null;

            if (!PersonalViewData.TryGetValue(id, out itemViewData))
            {
                Debug.LogError("Cant find view data: " + id);
            }

            return itemViewData;
        }

        /// <summary>
        /// An unknown currency throws instead of returning null.
        /// </summary>
        public CurrencyView GetCurrencyView(ShopCurrency currencyType)
        {
            if (_currencies.ContainsKey(currencyType))
            {
                return _currencies[currencyType];
            }
            else
            {
                throw new InvalidOperationException("No view for currency " + currencyType.ToString());
            }
        }
    }
}
