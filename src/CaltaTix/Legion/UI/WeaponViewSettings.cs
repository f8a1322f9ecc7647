/*
 * Per-weapon presentation settings edited in the Unity inspector: sprites, crosshair and zoom
 * options, tracers, animator sets, aim pose and sounds. PrefabName ties everything together.
 * ViewData keys these settings by it and matches it against weapon template names, and the loaders
 * build Resources paths from it.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using UnityEngine;

namespace CaltaTix.Legion.UI
{
    [Serializable]
    public class WeaponViewSettings
    {
        /// <summary>
        /// Must be unique across the list given to ViewData, whose Dictionary.Add throws on a
        /// repeated name.
        /// </summary>
        public string PrefabName;

        //sprites
        [Header("Sprites")]
        public Sprite WeaponSprite;
        public Sprite WeaponShopSprite;

        public bool ShowCrosshair = true;
        public WeaponZoomType ZoomType;
        public SimpleCrosshair.preset CrosshairPreset;
        public string SniperScopeName;

        //tracers
        [Header("Tracers")]
        public GameObject ProjectileTracer;
        public int TracerTurnPerShot = 1;
        public GameObject ShellPrefab;

        //animator controller stuff
        [Header("Animator")]
        public WeaponAnimSet WeaponSet;
        public WeaponAnimSet CameraAnimSet;
        public Vector3 AimPosition =  new Vector3 {x = -0.1615f, y = -0.044f, z = -0.45f};
        public float AimAngle = 358.5694f;

        //sounds
        [Header("Sounds")]
        public List<AudioClip> ShootSounds;
        public List<AudioClip> SilencedShootSounds;
        public AudioClip ReloadSound;
        public AudioClip NoAmmoSound;
        public AudioClip WieldSound;
        public AudioClip UnwieldSound;

        public Texture[] WeaponBulletGUI;

        public GameObject LoadHandlsPrefab()
        {
            return CheckAndLoad("Weapon/","");
        }

        public ResourceRequest LoadHandlsPrefabAsync()
        {
            return CheckAndLoadAsync("Weapon/", "");
        }

        /// <summary>
        /// Builds path + PrefabName + postfix and loads it synchronously. Resources.Load returns
        /// null when nothing is found at that path, and this turns the null into an exception
        /// naming the path.
        /// </summary>
        private GameObject CheckAndLoad (string path, string postfix)
        {
            string fullPath = path + PrefabName + postfix;
            var res = Resources.Load<GameObject>(fullPath);
            if (res == null)
            {
                throw new InvalidOperationException("Cant find resource at " + fullPath);
            }
            return res;
        }

        /// <summary>
        /// Starts an asynchronous load and returns the request at once; the caller reads the asset
        /// from the request after it completes.
        /// </summary>
        private ResourceRequest CheckAndLoadAsync(string path, string postfix)
        {
            string fullPath = path + PrefabName + postfix;
            var res = Resources.LoadAsync<GameObject>(fullPath);
            if (res == null)
            {
                throw new InvalidOperationException("Cant find resource at " + fullPath);
            }
            return res;
        }

        /// <summary>
        /// For PrefabName Rifle this loads "Weapon/ThirdPerson/Rifle_ThirdPerson", while
        /// LoadHandlsPrefab loads "Weapon/Rifle".
        /// </summary>
        public GameObject LoadThirdPersonPrefab()
        {
           return CheckAndLoad("Weapon/ThirdPerson/",
                "_ThirdPerson");
        }
    }
}
