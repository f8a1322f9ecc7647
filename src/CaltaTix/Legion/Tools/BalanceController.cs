/*
 * Drives a weapon balance screen. On start it indexes weapon view settings by prefab name, reads
 * the first distance and aiming state from the UI, then connects to the Lepton service and loads
 * static game data. When the data arrives it builds the armor list and a list of primary-slot
 * weapons, then recomputes every weapon's figures and re-sorts the rows by kill time. UI callbacks
 * for armor, aiming, distance and gadgets update the shared state fields and rerun that
 * recalculation, which reads _weaponItems, null until the data has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Lepton;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.Tools
{
    public class BalanceController : MonoBehaviour
    {
        /// <summary>
        /// Shared placeholder for the no-armor choice: it is the starting armor and is appended to
        /// the armor list, so picking its row returns to the unarmored case.
        /// </summary>
        private static readonly ArmorTemplate NO_ARMOR_STUB = new ArmorTemplate();

        [SerializeField]
        private GameObject _viewDataHolder;

        [SerializeField]
        private Transform _weaponListContainer;

        [SerializeField]
        private WeaponBalanceElement _weaponListElement;

        [SerializeField]
        private Transform _armorListContainer;

        [SerializeField]
        private ArmorBalanceElement _armorListElement;

        [SerializeField]
        private Text _distanceView;

        [SerializeField]
        private GadgetBoost _gadgetBoost;
        
        [SerializeField]
        private Slider _distanceSlider;

        [SerializeField]
        private InputField _distanceField;

        [SerializeField]
        private Toggle _aimingToggle;

        /// <summary>
        /// Weapon view settings keyed by prefab name; weapon templates are looked up here by their
        /// Name to find a shop sprite.
        /// </summary>
        private Dictionary<string, WeaponViewSettings> _weaponViews;
        private List<WeaponBalanceItem> _weaponItems;
        private LeptonAccess _lepton;
        private StaticGameData _gameData;
        /// <summary>
        /// Current selection state, handed to every weapon on each recalculation.
        /// </summary>
        private ArmorTemplate _currentArmor;
        private bool _isAiming;
        private float _distance;
        
        private void Start()
        {
            ViewDataHolder viewDataHolder = _viewDataHolder.GetComponent<ViewDataHolder>();
            List<WeaponViewSettings> weaponViews = viewDataHolder._weaponViews;
            _weaponViews = new Dictionary<string, WeaponViewSettings>();
            for (int i = 0; i < weaponViews.Count; i++)
            {
                WeaponViewSettings viewSettings = weaponViews[i];
                // Dictionary.Add throws on a repeated key, so prefab names in the holder's list
                // must be unique.
                _weaponViews.Add(viewSettings.PrefabName, viewSettings);
            }

            _currentArmor = NO_ARMOR_STUB;
            // Starting state comes from the controls' own values, so the first calculation matches
            // what the UI shows.
            _distance = _distanceSlider.value;
            _isAiming = _aimingToggle.isOn;
            _distanceField.text = _distance.ToString();

            // The Lepton component is added at runtime; ReloadData can later re-initialize it and
            // fetch the data again.
            _lepton = gameObject.AddComponent<LeptonAccess>();
            ReloadData();
        }

        public void ReloadData()
        {
            // Startup chain: initialize Lepton, load static data in its callback, then build the
            // lists in OnGameData; HTTP errors at either step are only logged.
            _lepton.Initialize(LeptonIntialized, OnHttpError, ProxyGate.DEVELOPMENT);
        }

        private void LeptonIntialized()
        {
            new RemoteStaticData(_lepton).Load(OnGameData, OnHttpError);
        }

        private void OnHttpError(int code, string message)
        {
            Debug.LogError("LEPTON " + code + ": " + message);
        }

        private void OnGameData(StaticGameData gameData)
        {
            _gameData = gameData;
            // Armors come first; building the weapon list then runs the first recalculation and
            // sort.
            CreateArmorList();
            CreateWeaponList();
        }

        private void CreateWeaponList()
        {
            // Only primary-slot weapons are compared.
            List<WeaponTemplate> primaryWeaponTemplates = _gameData.WeaponTemplates.Values
                .Where(item => item.Slot == WeaponSlot.Primary)
                .ToList();
            _weaponItems = new List<WeaponBalanceItem>(primaryWeaponTemplates.Count);

            for (int i = 0; i < primaryWeaponTemplates.Count; i++)
            {
                WeaponTemplate template = primaryWeaponTemplates[i];
                // A weapon with no matching view setting keeps a null sprite.
                Sprite sprite = null;
                if (_weaponViews.ContainsKey(template.Name))
                {
                    sprite = _weaponViews[template.Name].WeaponShopSprite;
                }

                _weaponItems.Add(new WeaponBalanceItem(template, sprite));
            }

            // One list element per weapon; SortByKillTime later fills the container's child i from
            // item i.
            GameObjectUtils.SetListElementCount(_weaponItems.Count, _weaponListContainer, _weaponListElement.gameObject);
            RecalculateParameters();
        }

        private void SortByKillTime()
        {
            // Rows are rebound in sorted order, so the first child shows the fastest kill.
            _weaponItems.Sort(SortBalance);

            for (int i = 0; i < _weaponItems.Count; i++)
            {
                WeaponBalanceItem weaponItem = _weaponItems[i];
                WeaponBalanceElement element = _weaponListContainer.GetChild(i).GetComponent<WeaponBalanceElement>();
                element.SetData(weaponItem);
            }
        }

        /// <summary>
        /// Ascending by kill time, then by probable damage at distance; e.g. kill times 0.5 and 0.8
        /// give -1, putting the 0.5 weapon first. Ties on both give 0.
        /// </summary>
        private int SortBalance(WeaponBalanceItem item1, WeaponBalanceItem item2)
        {
            float killTimeDiff = item1.KillTimeSeconds - item2.KillTimeSeconds;
            if (killTimeDiff > 0)
            {
                return +1;
            }

            if (killTimeDiff < 0)
            {
                return -1;
            }

            float totalDamageDiff = item1.ProbableDamageOnDistance - item2.ProbableDamageOnDistance;
            if (totalDamageDiff > 0)
            {
                return +1;
            }

            if (totalDamageDiff < 0)
            {
                return -1;
            }

            return 0;
        }

        private void CreateArmorList()
        {
            List<ArmorTemplate> armorTemplates = _gameData.ArmorTemplates.Values.ToList();
            // The stub goes after the loaded templates, so the no-armor row is last.
            armorTemplates.Add(NO_ARMOR_STUB);
            GameObjectUtils.SetListElementCount(armorTemplates.Count, _armorListContainer, _armorListElement.gameObject);

            for (int i = 0; i < armorTemplates.Count; i++)
            {
                ArmorTemplate armor = armorTemplates[i];
                ArmorBalanceElement element = _armorListContainer.GetChild(i).GetComponent<ArmorBalanceElement>();
                element.SetData(armor);
            }
        }

        public void RecalculateParameters()
        {
            for (int i = 0; i < _weaponItems.Count; i++)
            {
                // Armor resist is a percentage; the boost is applied inside only for weapons that
                // allow gadgets.
                _weaponItems[i].SetParameters(_distance, _currentArmor.Resist, _isAiming, _gadgetBoost);
            }

            SortByKillTime();
        }

        public void OnArmorSelectChanged(ArmorBalanceElement armorElement)
        {
            // Reads the template stored on the clicked row by ArmorBalanceElement.SetData.
            _currentArmor = armorElement.Armor;
            RecalculateParameters();
        }

        public void OnAimingChanged(bool isAiming)
        {
            _isAiming = isAiming;
            RecalculateParameters();
        }

        public void OnDistanceChanged(Slider slider)
        {
            _distance = slider.value;
            _distanceField.text = _distance.ToString();
            RecalculateParameters();
        }

        public void OnDistanceChanged(InputField field)
        {
            try
            {
                // On unparseable text the old distance stays, and the finally block writes it back
                // to both controls, replacing the bad input.
                _distance = float.Parse(field.text);
            }
            catch (FormatException)
            {
            }
            finally
            {
                _distanceSlider.value = _distance;
                _distanceField.text = _distance.ToString();
                RecalculateParameters();
            }
        }

        public void OnGadgetsChanged(GadgetBoost boost)
        {
            // Replaces the boost read during recalculation; the serialized one is only the
            // starting value.
            _gadgetBoost = boost;
            RecalculateParameters();
        }
    }
}
