using UnityEngine;

/// <summary>
/// Turns the customization camera toward a focus point each frame and registers it as the flare
/// batch's game camera while enabled. Start records the starting pose; clearing the focus point
/// restores that pose, and with no focus the camera aims at its own starting position.
/// MovementUpdate applies horizontal drag, and ClampMovement keeps the camera within one unit of
/// its start.
/// </summary>
public class WeaponCustomizationCamera : MonoBehaviour
{
    public bool EnableDragging = true;

    private float _speed = 5f;
    private Vector2 _movementVector2 = Vector2.zero;
    private Vector2 _movementMaximum = new Vector2(-1, 1);

    private ProFlareBatch _proFlareBatch;

    private Quaternion _defaultRotation;
    private Vector3 _defaultPosition;

    public Transform FocusPoint
    {
        get
        {
            return _focusPoint;
        }
        set
        {
            // Setting null when already null is ignored; setting null after a point resets the
            // pose at once.
            if (_focusPoint == null && value == null) return;

            _focusPoint = value;
            if (_focusPoint == null) Reset();
        }
    }

    private float _movementMouse;

    private Transform _focusPoint;

    public Camera Camera
    {
        get
        {
            if (_camera == null) _camera = GetComponent<Camera>();
            return _camera;
        }
    }
    private Camera _camera;

    void Awake()
    {
        _proFlareBatch = FindObjectOfType<ProFlareBatch>();
    }

    // Use this for initialization
    void Start()
    {
        _defaultRotation = transform.rotation;
        _defaultPosition = transform.position;
    }

    void Reset()
    {
        transform.rotation = _defaultRotation;
        transform.position = _defaultPosition;
    }

    /// <summary>
    /// Awake finds the flare batch before OnEnable runs, so it is available here.
    /// </summary>
    void OnEnable()
    {
        _proFlareBatch.GameCamera = Camera;
        _proFlareBatch.GameCameraTrans = Camera.transform;
    }

    void OnDisable()
    {
        // Clears the flare batch only if it still points at this camera, so another camera that
        // took over stays registered.
        if (_proFlareBatch.GameCamera == Camera)
        {
            _proFlareBatch.GameCamera = null;
            _proFlareBatch.GameCameraTrans = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateFocusPoint();
    }

    private void UpdateFocusPoint()
    {
        Vector3 lookAt = _defaultPosition;
        if (FocusPoint != null)
        {
            lookAt = FocusPoint.position;
        }

        Vector3 dir = lookAt - transform.position;
        if (dir != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(dir);
            // Eases toward the target: at 60 frames per second t is about 0.1, covering roughly a
            // tenth of the remaining angle each frame. A zero direction, such as aiming at its own
            // position, keeps the current rotation.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 6);
        }
    }

    void MovementUpdate()
    {
        if (!EnableDragging) return;

        if (Application.isMobilePlatform)
        {
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // The touch delta is inverted and scaled: a 10 pixel move gives -0.25, which is
                // scaled again by _speed and frame time below.
                _movementVector2 = -Input.GetTouch(0).deltaPosition * _speed / 200;
            }
            else
            {
                _movementVector2 *= 0.99f * Time.deltaTime;
            }
        }
        else if (Application.isEditor)
        {
            if (Input.GetMouseButton(0))
            {
                _movementMouse -= Input.GetAxis("Mouse X") * _speed * 2 * Time.deltaTime;
            }
            else
            {
                _movementMouse *= 0.99f * Time.deltaTime;
            }

            _movementVector2 = new Vector2(Input.GetAxis("Horizontal") / 2 + _movementMouse, 0);
        }

        transform.Translate(_movementVector2.x * _speed * Time.deltaTime, 0, 0);
    }

    void ClampMovement()
    {
        Vector3 pos = transform.position;
        // x stays within one unit of the start, so a start x of 3 allows 2 to 4; y and z are
        // pinned to the start.
        pos.x = Mathf.Clamp(pos.x, _defaultPosition.x + _movementMaximum.x, _defaultPosition.x + _movementMaximum.y);
        pos.y = _defaultPosition.y;
        pos.z = _defaultPosition.z;
        transform.position = pos;
    }

    public void SetFocusPoint(Transform point)
    {
        FocusPoint = point;
    }
}
