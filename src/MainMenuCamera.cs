/*
 * Drives the main-menu camera. While enabled it registers itself as the lens-flare batch's game
 * camera, and each frame it sets animator parameters that follow the menu UI state.
 */
using CaltaTix.Legion;
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
    private ProFlareBatch _proFlareBatch;
    private Photon_MainMenu _photonMainMenu;
    private MainMenuUiState _uiStateBehaviour;
    private Animator Animation;

    private void Awake()
    {
        _proFlareBatch = FindObjectOfType<ProFlareBatch>();
    }

    private void Start()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _photonMainMenu = FindObjectOfType<Photon_MainMenu>();
        Animation = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        _proFlareBatch.GameCamera = GetComponent<Camera>();
        _proFlareBatch.GameCameraTrans = transform;
    }

    /// <summary>
    /// Clears the flare camera only if it still points at this camera, so a camera enabled later
    /// keeps its registration.
    /// </summary>
    private void OnDisable()
    {
        if (_proFlareBatch.GameCamera == GetComponent<Camera>())
        {
            _proFlareBatch.GameCamera = null;
            _proFlareBatch.GameCameraTrans = null;
        }
    }

    /// <summary>
    /// Start must have found the UI state controller. The PlayGame and LoadingCompleted triggers
    /// are set again on every frame spent in those states, and the Inventory bool mirrors whether
    /// the UI is in Inventory.
    /// </summary>
    void Update()
    {
        if (this._uiStateBehaviour == null)
        {
            throw new System.NullReferenceException("MainMenuUiState controller is missed");
        }
        
        if (Animation != null)
        {
            switch (_uiStateBehaviour.UiState)
            {
                case MainMenuUiState.UserInterfaceState.PlayGame:
                    Animation.SetTrigger("PlayGame");
                    break;
                case MainMenuUiState.UserInterfaceState.MainMenu:
                    Animation.SetTrigger("LoadingCompleted");
                    break;
                case MainMenuUiState.UserInterfaceState.Inventory:
                    break;
            }

            Animation.SetBool("Inventory", _uiStateBehaviour.UiState == MainMenuUiState.UserInterfaceState.Inventory);
        }
    }

    public void StateAnimator(bool state)
    {
        GetComponent<Animator>().enabled = state;
    }
}
