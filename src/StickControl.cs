using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch stick of the battle HUD. A movement stick gives the InputHandler the finger's offset from
/// the stick's origin over Radius (each axis in -1..1); the origin is where the finger went down,
/// or the stick's centre with the fixed-stick setting. A look stick (IsLookStick) gives each drag
/// delta as look input.
/// </summary>
public class StickControl : LegionBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public bool IsLookStick;
    public float Radius = 100f;

    private InputHandler _inputHandler;
    private Vector2 _origin;

    private void Start()
    {
        _inputHandler = FindObjectOfType<InputHandler>();
        UpdateStickOrigin();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CoreModel == null || !CoreModel.GameSettings.FixedStick)
        {
            _origin = eventData.position;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_inputHandler == null)
        {
            return;
        }
        if (IsLookStick)
        {
            _inputHandler.SetAiming(eventData.delta);
        }
        else
        {
            _inputHandler.SetMovement((eventData.position - _origin) / Radius);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_inputHandler != null && !IsLookStick)
        {
            _inputHandler.SetMovement(Vector2.zero);
        }
        UpdateStickOrigin();
    }

    /// <summary>
    /// Also sent by the HUD layout when it moves the stick (left-hander mode).
    /// </summary>
    private void UpdateStickOrigin()
    {
        _origin = transform.position;
    }
}
