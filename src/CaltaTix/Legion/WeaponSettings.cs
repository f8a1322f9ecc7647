/*
 * Inspector-only data for one weapon: its sprites, zoom and crosshair choice, tracer prefab,
 * third-person reference, animation sets, aim pose, drop prefab, shell prefab and bullet GUI
 * textures.
 */
using UnityEngine;

namespace CaltaTix.Legion
{
    public class WeaponSettings : MonoBehaviour
    {
        [Header("Sprites")] public Sprite WeaponSprite;
        public Sprite WeaponShopSprite;
        public WeaponZoomType ZoomType;
        public SimpleCrosshair.preset CrosshairPreset;
        public string SniperScopeName;
        public bool ShowCrosshair = true;

        [Header("Tracers")] public GameObject ProjectileTracer;
        public int TracerTurnPerShot = 1;

        [Header("Weapon Reference")] public GameObject WeaponThirdPersonReference;

        [Header("Animator")] public WeaponAnimSet WeaponSet;

        public WeaponAnimSet CameraAnimSet;

        /// <summary>
        /// These aim values are only defaults; values serialized on a prefab replace them.
        /// </summary>
        public Vector3 AimPosition = new Vector3(-0.1615f, -0.044f, -0.45f);

        public float AimAngle = 358.5694f;

        [Header("DropMesh")]
        public GameObject DropWeaponPrefab;

        public GameObject ShellPrefab;

        public Texture[] WeaponBulletGUI;
    }
}
