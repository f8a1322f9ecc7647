/*
 * Drives the 3D weapon preview on the customization screen. Each frame it copies the controller's
 * current item, and a change to another item restores the transform and camera zoom captured in
 * Start. While customization is active, it turns pinch or scroll input into a clamped zoom target
 * that the camera field of view eases toward. It also spins the weapon model around world Y from
 * smoothed drag speed, aims the camera at the selected gadget slot, and eases the model toward the
 * local position its behaviour reports.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using CaltaTix.Legion.UI;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;

public class WeaponCustomizationWeaponTransformBehaviour : MonoBehaviour
{
    public bool InteractibleRotate;

	[Header("Camera setu automaticly")]
	public WeaponCustomizationCamera _weaponCustomizationCamera;
	
    private WeaponCustomizationController _weaponCustomization;
	private Vector3 _defaultPosition;
	private Quaternion _defaultRotation;
	private Vector3 _theSpeed;
	private Vector3 _avgSpeed;
	private Vector3 _avgSpeedRef;
	private Vector3 _weaponPositionRef;
	private IItem _currentItem;
	public IItem CurrentItem {
		get {
			return _currentItem;
		}
		set {
			// Also fires on every null assignment; Update assigns each frame and OnItemChange
			// ignores null, so only a change to another item triggers a reset.
			if (_currentItem != value || value == null) {
				_currentItem = value;
				OnItemChange (value);
			}
		}
	}
	[Header("Focus Point")]
	public GadgetSlot _cameraFocusPoint = GadgetSlot.None;
	
	[Header("Can interact with movements?")]
	public bool InteractibleZoom = true;
	private float rotationSpeed = 10;
	private float lerpSpeed = 1;

    [Header("Weapon change position")]
    private Vector3 _weaponPosition = Vector3.zero;
    public float _weaponPositionChangeSpeed = 0.1f;

	[Header("Weapon position and rotation per reload")]
	public float _zoomFactorSpeed = 30;
	public float _zoomRealFactorSmooth = .2f;
    private float _zoomFactor;
	private float _zoomRealFactor;
	private float _zoomRealFactorRef;
    private float ZoomObjectBounds {
		get {
			if (_weaponCustomization == null
				|| _weaponCustomization.CurrentItem == null) {
				return 0;
			}
			// Weighted bounds: for example, (50, 25, 1) gives 2 + 1 + 8 = 11, and UpdateZoomFactor
			// then clamps the result to 0–15.
			float result = Mathf.Abs (_weaponCustomization.WeaponBounds.x / 25.0f)
			+ Mathf.Abs (_weaponCustomization.WeaponBounds.y / 25.0f)
			+ Mathf.Abs (_weaponCustomization.WeaponBounds.z * 8.0f);
			return result;
		}
	}
	private float ZoomFactor {
		get {
			return _zoomFactor;
		}
		set {
            float boundBoxFactor = 1f;
            if (_weaponCustomization.CurrentWeaponCustomizationBehaviour != null)
            {
                boundBoxFactor = _weaponCustomization.CurrentWeaponCustomizationBehaviour.GetBoundBoxFactor();
            }

			// The lower limit is 12 with no gadget focus or Camo, and otherwise 10 times the
			// weapon's bound-box factor; the upper limit is 20. A factor of 1.5 gives a focused
			// range of 15–20.
			_zoomFactor = Mathf.Clamp (value, 
				(_cameraFocusPoint == GadgetSlot.None || _cameraFocusPoint == GadgetSlot.Camo ? 12f
					: 10f * boundBoxFactor),
				20);
		}
	}
	private float ZoomRealFactor {
		get {
			return _zoomRealFactor;
		}
		set {
			_zoomRealFactor = value;
			if (_weaponCustomizationCamera != null) {
				_weaponCustomizationCamera.Camera.fieldOfView = _zoomRealFactor;
			}
		}
	}
	private float _zoomDefault;
	private bool _isInitialized;
	private float _dpiFactor = 1f;

	private void Awake ()
	{
	    _weaponCustomization = GetComponent<WeaponCustomizationController>();
		if (_weaponCustomizationCamera == null) {
			_weaponCustomizationCamera = FindObjectOfType<WeaponCustomizationCamera> ();
		}
        var dpi = Screen.dpi;
        // A 480 dpi screen gives 2, doubling touch rotation speed; an unreported dpi of 0 falls
        // back to 1.
        _dpiFactor = dpi == 0 ? 1f : dpi / 240f; //выход за пределы 0...1
	}
	
	private void Start ()
	{
		if (_weaponCustomizationCamera != null) {
			_zoomDefault = _weaponCustomizationCamera.Camera.fieldOfView;
		}
		// Captured once here; Reset does nothing before this point, so it never restores unset
		// defaults.
		_defaultPosition = transform.position;
		_defaultRotation = transform.rotation; 
		_isInitialized = true;
	}
	
	private void Update()
	{
	    // Synced before the active check, so an item change resets the view even while
	    // customization is inactive.
	    CurrentItem = _weaponCustomization.CurrentItem;
		
	    if (!_weaponCustomization.IsCustomizeActive()) return;
		
		UpdateMovement ();
	}

	private void UpdateMovement ()
	{
		ZoomWeapon ();
	    RotateWeapon ();
	    FocusWeapon();
		UpdateWeaponPosition ();
	}

	private void UpdateWeaponPosition ()
	{
		if (_weaponCustomization.CurrentWeaponCustomizationBehaviour == null) {
			return;
		}
		// SmoothDamp keeps its velocity in _weaponPositionRef between frames, and
		// _weaponPositionChangeSpeed is the smoothing time in seconds.
		_weaponCustomization.CurrentWeaponCustomizationBehaviour.transform.localPosition =
			Vector3.SmoothDamp (_weaponCustomization.CurrentWeaponCustomizationBehaviour.transform.localPosition,
				_weaponCustomization.CurrentWeaponCustomizationBehaviour.GetWeaponPosition (), ref _weaponPositionRef, 
				_weaponPositionChangeSpeed);
	}

	private void OnItemChange (IItem newItem)
	{
		if (newItem == null ) {
			return;
		}
		Reset ();
	}

	public void Reset ()
	{
		if (!_isInitialized) {
			return;
		}
		ResetWeapon ();
		ResetZoomToDefault ();
	}

	private void ResetWeapon ()
	{
		transform.position = _defaultPosition;
		transform.rotation = _defaultRotation;
	}

	private void FocusWeapon ()
	{
		Transform target = null;
		// Sight, Muzzle, Grip and Cage aim at the first gadget of the matching list; any other
		// slot passes a null target to the camera.
		switch (_cameraFocusPoint) {
		case GadgetSlot.Sight:
			target = _weaponCustomization.CurrentWeaponCustomizationBehaviour._aimGadget
                .First().GetGadgetOrHolderTransform();
			break;
		case GadgetSlot.Muzzle:
		    target = _weaponCustomization.CurrentWeaponCustomizationBehaviour._barrelGadget
                .First().GetGadgetOrHolderTransform();
			break;
		case GadgetSlot.Grip:
            target = _weaponCustomization.CurrentWeaponCustomizationBehaviour._holderGadget
                .First().GetGadgetOrHolderTransform();
            break;
		case GadgetSlot.Cage:
            target = _weaponCustomization.CurrentWeaponCustomizationBehaviour._cageGadget
                .First().GetGadgetOrHolderTransform();
            break;
		}
		if (_weaponCustomizationCamera != null) {
			_weaponCustomizationCamera.SetFocusPoint (target);
		}
	}

	private void RotateWeapon(){
		if (InteractibleRotate) {
			if (Application.isMobilePlatform) {
				if( Input.touchCount > 0 && Input.touchCount < 2 
					&& Input.GetTouch (0).phase == TouchPhase.Moved ) {
					// Only a single moving touch rotates. Its pixel delta is negated, divided by
					// 10 and scaled by the dpi factor. _avgSpeed eases toward it over 0.1 s and
					// decays to zero over 0.2 s once the touch stops moving.
					_theSpeed = new Vector3 (-Input.GetTouch (0).deltaPosition.x / 10.0f, 
						-Input.GetTouch (0).deltaPosition.y / 10.0f, 0f) * _dpiFactor;
				    _avgSpeed = Vector3.SmoothDamp(_avgSpeed, _theSpeed, ref _avgSpeedRef, 0.1f);
				}
				else{
					_avgSpeed = Vector3.SmoothDamp (_avgSpeed, Vector3.zero, ref _avgSpeedRef, .2f);
				}
			}
			else{
                if (Input.GetMouseButton(0)) {
					_theSpeed = new Vector3 (-Input.GetAxis ("Mouse X"), Input.GetAxis ("Mouse Y"), 0f);
				    _avgSpeed = Vector3.SmoothDamp(_avgSpeed, _theSpeed, ref _avgSpeedRef, 0.1f);
				}
				else{
					_avgSpeed = Vector3.SmoothDamp(_avgSpeed, Vector3.zero, ref _avgSpeedRef, .2f);
				}
			}
		}
		// Only the x speed is used, applied as a world-Y spin times rotationSpeed; spinning pauses
		// while the pointer is over UI.
		if (_weaponCustomization.CurrentWeaponCustomizationBehaviour != null
            && !EventSystem.current.IsPointerOverGameObject ()) {
            _weaponCustomization.CurrentWeaponCustomizationBehaviour.transform.Rotate(
            new Vector3(0, _avgSpeed.x * rotationSpeed, 0), Space.World);
		}

        // Overwrites this transform's position every frame with a drift of at most 0.005, 0.007
        // and 0.01 units from the default.
        transform.position = _defaultPosition + new Vector3(
                                 Mathf.PingPong(Time.time, 5f),
                                 Mathf.PingPong(Time.time, 7f),
                                 Mathf.PingPong(Time.time, 10f)) * 0.001f;
	}
	
	private void ZoomWeapon ()
	{
		if (Application.isEditor 
			|| Application.platform == RuntimePlatform.WindowsPlayer)
        {
	        if (InteractibleZoom)
	        {
	            // Subtracted so that scrolling up lowers the factor and narrows the view.
	            ZoomFactor -= Input.GetAxis("Mouse ScrollWheel") * _zoomFactorSpeed;
	        }
	    }
	    else if( Input.touchCount == 2 && InteractibleZoom)
		{
			var touchZero = Input.GetTouch (0);
			var touchOne = Input.GetTouch (1);
			var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
			var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
			// Positive when the fingers close in, which widens the view: a gap shrinking from 120
			// to 100 pixels adds 20 × 30 = 600, which the setter clamps to 20.
			var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			ZoomFactor += deltaMagnitudeDiff * _zoomFactorSpeed;
		}
		UpdateZoomFactor ();
	}
	
	private void UpdateZoomFactor ()
	{
        float boundBoxFactor = 1f;
        if (_weaponCustomization.CurrentWeaponCustomizationBehaviour != null)
        {
            boundBoxFactor = _weaponCustomization.CurrentWeaponCustomizationBehaviour.GetBoundBoxFactor();
        }
        // The target field of view is the zoom factor plus the clamped bounds, minus 15 when a
        // gadget is focused, times the bound-box factor. For example, factor 12, bounds 11, no
        // focus and factor 1 give 23, while Sight focus with factor 10 gives 6.
        ZoomRealFactor = Mathf.SmoothDamp (ZoomRealFactor, 
		                                   (ZoomFactor + Mathf.Clamp(ZoomObjectBounds, 0, 15) 
		                                    - (_cameraFocusPoint == GadgetSlot.None || _cameraFocusPoint == GadgetSlot.Camo ? 0 : 15))
                                                    * boundBoxFactor, ref _zoomRealFactorRef, _zoomRealFactorSmooth);
	}

	private void ResetZoomToDefault ()
	{
		// ZoomFactor goes through the setter's clamp, so a default field of view of 60 becomes 20,
		// while the camera snaps straight to 60 and then eases toward the new target.
		ZoomFactor = _zoomDefault;
		ZoomRealFactor = _zoomDefault;
	}

	public void SetFocusPoint (GadgetSlot focusPoint)
	{
		_cameraFocusPoint = focusPoint;
    }
}
