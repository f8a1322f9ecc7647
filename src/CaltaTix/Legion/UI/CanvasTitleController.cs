using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
    /// <summary>
    /// Draws the name titles of the battle on the canvas. Every enabled SceneTitle registers
    /// here; each frame its label, made from the template, is placed above the title's screen
    /// bounds with its text, color and health. An off-screen title is drawn at the screen border
    /// when it asks for off-screen tracking, else hidden. In bomb mode an icon marks the bomb
    /// carrier's title and another the bomb lying on the ground.
    /// </summary>
    public class CanvasTitleController : MonoBehaviour
    {
        /// <summary>
        /// The label template; a filled Image among its children shows the health.
        /// </summary>
        [SerializeField] private Text _titleTemplate;
        [SerializeField] private Transform _bombCarrierIcon;
        [SerializeField] private Transform _bombOnGroundIcon;
        [SerializeField] private Vector2 _titleOffset = new Vector2(0f, 20f);
        [SerializeField] private Vector2 _bombIconOffset = new Vector2(0f, 40f);
        [SerializeField] private float _screenBorder = 30f;

        private readonly List<SceneTitle> _titles = new List<SceneTitle>();
        private readonly List<Text> _labels = new List<Text>();

        public bool IsBombMode { get; set; }

        public Transform BombOnGroundTransform { get; set; }

        private void Awake()
        {
            _titleTemplate.gameObject.SetActive(false);
        }

        public void RegisterTitle(SceneTitle title)
        {
            if (!_titles.Contains(title))
            {
                _titles.Add(title);
            }
        }

        public void UnregisterTitle(SceneTitle title)
        {
            _titles.Remove(title);
        }

        private void LateUpdate()
        {
            while (_labels.Count < _titles.Count)
            {
                Text label = Instantiate(_titleTemplate, _titleTemplate.transform.parent, false);
                _labels.Add(label);
            }

            bool carrierShown = false;
            for (int i = 0; i < _labels.Count; i++)
            {
                SceneTitle title = i < _titles.Count ? _titles[i] : null;
                Text label = _labels[i];
                Vector2 position = Vector2.zero;
                bool visible = title != null && title.Enabled && TryGetTitlePosition(title, out position);
                label.gameObject.SetActive(visible);
                if (!visible)
                {
                    continue;
                }
                label.transform.position = position;
                label.text = title.GetText();
                label.color = title.Color;
                Image healthBar = label.GetComponentInChildren<Image>();
                if (healthBar != null)
                {
                    healthBar.fillAmount = Mathf.Clamp01(title.GetHealth() / PlayerActionParameters.MAX_HEALTH);
                }
                if (IsBombMode && title.HasBomb && _bombCarrierIcon != null)
                {
                    _bombCarrierIcon.position = position + _bombIconOffset;
                    carrierShown = true;
                }
            }
            if (_bombCarrierIcon != null)
            {
                _bombCarrierIcon.gameObject.SetActive(carrierShown);
            }
            UpdateBombOnGround();
        }

        /// <summary>
        /// Above the title's bounds while in view; clamped to the screen border for an off-screen
        /// title that tracks off-screen. False when the title is not drawn.
        /// </summary>
        private bool TryGetTitlePosition(SceneTitle title, out Vector2 position)
        {
            Rect bounds = title.ProjectionBounds;
            position = new Vector2(bounds.center.x, bounds.yMax) + _titleOffset;
            if (title.IsInView)
            {
                return true;
            }
            if (!title.UseOffscreenTrack || bounds.width <= 0f)
            {
                return false;
            }
            position = ClampToScreen(position);
            return true;
        }

        private void UpdateBombOnGround()
        {
            if (_bombOnGroundIcon == null)
            {
                return;
            }
            Camera camera = Camera.main;
            bool shown = IsBombMode && BombOnGroundTransform != null && camera != null;
            if (shown)
            {
                Vector3 point = camera.WorldToScreenPoint(BombOnGroundTransform.position);
                shown = point.z > 0f;
                if (shown)
                {
                    _bombOnGroundIcon.position = ClampToScreen(point);
                }
            }
            _bombOnGroundIcon.gameObject.SetActive(shown);
        }

        private Vector2 ClampToScreen(Vector2 position)
        {
            return new Vector2(
                Mathf.Clamp(position.x, _screenBorder, Screen.width - _screenBorder),
                Mathf.Clamp(position.y, _screenBorder, Screen.height - _screenBorder));
        }
    }
}
