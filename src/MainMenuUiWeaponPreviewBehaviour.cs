/*
 * Serves as the weapon preview panel. While it is enabled, dragging of the customization camera is
 * turned off. The weapon transform is reset on both enable and disable. Going back from it returns
 * to the main menu from three specific UI states.
 */
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiWeaponPreviewBehaviour :
    MainMenuUiPanelBase
{
    private MainMenuUiState _mainMenuUiState;

    private WeaponCustomizationCamera _customizationCamera;
    private WeaponCustomizationWeaponTransformBehaviour _weaponCustomizationWeaponTransform;

    void Awake()
    {
        // Each lookup may find nothing, so every later use is guarded by a null check.
        _mainMenuUiState = FindObjectOfType<MainMenuUiState>();

        _weaponCustomizationWeaponTransform = FindObjectOfType<WeaponCustomizationWeaponTransformBehaviour>();
        _customizationCamera = FindObjectOfType<WeaponCustomizationCamera>();
    }

    void OnEnable()
    {
        if (_customizationCamera != null)
        {
            _customizationCamera.EnableDragging = false;
        }

        if (_weaponCustomizationWeaponTransform != null)
        {
            _weaponCustomizationWeaponTransform.Reset();
        }
    }

    private void OnDisable()
    {
        if (_customizationCamera != null)
        {
            _customizationCamera.EnableDragging = true;
        }

        // Resetting on exit as well as on entry means the next screen starts from the default
        // weapon pose.
        if (_weaponCustomizationWeaponTransform != null)
        {
            _weaponCustomizationWeaponTransform.Reset();
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public override void ReturnBack()
    {
        // The base handling runs first; states other than the three below are left as the base
        // call leaves them.
        base.ReturnBack();

        switch (_mainMenuUiState.UiState)
        {
            case MainMenuUiState.UserInterfaceState.Multiplayer:
            case MainMenuUiState.UserInterfaceState.WeaponCustomization:
            case MainMenuUiState.UserInterfaceState.WeaponShop:
                _mainMenuUiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu, true);
                break;
        }
    }
}
