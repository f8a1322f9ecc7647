/*
 * Lazily loads the item prefab named by Name from Resources at "Item/" and reads its
 * WeaponSettings component, caching both. PrefabAsync instead starts one Resources.LoadAsync
 * request on first access and hands back that same request afterwards. That request is cached
 * apart from _prefab, so finishing it does not fill Prefab, and reading Prefab does not start or
 * reuse it.
 */
using CaltaTix.Legion.UI;
using UnityEngine;

namespace CaltaTix.Legion
{
    public class ItemViewData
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
                _prefab = Resources.Load<GameObject>("Item/" + Name);
            }
        }
        
        private ResourceRequest _preafabResourceRequest;

        public ResourceRequest PrefabAsync
        {
            get
            {
                LoadPrefabAsync();
                return _preafabResourceRequest;
            }
        }

        /// <summary>
        /// Once created, the request is reused even after it completes, so later callers read its
        /// asset rather than starting a second load.
        /// </summary>
        private void LoadPrefabAsync()
        {
            if (_preafabResourceRequest == null)
            {
                _preafabResourceRequest = Resources.LoadAsync<GameObject>("Item/" + Name);
            }
        }

        public WeaponSettings ViewSettings
        {
            get
            {
                LoadViewSettings();

                // A prefab lacking a WeaponSettings component ends here as an exception rather
                // than a null result.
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
