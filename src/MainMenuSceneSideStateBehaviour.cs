/*
 * Each frame, maps the menu UI state to a scene side name and applies it. Multiplayer maps to
 * MultiplayerGameChooseScene, the weapon customization, shop and preview states map to
 * WeaponCustomization, and every other state maps to MainScene. These names must match root
 * GameObject names in the side list, or the lookup throws; applying the side that is already
 * current changes nothing.
 */
using CaltaTix.Legion;
using UnityEngine;

public class MainMenuSceneSideStateBehaviour : MonoBehaviour {
    MainMenuSceneSideBehaviour _sceneSideBehaviour;
    private MainMenuUiState _uiStateBehaviour;

    void Awake()
    {
        _sceneSideBehaviour = FindObjectOfType<MainMenuSceneSideBehaviour>();
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
    }

    void Start ()
    {
        
	}
	
	void Update () {
        UpdateState();
	}

    void UpdateState()
    {
        // Both lookups from Awake are required, so a missing controller throws every frame instead
        // of leaving the menu on a stale side.
        if (this._uiStateBehaviour == null)
        {
            throw new System.NullReferenceException("MainMenuUiState controller is missed");
        }

        string sceneName = string.Empty;
        switch (_uiStateBehaviour.UiState)
        {
            case MainMenuUiState.UserInterfaceState.Multiplayer:
                sceneName = "MultiplayerGameChooseScene";
                break;
            case MainMenuUiState.UserInterfaceState.WeaponCustomization:
            case MainMenuUiState.UserInterfaceState.WeaponShop:
            case MainMenuUiState.UserInterfaceState.WeaponPreview:
                sceneName = "WeaponCustomization";
                break;
            default:
                sceneName = "MainScene";
                break;
        }
        
        if(_sceneSideBehaviour == null)
        {
            throw new System.NullReferenceException("Scene side behaviour is missed");
        }

        _sceneSideBehaviour.SetSceneSideById(sceneName);
    }
}
