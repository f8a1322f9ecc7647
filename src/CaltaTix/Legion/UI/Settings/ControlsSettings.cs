/*
 * Two-way binding between the controls settings screen and the game's Settings object. OnEnable
 * copies the stored values into the slider and toggles, and every Update copies the widget states
 * back. The Settings object therefore follows the widgets on every frame while the screen is
 * active. Because OnEnable runs before the first Update, the widgets already hold the stored
 * values when they are first written back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI.Settings
{
    public class ControlsSettings : LegionBehaviour
    {
        public Slider _sensivitySlider;
        public SwitchToggle _aimAcceleration;
        public SwitchToggle _aimHelper;
        public SwitchToggle _autohorizon;
        public SwitchToggle _fixedStick;
        public SwitchToggle _smartSwitch;
        public SwitchToggle _autoShoot;
        public SwitchToggle _nativeTouch;
        public SwitchToggle _leftHanderMode;

        public GameObject[] _enableOnTutorialCompleted;

        void OnEnable()
        {
            CaltaTix.Legion.Settings settings = CoreModel.GameSettings;
            _sensivitySlider.value = settings.AimSensivity;
            _aimAcceleration.isOn = settings.AimAcceleration;
            _aimHelper.isOn = settings.AimHelper;
            _autohorizon.isOn = settings.Autohorizont;
            _fixedStick.isOn = settings.FixedStick;
            _smartSwitch.isOn = settings.SmartSwitch;
            _autoShoot.isOn = settings.AutoShoot;
            _nativeTouch.isOn = settings.EnableNativeTouch;
            _leftHanderMode.isOn = settings.LeftHanderMode;

            // These objects are shown only once the profile's tutorial step is at least 1, and
            // this is checked each time the screen is enabled.
            foreach (var go in _enableOnTutorialCompleted)
            {
                go.SetActive(CoreModel.Profile.TutorialStep >= 1);
            }
        }

        void Update()
        {
            CaltaTix.Legion.Settings settings = CoreModel.GameSettings;
            settings.AimSensivity = _sensivitySlider.value;
            settings.AimAcceleration = _aimAcceleration.isOn;
            settings.AimHelper = _aimHelper.isOn;
            settings.Autohorizont = _autohorizon.isOn;
            settings.FixedStick = _fixedStick.isOn;
            settings.SmartSwitch = _smartSwitch.isOn;
            settings.AutoShoot = _autoShoot.isOn;
            settings.EnableNativeTouch = _nativeTouch.isOn;
            settings.LeftHanderMode = _leftHanderMode.isOn;
        }


    }
}
