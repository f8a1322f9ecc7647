using System;
using UnityEngine;

/// <summary>
/// Touch controls of the battle HUD. The sticks and buttons call the public methods below; the
/// local player reads the state in its Update. Button presses last one frame and are cleared in
/// LateUpdate; the fire button and the movement stick hold until released. ControlSettings masks
/// what the tutorial does not allow yet.
/// </summary>
public class InputHandler : MonoBehaviour
{
    /// <summary>
    /// Horizontal swipes over the weapon area. SwipeEvent gets the swipe length in percent of the
    /// screen width, positive to the right.
    /// </summary>
    public class SwipeInput
    {
        public event Action<float> SwipeEvent = (percent) => { };

        public void Swipe(float percent)
        {
            SwipeEvent(percent);
        }
    }

    public ControlSettings ControlSettings = new ControlSettings();

    [SerializeField]
    private GameObject _sticks;
    [SerializeField]
    private GameObject _medkitButton;
    [SerializeField]
    private GameObject _crouchingButton;
    [SerializeField]
    private GameObject _featureButton;
    [SerializeField]
    private GameObject _grenadeButton;
    [SerializeField]
    private GameObject _aimingButton;

    private readonly SwipeInput _weaponSwipe = new SwipeInput();

    private bool _sticksEnabled = true;
    private bool _crouchingEnabled = true;
    private bool _featureEnabled = true;
    private bool _grenadeEnabled = true;
    private bool _aimingEnabled = true;

    private Vector2 _movement;
    private Vector2 _aiming;
    private bool _throwGrenade;
    private bool _switchNightVision;
    private bool _aimPressed;
    private bool _nextWeapon;
    private bool _previousWeapon;
    private bool _reload;
    private bool _crouch;

    public SwipeInput WeaponSwipe
    {
        get { return _weaponSwipe; }
    }

    /// <summary>
    /// True while the fire button is held. The player also sets it for automatic fire.
    /// </summary>
    public bool WindowFireBtnPressed { get; set; }

    /// <summary>
    /// Movement stick, each axis in -1..1.
    /// </summary>
    public Vector2 Movement
    {
        get { return _sticksEnabled && ControlSettings.CanMovement ? _movement : Vector2.zero; }
    }

    /// <summary>
    /// Look input of this frame.
    /// </summary>
    public Vector2 Aiming
    {
        get { return _sticksEnabled && ControlSettings.CanAiming ? _aiming : Vector2.zero; }
    }

    public bool ThrowGrenade
    {
        get { return _throwGrenade && ControlSettings.CanThrowGrenade; }
    }

    public bool SwitchNightVision
    {
        get { return _switchNightVision; }
    }

    /// <summary>
    /// The aim (zoom) button was pressed this frame; the player toggles its zoom on it.
    /// </summary>
    public bool IsAiming
    {
        get { return _aimPressed && ControlSettings.CanZoomAiming; }
    }

    public bool SwitchWeaponNext
    {
        get { return _nextWeapon; }
    }

    public bool SwitchWeaponPrevious
    {
        get { return _previousWeapon; }
    }

    public bool ReloadWeapon
    {
        get { return _reload && ControlSettings.CanReloadWeapon; }
    }

    public bool Crouch
    {
        get { return _crouch; }
    }

    private void LateUpdate()
    {
        _aiming = Vector2.zero;
        _throwGrenade = false;
        _switchNightVision = false;
        _aimPressed = false;
        _nextWeapon = false;
        _previousWeapon = false;
        _reload = false;
        _crouch = false;
    }

    //------Controls------
    public void SetMovement(Vector2 movement)
    {
        _movement = Vector2.ClampMagnitude(movement, 1f);
    }

    public void SetAiming(Vector2 aiming)
    {
        _aiming = aiming;
    }

    public void OnFireDown()
    {
        WindowFireBtnPressed = true;
    }

    public void OnFireUp()
    {
        WindowFireBtnPressed = false;
    }

    public void OnAimButton()
    {
        _aimPressed = _aimingEnabled;
    }

    public void OnReloadButton()
    {
        _reload = true;
    }

    public void OnGrenadeButton()
    {
        _throwGrenade = _grenadeEnabled;
    }

    public void OnFeatureButton()
    {
        _switchNightVision = _featureEnabled;
    }

    public void OnCrouchButton()
    {
        _crouch = _crouchingEnabled;
    }

    public void OnNextWeaponButton()
    {
        _nextWeapon = true;
    }

    public void OnPreviousWeaponButton()
    {
        _previousWeapon = true;
    }

    public void OnWeaponSwipe(float percent)
    {
        _weaponSwipe.Swipe(percent);
    }

    //------HUD state------
    public void EnableSticks(bool state)
    {
        _sticksEnabled = state;
        if (!state)
        {
            _movement = Vector2.zero;
            _aiming = Vector2.zero;
        }
        SetActive(_sticks, state);
    }

    public void EnableMedkitButton(bool state)
    {
        SetActive(_medkitButton, state);
    }

    public void EnableCrouchingButton(bool state)
    {
        _crouchingEnabled = state;
        SetActive(_crouchingButton, state);
    }

    public void EnableFeatureButton(bool state)
    {
        _featureEnabled = state;
        SetActive(_featureButton, state);
    }

    public void EnableGrenadeButton(bool state)
    {
        _grenadeEnabled = state;
        SetActive(_grenadeButton, state);
    }

    public void EnableAimingButton(bool state)
    {
        _aimingEnabled = state;
        SetActive(_aimingButton, state);
    }

    /// <summary>
    /// Releases every stick and button.
    /// </summary>
    public void Reset()
    {
        WindowFireBtnPressed = false;
        _movement = Vector2.zero;
        LateUpdate();
    }

    private static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }
}
