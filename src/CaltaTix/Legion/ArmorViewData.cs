/*
 * Lazily loads the armor prefab named by Name from the Resources folder "Armor/" and caches it,
 * then reads the prefab's WeaponSettings component when first asked. Prefab and ViewSettings each
 * load on first access. LoadData forces both loads at once.
 */
using CaltaTix.Legion.UI;
using UnityEngine;

namespace CaltaTix.Legion
{
    public class ArmorViewData
    {
        public int Id;
        public string Name;
        private GameObject _prefab;
        private WeaponSettings _viewSettings;

        public GameObject Prefab
        {
            get
            {
                LoadPrefab();
                return _prefab;
            }
        }

        private void LoadPrefab()
        {
            if (_prefab == null)
            {
                _prefab = Resources.Load<GameObject>("Armor/" + Name);
            }
        }

        public WeaponSettings ViewSettings
        {
            get
            {
                LoadViewSettings();

                // A prefab without a WeaponSettings component leaves the field null, so the getter
                // throws instead of returning null.
                if (_viewSettings == null)
                {
                    throw new System.InvalidOperationException("No view settings found for " + Name);
                }
                return _viewSettings;
            }
        }

        private void LoadViewSettings()
        {
            if (_viewSettings == null)
            {
                _viewSettings = Prefab.GetComponent<WeaponSettings>();
            }
        }

        public void LoadData()
        {
            LoadPrefab();
            LoadViewSettings();
        }
    }
}
