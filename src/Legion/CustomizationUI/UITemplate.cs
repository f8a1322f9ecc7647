/*
 * Overlay placed on each cloned HUD item of the customisation screen. It colours the item by type
 * and selection state, and shows a title and a scale slider while selected. Slider changes reach
 * the item through OnScaleChange. Colours come from the _colors table matched on
 * CustomizationUIType. Start reads CustomizeItem, so that must be assigned before the first frame.
 */
using I2.Loc;
using CaltaTix.Legion;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Legion.CustomizationUI
{
    public class UITemplate : MonoBehaviour
    {
        [SerializeField]
        private Text _text;

        [SerializeField]
        private ScaleBar _scaleBar;

        [SerializeField]
        private CustomizationColor[] _colors;

        private RectTransform _rectTransform;
        private RectTransform _scaleRectTransform;
        private Image _image;
        private bool _isSelected;
        private CustomizationColor _currentColor;
        private CustomizationColor _blockerColor;

        /// <summary>
        /// Initial vertical offset of the scale bar, reused with flipped sign when FixedUpdate
        /// moves the bar to the other edge.
        /// </summary>
        private float _defaultScaleBarPosY;

        public BattleItem CustomizeItem
        {
            get;
            set;
        }

        private void Awake()
        {
            _rectTransform = (RectTransform)transform;
            _scaleRectTransform = (RectTransform)_scaleBar.transform;
            _image = GetComponent<Image>();
            _defaultScaleBarPosY = _scaleRectTransform.anchoredPosition.y;
        }

        /// <summary>
        /// Activation can happen before Start sets range and value, so this first label may show
        /// the slider's initial value until Start refreshes it.
        /// </summary>
        private void OnEnable()
        {
            UpdateTextScaleBar();
        }

        private void Start()
        {
            // Range goes in before the value, so the Slider does not clamp the item's scale to its
            // old bounds; a scale of 1.8 against the default 0–1 range would become 1.
            _scaleBar.SetRangeValues(CustomizeItem.MinScale, CustomizeItem.MaxScale);
            _scaleBar.Value = CustomizeItem.ScaleMultiplier;
            _scaleBar.gameObject.SetActive(false);
            UpdateTextScaleBar();

            if (!string.IsNullOrEmpty(CustomizeItem.TitleText))
            {
                _text.text = ScriptLocalization.Get(CustomizeItem.TitleText, false);
            }

            // FirstOrDefault yields null when no entry matches, so both colours are optional and
            // each later use checks for null.
            _currentColor = _colors.FirstOrDefault(color => color.Type == CustomizeItem.Type);
            _blockerColor = _colors.FirstOrDefault(color => color.Type == CustomizationUIType.BlockerElement);
            if (_currentColor != null)
            {
                _image.color = _currentColor.NormalColor;
            }

            transform.localScale = transform.parent.localScale;
            UpdateTitleObject();
        }

        /// <summary>
        /// Keeps the scale bar on screen. Above the screen top, it is anchored to the bottom edge
        /// with the offset negated; below zero, it goes back to the top edge with the original
        /// offset. A default offset of 60 becomes -60 at the bottom.
        /// </summary>
        private void FixedUpdate()
        {
            if (_scaleRectTransform.position.y > Screen.height)
            {
                _scaleRectTransform.anchoredPosition = new Vector2(0, -_defaultScaleBarPosY);
                _scaleRectTransform.anchorMin = new Vector2(_scaleRectTransform.anchorMin.x, 0);
                _scaleRectTransform.anchorMax = new Vector2(_scaleRectTransform.anchorMax.x, 0);
            }
            else if (_scaleRectTransform.position.y < 0)
            {
                _scaleRectTransform.anchoredPosition = new Vector2(0, _defaultScaleBarPosY);
                _scaleRectTransform.anchorMin = new Vector2(_scaleRectTransform.anchorMin.x, 1);
                _scaleRectTransform.anchorMax = new Vector2(_scaleRectTransform.anchorMax.x, 1);
            }
        }

        private void UpdateTitleObject()
        {
            _text.transform.parent.gameObject.SetActive(_isSelected && !string.IsNullOrEmpty(CustomizeItem.TitleText));
        }

        private void UpdateScaleBar()
        {
            if (_isSelected)
            {
                // Shown only for a selected InteractibleControl that can scale and is not being dragged.
                _scaleBar.gameObject.SetActive(CustomizeItem.Type == CustomizationUIType.InteractibleControl && CustomizeItem.CanScale && !CustomizeItem.IsDragProcess);
            }
            else
            {
                _scaleBar.gameObject.SetActive(false);
            }
        }

        public void SetScaleValue(float value)
        {
            _scaleBar.Value = value;
            UpdateTextScaleBar();
        }

        private void UpdateTextScaleBar()
        {
            // Shows the slider value as a rounded percentage: 1.234 gives 123.
            _scaleBar.SetText(CaltaTix.Legion.Utilities.Format(ScriptLocalization.Get("ElementSize", false), Mathf.Round(_scaleBar.Value * 100)));
        }

        public void OnUpdateDragStatus()
        {
            UpdateScaleBar();
        }

        /// <summary>
        /// Sets the normal or selected colour, then refreshes scale bar and title; the controller
        /// may afterwards override the colour through HighlightBlocker.
        /// </summary>
        public void SetSelected(bool state)
        {
            _isSelected = state;
            if (_currentColor != null)
            {
                _image.color = state ? _currentColor.SelectedColor : _currentColor.NormalColor;
            }
            transform.localScale = transform.parent.localScale;
            UpdateScaleBar();
            UpdateTitleObject();
        }

        public void HighlightBlocker()
        {
            if (_blockerColor != null)
            {
                _image.color = _blockerColor.SelectedColor;
            }
        }

        /// <summary>
        /// Stretches the overlay to fill its parent exactly: full anchors with zero offset and size
        /// delta.
        /// </summary>
        public void ResetTransform()
        {
            _rectTransform.anchoredPosition = Vector2.zero;
            _rectTransform.sizeDelta = Vector2.zero;
            _rectTransform.anchorMin = Vector2.zero;
            _rectTransform.anchorMax = Vector2.one;
        }

        public void OnScaleChange(float value)
        {
            UpdateTextScaleBar();
            CustomizeItem.SetScale(value);
        }

        [System.Serializable]
        private class CustomizationColor
        {
            public CustomizationUIType Type;
            public Color NormalColor;
            public Color SelectedColor;
        }
    }
}
