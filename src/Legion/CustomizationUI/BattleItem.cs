/*
 * Lets the player reposition and resize one on-screen control during HUD customization, and
 * mirrors zone controls when left-hand mode is on. In the main menu, Start captures the element's
 * original anchors, size and position. It then applies any saved position and size multiplier from
 * the game settings and wires pointer handlers onto an added EventTrigger. Drags move the element
 * by the pointer delta and reject moves that would leave the parent. On release the element snaps
 * back to its drag-start position if it overlaps another item. The handlers report drag state to
 * CustomizeTemplate and selection to CustomizeController, so both must be assigned before input
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using UnityEngine.Events;
using CaltaTix.Legion.Dom;

namespace Legion.CustomizationUI
{
	[System.Serializable]
	public class BattleItem : LegionBehaviour
	{
		public string ID;

        public CustomizationUIType Type;

	    public DragType DragType;

        #region Main References
        private RectTransform _rectTransform;
        private RectTransform _parentRectTransform;
        private EventTrigger _trigger;
        #endregion

        #region Customize Options
        public UITemplate CustomizeTemplate { get; set; }

        public CustomizeUIController CustomizeController { get; set; }
        #endregion

        #region Text
        public string TitleText;
        #endregion

        #region Slider Param
        public bool CanScale;
        public float MinScale = 0.5f;
        public float MaxScale = 2f;
        private float _scaleMultiplier = 1f;
        #endregion

        #region Socle
        public bool IsSocle;
        #endregion

        #region Attach Element
        public bool IsZoneStickMove;
        #endregion
        
        #region Transform Params
        /// <summary>
        /// Scale of the root RectTransform, used to turn local rect sizes into units comparable
        /// with world positions; it is read only on the main-menu path of Start.
        /// </summary>
        private Vector2 _canvasScale;
        /// <summary>
        /// Position recorded at drag start so that an overlapping drop can be undone.
        /// </summary>
        private Vector3 _lastPosition;

        /// <summary>
        /// Captured by PullDefaultValues before saved settings are applied; Reset restores them,
        /// SetScale multiplies _normalSize, and left-hand mirroring is computed from
        /// _normalRectAnchor.
        /// </summary>
        private Vector2 _normalPosition;
        private Vector2 _normalSize;
        private RectAnchor _normalRectAnchor;
        #endregion

        #region Drag Properties
        private bool _isDragProcess;
        public float ScaleMultiplier
        {
            get
            {
                return _scaleMultiplier;
            }
        }

        public bool IsDragProcess
        {
            get { return _isDragProcess; }
        }

        #endregion

        /// <summary>
        /// Last left-hand setting applied; it starts false, so if the setting is already on, the
        /// first Update mirrors the element.
        /// </summary>
        bool _isLeftHanderMode;

        public RectTransform ParentRectTransform
        {
            get { return _parentRectTransform; }
        }

        private void Awake()
        {
            _rectTransform = (RectTransform) transform;
        }

        private void Start()
        {
            // The parent is cached before the main-menu check, so ParentRectTransform is set on
            // every screen, while customization setup and input wiring happen only in the main
            // menu.
            _parentRectTransform = (RectTransform) _rectTransform.parent;

            if (!Utilities.IsMainMenu())
            {
                return;
            }

            AssignCustomizeOptions();
            AssignEvents();
            CalculateScale();
        }

        private void Update()
        {
            if (Utilities.IsTutorial()) return;

            // Polls the setting each frame and reapplies the layout only when it changes;
            // SendMessage reaches components on this GameObject that have an UpdateStickOrigin
            // method, and DontRequireReceiver keeps it silent when none exists.
            if (_isLeftHanderMode != CoreModel.GameSettings.LeftHanderMode)
            {
                UpdateSocleElement();
                UpdateLeftHanderMode();
                SendMessage("UpdateStickOrigin", SendMessageOptions.DontRequireReceiver);
                _isLeftHanderMode = CoreModel.GameSettings.LeftHanderMode;
            }
        }

        #region Customize Initializes

        public void AssignCustomizeOptions()
        {
            // Defaults must be captured first, because the later steps overwrite anchors, position
            // and size, and SetScale multiplies the captured size.
            PullDefaultValues();
            UpdateLeftHanderMode();
            UpdateScaleAndPosElements();
            UpdateSocleElement();
        }

        private void PullDefaultValues()
        {
            _normalRectAnchor = new RectAnchor(_rectTransform.anchorMin, _rectTransform.anchorMax);
            _normalSize = _rectTransform.sizeDelta;
            _normalPosition = _rectTransform.position;
        }

        private void UpdateSocleElement()
        {
            // Called after UpdateLeftHanderMode in both callers, so for a socle element the stored
            // socle anchors replace any mirrored anchors.
            if (CoreModel.GameSettings.CustomizeItems != null && IsSocle)
            {
                _rectTransform.anchorMin = CoreModel.GameSettings.CustomizeItems.SocleAnchor.Min;
                _rectTransform.anchorMax = CoreModel.GameSettings.CustomizeItems.SocleAnchor.Max;
            }
        }

        private void UpdateScaleAndPosElements()
        {
            if (CoreModel.GameSettings.CustomizeItems != null &&
                CoreModel.GameSettings.CustomizeItems.ContainsKey(ID))
            {
                // The stored entry's x and y become the world position and its z the size
                // multiplier; for example, a z of 1.5 turns a captured size of 100×50 into 150×75.
                transform.position = (Vector2) CoreModel.GameSettings.CustomizeItems[ID];
                SetScale(CoreModel.GameSettings.CustomizeItems[ID].z);
            }
        }

        private void UpdateLeftHanderMode()
        {
            // Only zone controls are mirrored. One touching the left edge (min x 0) moves to the
            // right edge, so normal x anchors 0–0.3 become 0.7–1. Otherwise it is stretched from
            // the left edge, so normal x 0.6–1 become 0–0.4. A negative x scale flips the visuals
            // horizontally.
            if (Type == CustomizationUIType.ZoneControl)
            {
                if (CoreModel.GameSettings.LeftHanderMode)
                {
                    if (_normalRectAnchor.Min.x <= 0)
                    {
                        _rectTransform.anchorMin = new Vector2(1 - _normalRectAnchor.Max.x, _normalRectAnchor.Min.y);
                        _rectTransform.anchorMax = new Vector2(1, _normalRectAnchor.Max.y);
                        _rectTransform.localScale = new Vector3(-1, 1, 1);
                    }
                    else
                    {
                        _rectTransform.anchorMin = new Vector2(0, _normalRectAnchor.Min.y);
                        _rectTransform.anchorMax = new Vector2(1 - _normalRectAnchor.Min.x, _normalRectAnchor.Max.y);
                        _rectTransform.localScale = new Vector3(-1, 1, 1);
                    }
                }
                else
                {
                    _rectTransform.anchorMin = _normalRectAnchor.Min;
                    _rectTransform.anchorMax = _normalRectAnchor.Max;
                    _rectTransform.localScale = Vector3.one;
                }
            }
        }

        private void CalculateScale()
        {
            _canvasScale = transform.root.GetComponent<RectTransform>().localScale;
        }

        private void AssignEvents()
        {
            _trigger = gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry downEvent = new EventTrigger.Entry();
            downEvent.eventID = EventTriggerType.PointerDown;
            downEvent.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
            _trigger.triggers.Add(downEvent);

            EventTrigger.Entry dragEvent = new EventTrigger.Entry();
            dragEvent.eventID = EventTriggerType.Drag;
            dragEvent.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
            _trigger.triggers.Add(dragEvent);

            EventTrigger.Entry beginDragEvent = new EventTrigger.Entry();
            beginDragEvent.eventID = EventTriggerType.BeginDrag;
            beginDragEvent.callback.AddListener((data) => { OnBeginDrag((PointerEventData)data); });
            _trigger.triggers.Add(beginDragEvent);

            EventTrigger.Entry endDragEvent = new EventTrigger.Entry();
            endDragEvent.eventID = EventTriggerType.EndDrag;
            endDragEvent.callback.AddListener((data) => { OnEndDrag((PointerEventData)data); });
            _trigger.triggers.Add(endDragEvent);
        }
        #endregion

        public void RemoveBehaviours()
        {
            // GetComponentsInChildren with true includes this object and inactive descendants, so
            // every Button, EventTrigger, StickControl and IgnoreClicks under the element is
            // destroyed and it stops reacting to input.
            foreach (Button button in GetComponentsInChildren<Button>(true))
            {
                Destroy(button);
            }

            foreach (EventTrigger trigger in GetComponentsInChildren<EventTrigger>(true))
            {
               Destroy(trigger);
            }

			foreach (StickControl trigger in GetComponentsInChildren<StickControl>(true))
			{
				Destroy(trigger);
			}

            foreach (IgnoreClicks trigger in GetComponentsInChildren<IgnoreClicks>(true))
            {
                Destroy(trigger);
            }
		}

        #region Public Methods (USED IN UI ELEMENT)
        public void SetScale(float multiplier)
        {
            _scaleMultiplier = multiplier;
            _rectTransform.sizeDelta = _normalSize * multiplier;
        }

		/// <summary>
		/// Restores the captured anchors, size and world position; the stored multiplier and
		/// localScale are left as they are.
		/// </summary>
		public void Reset()
		{
			_rectTransform.anchorMin = _normalRectAnchor.Min;
			_rectTransform.anchorMax = _normalRectAnchor.Max;
			_rectTransform.sizeDelta = _normalSize;
			_rectTransform.position = _normalPosition;
		}

		public void OnBeginDrag(PointerEventData pointerData)
        {
	        // Zone controls cannot be dragged, since every drag handler returns for them, though
	        // pointer down still selects them.
	        if (Type == CustomizationUIType.ZoneControl)
	        {
		        return;
	        }
			_lastPosition = _rectTransform.position;
            _isDragProcess = true;
            CustomizeTemplate.OnUpdateDragStatus();
        }

        public void OnEndDrag(PointerEventData pointerData)
        {
			if (Type == CustomizationUIType.ZoneControl)
			{
				return;
			}
			// A drop onto another item is undone by restoring the drag-start position;
			// anchor-driven items then recompute anchors so they match the restored position.
			if (IsElementInOther ())
			{
                _rectTransform.position = _lastPosition;
                if (DragType == DragType.Anchor)
                {
                    RecalculateAnchors();
                }
			}
            _isDragProcess = false;
            CustomizeTemplate.OnUpdateDragStatus();
        }

        public void OnDrag(PointerEventData pointerData)
        {
			if (Type == CustomizationUIType.ZoneControl)
			{
				return;
			}
            // The pointer delta is added to the world position. If either resulting corner would
            // leave the parent, the whole move is discarded for this event rather than clamped.
            // For example, at x 950 with a scaled width of 100 in a parent spanning 0–1000, a
            // delta of +10 puts the right edge at 1010, so the element stays put.
            Vector2 position = _rectTransform.position;
            position.x += pointerData.delta.x;
            position.y += pointerData.delta.y;

            var elementSize = GetElementSize (_rectTransform);

            if (IsElementOutsideRect(position, elementSize))
            {
                return;
            }

            _rectTransform.position = position;

            if (DragType == DragType.Anchor)
            {
                RecalculateAnchors();
            }
            _isDragProcess = true;
            CustomizeTemplate.OnUpdateDragStatus();
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Blocker elements are neither selected nor reported; other elements clear the drag
            // flag before the controller is told of the selection.
            if (Type == CustomizationUIType.BlockerElement)
            {
                return;
            }
            _isDragProcess = false;
            CustomizeTemplate.OnUpdateDragStatus();
            CustomizeController.OnItemSelected(this);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Folds the current offsets into the anchors, so the element keeps its rectangle but is
        /// now placed by parent fractions. For example, with a parent 1000 wide, anchorMin.x 0.2
        /// and offsetMin.x 50, the new anchorMin.x is 0.25 and the offset becomes 0. The parent
        /// must have non-zero width and height.
        /// </summary>
        private void RecalculateAnchors()
        {
            Vector2 oldMin = _rectTransform.offsetMin;
            Vector2 oldMax = _rectTransform.offsetMax;

            Vector2 oldAnchorMin = _rectTransform.anchorMin;
            Vector2 oldAnchorMax = _rectTransform.anchorMax;

            float parentWight = _parentRectTransform.rect.width;
            float parentHeight = _parentRectTransform.rect.height;

            Vector2 newAnchorsMin = new Vector2(oldAnchorMin.x + (oldMin.x / parentWight),
                oldAnchorMin.y + (oldMin.y / parentHeight));
            Vector2 newAnchorsMax = new Vector2(oldAnchorMax.x + (oldMax.x / parentWight),
                oldAnchorMax.y + (oldMax.y / parentHeight));

            _rectTransform.anchorMin = newAnchorsMin;
            _rectTransform.anchorMax = newAnchorsMax;
            _rectTransform.offsetMin = new Vector2(0, 0);
            _rectTransform.offsetMax = new Vector2(0, 0);
            // With both offsets zero, sizeDelta and anchoredPosition are zero, so centering the
            // pivot does not move the rectangle.
            _rectTransform.pivot = new Vector2(0.5f, 0.5f);
        }

        #region Calculate Rect Parameters

        private Vector2 GetElementSize(RectTransform rectTransform)
        {
            return new Vector2(rectTransform.rect.width * _canvasScale.x, rectTransform.rect.height * _canvasScale.y);
        }

        /// <summary>
        /// Treats rect.x and rect.y as a center and shifts them to the lower-left corner. It then
        /// returns true if any of the four corners of rectTransform, built from its world position
        /// and scaled half-size, lies inside.
        /// </summary>
        private bool IsElementInRect(RectTransform rectTransform, Rect rect)
        {
            rect = new Rect(rect.x - rect.width / 2f, rect.y - rect.height / 2f, rect.width, rect.height);
            Vector2 pointRightUp = new Vector2(
                                       rectTransform.position.x + rectTransform.rect.width * _canvasScale.x / 2f,
                                       rectTransform.position.y - rectTransform.rect.height * _canvasScale.y / 2f);
            Vector2 pointLeftUp = new Vector2(rectTransform.position.x - rectTransform.rect.width * _canvasScale.x / 2f,
                                      rectTransform.position.y + rectTransform.rect.height * _canvasScale.y / 2f);
            Vector2 pointRightDown = new Vector2(
                                         rectTransform.position.x + rectTransform.rect.width * _canvasScale.x / 2f,
                                         rectTransform.position.y + rectTransform.rect.height * _canvasScale.y / 2f);
            Vector2 pointLeftDown = new Vector2(
                                        rectTransform.position.x - rectTransform.rect.width * _canvasScale.x / 2f,
                                        rectTransform.position.y - rectTransform.rect.height * _canvasScale.y / 2f);
            return rect.Contains(pointRightUp) || rect.Contains(pointLeftUp) || rect.Contains(pointRightDown) || rect.Contains(pointLeftDown);
        }

        private bool IsElementOutsideRect(Vector2 position, Vector2 size)
        {
			// Parent bounds in world units, taking the parent's position as its center; the moved
			// element's upper-right and lower-left corners must both lie inside.
			Rect parentRect = new Rect(_parentRectTransform.position.x - _parentRectTransform.rect.width * _canvasScale.x / 2f,
                                _parentRectTransform.position.y - _parentRectTransform.rect.height * _canvasScale.y / 2f,
                                _parentRectTransform.rect.width * _canvasScale.x ,_parentRectTransform.rect.height * _canvasScale.y);

			return !parentRect.Contains (position + size / 2.0f) || !parentRect.Contains (position - size / 2.0f); 
        }


		/// <summary>
		/// Scans every other non-zone item and tests corner containment in both directions, because
		/// a small item lying fully inside a large one has no large-item corner inside the small
		/// one. The |= keeps a hit once found while the loop finishes.
		/// </summary>
		private bool IsElementInOther(){

			bool isInOtherElement = false;
			for (int i = 0; i < CustomizeController.Items.Length; ++i) {

				var element = CustomizeController.Items [i];
				if (element == this) {
					continue;
				}

				if (element.Type == CustomizationUIType.ZoneControl) {
					continue;
				}
				var rect = new Rect (_rectTransform.position.x, _rectTransform.position.y, 
					_rectTransform.sizeDelta.x * _canvasScale.x, _rectTransform.sizeDelta.y * _canvasScale.y);;

				var elementRect = new Rect (element._rectTransform.position.x, element._rectTransform.position.y, 
					element._rectTransform.sizeDelta.x * _canvasScale.x, element._rectTransform.sizeDelta.y * _canvasScale.y);;

				isInOtherElement |= IsElementInRect (element._rectTransform, rect) 
					|| IsElementInRect (_rectTransform, elementRect);
			}
			return isInOtherElement;
		}

        #endregion
        #endregion
	}
}
