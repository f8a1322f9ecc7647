using CaltaTix.Legion.UI;
using UnityEngine;

/// <summary>
/// Crouching of the local player, toggled by the HUD's crouch button. Crouching lowers the
/// character controller to _crouchHeightFactor of its height; the player, its HUD icon and the
/// network state follow IsCrouched.
/// </summary>
public class CrouchingController : MonoBehaviour
{
    [SerializeField]
    private float _crouchHeightFactor = 0.6f;

    private CharacterController _characterController;
    private InputHandler _inputHandler;
    private float _standHeight;
    private Vector3 _standCenter;

    public bool IsCrouched { get; private set; }

    private void Awake()
    {
        _characterController = GetComponent<CharacterController>();
        if (_characterController != null)
        {
            _standHeight = _characterController.height;
            _standCenter = _characterController.center;
        }
    }

    private void Start()
    {
        _inputHandler = FindObjectOfType<InputHandler>();
    }

    private void Update()
    {
        if (_inputHandler != null && _inputHandler.Crouch)
        {
            SetCrouched(!IsCrouched);
        }
    }

    private void OnDestroy()
    {
        // Removing the component (as the tutorial does) leaves the player standing.
        if (IsCrouched)
        {
            SetCrouched(false);
        }
    }

    /// <summary>
    /// Stands up, as after a respawn.
    /// </summary>
    public void Reset()
    {
        if (IsCrouched)
        {
            SetCrouched(false);
        }
    }

    private void SetCrouched(bool crouched)
    {
        IsCrouched = crouched;
        if (_characterController != null)
        {
            // The feet stay where they are: the centre drops by half the height lost.
            float height = crouched ? _standHeight * _crouchHeightFactor : _standHeight;
            _characterController.height = height;
            _characterController.center = _standCenter - new Vector3(0f, (_standHeight - height) * 0.5f, 0f);
        }

        MSPFps fps = GetComponent<MSPFps>();
        if (fps != null)
        {
            fps.OnCrouchStateChanged(crouched);
        }
        if (UIBattleInterface.instance != null && UIBattleInterface.instance.PlayerUiCrouching != null)
        {
            UIBattleInterface.instance.PlayerUiCrouching.SetCrouchingInfo(crouched);
        }
    }
}
