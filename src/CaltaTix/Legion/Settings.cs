/*
 * Holds the user's control, audio and graphics preferences and persists them in Unity PlayerPrefs
 * under fixed keys. The key "sound_volume" marks whether settings were ever saved. The constructor
 * loads only if that key exists, then applies vsync. Save writes every value and applies the
 * graphics quality level at once. Load reads the values back but takes the graphics level from
 * QualitySettings instead of PlayerPrefs. The feature toggles compare the live quality index on
 * each access, so they follow quality changes without a reload.
 */
using CaltaTix.Legion;
using Legion;
using UnityEngine;

namespace CaltaTix.Legion
{
    public class Settings
    {
        /// <summary>
        /// On a first run nothing is loaded, so properties keep default values (zero, false, null)
        /// and vsync is off; with Vsync on, vSyncCount is 2, which waits for every second vertical
        /// blank.
        /// </summary>
        public Settings()
        {
            if (!AreSettingsNotStored())
            {
                Load();
            }
            QualitySettings.vSyncCount = Vsync ? 2 : 0;
        }

        public float AimSensivity { get; set; }
        public float SoundVolume { get; set; }
        public float MusicVolume { get; set; }
        public bool AimHelper { get; set; }
        public bool AutoShoot { get; set; }
        public bool Autohorizont { get; set; }
        public bool AimAcceleration { get; set; }
        public bool FixedStick { get; set; }
        public bool SmartSwitch { get; set; }
        public bool AutoRepair { get; set; }
        public bool EnableNativeTouch { get; set; }
        public bool RequestBuy { get; set; }
        public bool Vsync { get; set; }
        public bool LeftHanderMode { get; set; }
        public global::Legion.CustomizationUI.CustomizeUISettings CustomizeItems { get; set; }

        public GraphicsQualityLevel GraphicsLevel { get; set; }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Booleans are stored as 1 or 0. Writing "sound_volume" here makes AreSettingsNotStored
        /// false afterwards. The quality level is applied without expensive changes.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetFloat("sound_volume", SoundVolume);
            PlayerPrefs.SetFloat("music_volume", MusicVolume);
            PlayerPrefs.SetFloat("aiming_sensivity", AimSensivity);
            PlayerPrefs.SetInt("aiming_acceleration", AimAcceleration ? 1 : 0);
            PlayerPrefs.SetInt("aiming_helper", AimHelper ? 1 : 0);
            PlayerPrefs.SetInt("auto_shoot", AutoShoot ? 1 : 0);
            PlayerPrefs.SetInt("autohorizont", Autohorizont ? 1 : 0);
            PlayerPrefs.SetInt("fixed_stick", FixedStick ? 1 : 0);
            PlayerPrefs.SetInt("smart_switch", SmartSwitch ? 1 : 0);
            PlayerPrefs.SetInt("auto_repair", AutoRepair ? 1 : 0);
            PlayerPrefs.SetInt("native_touch", EnableNativeTouch ? 1 : 0);
            PlayerPrefs.SetInt("request_buy", RequestBuy ? 1 : 0);
            PlayerPrefs.SetInt("enable_vsync", Vsync ? 1 : 0);
            PlayerPrefs.SetInt("left_hander_mode", LeftHanderMode ? 1 : 0);
            QualitySettings.SetQualityLevel((int)GraphicsLevel, false);
            PlayerPrefs.SetString("customize_items", JsonUtility.ToJson(CustomizeItems));
        }

        /// <summary>
        /// Throws if nothing was ever saved. Any stored value other than 1 reads as false.
        /// </summary>
        public void Load()
        {
            if (!AreSettingsNotStored())
            {
                SoundVolume = PlayerPrefs.GetFloat("sound_volume");
                MusicVolume = PlayerPrefs.GetFloat("music_volume");
                AimSensivity = PlayerPrefs.GetFloat("aiming_sensivity");
                AimAcceleration = PlayerPrefs.GetInt("aiming_acceleration") == 1;
                AimHelper = PlayerPrefs.GetInt("aiming_helper") == 1;
                AutoShoot = PlayerPrefs.GetInt("auto_shoot") == 1;
                Autohorizont = PlayerPrefs.GetInt("autohorizont") == 1;
                FixedStick = PlayerPrefs.GetInt("fixed_stick") == 1;
                SmartSwitch = PlayerPrefs.GetInt("smart_switch") == 1;
                AutoRepair = PlayerPrefs.GetInt("auto_repair") == 1;
                EnableNativeTouch = PlayerPrefs.GetInt("native_touch") == 1;
                RequestBuy = PlayerPrefs.GetInt("request_buy") == 1;
                Vsync = PlayerPrefs.GetInt("enable_vsync") == 1;
                LeftHanderMode = PlayerPrefs.GetInt("left_hander_mode") == 1;
                // No PlayerPrefs key is read for this; it comes from whatever quality level is
                // active.
                GraphicsLevel = (GraphicsQualityLevel)QualitySettings.GetQualityLevel();
                string customizeUISettings = PlayerPrefs.GetString("customize_items");
                CustomizeItems = JsonUtility.FromJson<global::Legion.CustomizationUI.CustomizeUISettings>(customizeUISettings);
                IsLoaded = true;
            }
            else
            {
                throw new System.InvalidOperationException("initial settings was not stored");
            }
        }

        public void ResetCustomizationUI() {
            CustomizeItems = null;
        }
        
        /// <summary>
        /// Compares raw quality indices: true when the current index is below the given level's
        /// value.
        /// </summary>
        public static bool QualityBetterThan(GraphicsQualityLevel level) {
            return QualitySettings.GetQualityLevel() < (int)level;
        }

        /// <summary>
        /// The exact complement of QualityBetterThan for the same level, so exactly one of the two
        /// is true.
        /// </summary>
        public static bool EqualOrWorseThan(GraphicsQualityLevel level) {
            return QualitySettings.GetQualityLevel() >= (int)level;
        }

        /// <summary>
        /// Checks only the "sound_volume" key, so partly stored settings still count as stored.
        /// </summary>
        public bool AreSettingsNotStored()
        {
            return !PlayerPrefs.HasKey("sound_volume");
        }

        /// <summary>
        /// Five toggles use the Fast threshold and three use Fastest.
        /// </summary>
        public bool UseTracers {
            get { return QualityBetterThan(GraphicsQualityLevel.Fast); }
        }

        public bool UseWeaponShells {
            get { return QualityBetterThan(GraphicsQualityLevel.Fast); }
        }

        public bool UseFullScreenEffets { 
            get { return QualityBetterThan(GraphicsQualityLevel.Fast); }
        }

        public bool UseFogAndForwardRender { 
            get { return QualityBetterThan(GraphicsQualityLevel.Fastest); } 
        }

        public bool UseDeathRagdoll {
            get { return QualityBetterThan(GraphicsQualityLevel.Fastest); }
        }

        public bool UseThirdPersonGadgets {
            get { return QualityBetterThan(GraphicsQualityLevel.Fastest); }
        }

        public bool UseParticles {
            get { return QualityBetterThan(GraphicsQualityLevel.Fast); }
        }

        public bool UseBulletTrails {
            get { return QualityBetterThan(GraphicsQualityLevel.Fast); }
        }
    }
}
