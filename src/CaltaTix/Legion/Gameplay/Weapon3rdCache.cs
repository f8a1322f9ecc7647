/*
 * Keeps a pool of inactive third-person weapon instances for each weapon id, all held under one
 * scene object that is created the first time any static method needs it. Each static entry point
 * forwards to that single component. CreateInstance fills a pool ahead of time, AllocateWeapon
 * pops an instance and activates it, and PushWeapon parents an instance under the holder and
 * deactivates it. Each id's prefab is loaded once through the view settings and then reused.
 * Because pools are stacks, the most recently returned instance is handed out first.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.UI;
using UnityEngine;

namespace CaltaTix.Legion.Gameplay
{
    public class Weapon3rdCache : LegionBehaviour
    {
        /// <summary>
        /// Awake sets this and OnDestroy clears it; while it is null, HolderInstance builds a new
        /// holder.
        /// </summary>
        private static Weapon3rdCache _holderGameObject;
        private static string CACHE_HOLDER_NAME = "weapon_pool_container";
        private Dictionary<int, Stack<GameObject>> _pool;
        private Dictionary<int, GameObject> _prefabs;
        private Transform _transform;

        private void Awake()
        {
            _holderGameObject = this;
            _transform = transform;
            _pool = new Dictionary<int, Stack<GameObject>>();
            _prefabs = new Dictionary<int, GameObject>();
        }

        private void OnDestroy()
        {
            _holderGameObject = null;
        }

        private void CreateInstanceIntern(int weaponId, int count)
        {
            if (!_prefabs.ContainsKey(weaponId))
            {
                WeaponViewSettings settings = HolderInstance.ViewSettings.GetWeaponViewDataById(weaponId);
                // The prefab is loaded only on the first request for an id; later calls reuse the
                // cached one.
                _prefabs.Add(weaponId, settings.LoadThirdPersonPrefab());
            }

            GameObject prefab = _prefabs[weaponId];

            for (int i = 0; i < count; i++)
            {
                GameObject instance = Instantiate(prefab);
                DisableAndPushInstance(instance, weaponId);
            }
        }

        private void DisableAndPushInstance(GameObject instance, int weaponId)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Ids below 1 are rejected, so 0 and negative ids never get a pool.
            if (weaponId < 1)
            {
                throw new InvalidOperationException("tried to associate instance with id " + weaponId);
            }

            Transform instanceTransform = instance.transform;
            instanceTransform.SetParent(_transform);
            // These are world-space values, so a parked instance sits at the world origin with no
            // rotation.
            instanceTransform.position = Vector3.zero;
            instanceTransform.rotation = Quaternion.identity;
            instance.SetActive(false);

            GetPoolOf(weaponId).Push(instance);
        }

        private Stack<GameObject> GetPoolOf(int weaponId)
        {
            if (!_pool.ContainsKey(weaponId))
            {
                _pool.Add(weaponId, new Stack<GameObject>());
            }

            return _pool[weaponId];
        }

        private GameObject PopInstance(int weaponId)
        {
            // This checks only the pool's count. For example, if the pool for id 5 is empty, one
            // new instance is pushed first, so the Pop below never runs on an empty stack.
            if (!HasPrefab(weaponId))
            {
                CreateInstanceIntern(weaponId, 1);
            }

            GameObject instance = _pool[weaponId].Pop();

            instance.SetActive(true);

            return instance;
        }

        private bool HasPrefab(int weaponId)
        {
            return GetPoolOf(weaponId).Count > 0;
        }

        private static Weapon3rdCache HolderInstance
        {
            get
            {
                if (_holderGameObject == null)
                {
                    var holderGO = new GameObject(CACHE_HOLDER_NAME);
                    // AddComponent runs Awake immediately, which sets up both dictionaries before
                    // the component is returned.
                    _holderGameObject = holderGO.AddComponent<Weapon3rdCache>();
                }

                return _holderGameObject;
            }
        }

        #region StaticMethods

        public static void CreateInstance(int weaponId, int count = 1)
        {
            HolderInstance.CreateInstanceIntern(weaponId, count);
        }

        public static GameObject AllocateWeapon(int weaponId)
        {
            return HolderInstance.PopInstance(weaponId);
        }

        public static void PushWeapon(GameObject gameObject, int weaponId)
        {
            HolderInstance.DisableAndPushInstance(gameObject, weaponId);
        }

        #endregion
    }
}
