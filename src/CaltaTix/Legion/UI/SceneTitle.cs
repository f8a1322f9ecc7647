/*
 * Holds the per-object data a CanvasTitleController draws as an on-screen title: text, health, an
 * ally or enemy color, and where the object's head projects on screen. The controller is found
 * once in Awake, and this component registers with it only while enabled, so the controller sees
 * titles of active objects only. The screen rectangle and the in-view flag are read live from the
 * TargetibleObject on the same object.
 */
using UnityEngine;

namespace CaltaTix.Legion.UI
{
    public class SceneTitle : MonoBehaviour
    {
        public Color _enemyTextColor = Color.red;

        public string _showText;
        public Color _textColor;
        public bool _useOffscreenTracking;

        private Camera _mainCamera;
        private TargetibleObject _thisTarget;
        private CanvasTitleController _titleController;
        private Color _currentColor;
        private float _health;

        public bool Enabled { get; set; }

        public bool IsAlly { get; set; }

        public bool HasBomb { get; set; }

        /// <summary>
        /// Awake runs before OnEnable on the same component, so the controller is already found
        /// when registration happens; a scene without one throws here instead of failing later.
        /// </summary>
        void Awake()
        {
            _thisTarget = GetComponent<TargetibleObject>();
            _mainCamera = Camera.main;
            _titleController = FindObjectOfType<CanvasTitleController>();
            if (_titleController == null)
            {
                throw new System.InvalidOperationException("There is no Canvas Title Controller on the scene.");
            }
        }

        void OnEnable()
        {
            if (_titleController != null)
            {
                _titleController.RegisterTitle(this);
            }
        }

        void OnDisable()
        {
            if (_titleController != null)
            {
                _titleController.UnregisterTitle(this);
            }
        }

        public void SetText(string text)
        {
            _showText = text;
        }

        /// <summary>
        /// Until this is called, _currentColor keeps its default all-zero value, which has zero
        /// alpha.
        /// </summary>
        public void SetAlly(bool isAlly)
        {
            IsAlly = isAlly;
            _currentColor = isAlly ? _textColor : _enemyTextColor;
        }

        public string GetText()
        {
            return _showText;
        }

        public void SetHealth(float health)
        {
            _health = health;
        }

        public float GetHealth()
        {
            return _health;
        }

        public Rect ProjectionBounds
        {
            get { return _thisTarget.HeadProjectionToScreen; }
        }

        public bool UseOffscreenTrack { get { return _useOffscreenTracking; } }

        public Color Color { get { return _currentColor; } }

        public bool IsInView { get { return _thisTarget.IsFitsInCamera; } }
    }
}
