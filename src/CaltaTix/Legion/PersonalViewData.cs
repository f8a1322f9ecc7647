/*
 * Lazily loads the personal-item prefab named by Name from Resources at "PersonalItems/" and reads
 * its WeaponSettings component, caching both after the first lookup. Prefab and ViewSettings load
 * on first access, and LoadData forces both at once.
 */
using CaltaTix.Legion.UI;
using UnityEngine;

namespace CaltaTix.Legion
{
    public class PersonalViewData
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
                _prefab = Resources.Load<GameObject>("PersonalItems/" + Name);
            }
        }

        public WeaponSettings ViewSettings
        {
            get
            {
                LoadViewSettings();

                // A prefab lacking a WeaponSettings component leaves the field null, so the getter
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
