using UnityEngine;

namespace CaltaTix.Legion.Control
{
    /// <summary>
    /// Turns the local player with the look input of the InputHandler: yaw and pitch of this
    /// transform, pitch held within ±MaxPitch. The turn is DegreesPerPoint per point of input,
    /// times the aim sensitivity of the settings and AimingSpeedFactor, which the player lowers
    /// while zoomed and sets to 0 while paused.
    /// </summary>
    public class AimingControl : LegionBehaviour
    {
        public float DegreesPerPoint = 0.2f;
        public float MaxPitch = 85f;

        private InputHandler _inputHandler;
        private float _yaw;
        private float _pitch;
        private float _aimingSpeedFactor = 1f;
        private bool _autoAimingEnabled = true;

        public float AimingSpeedFactor
        {
            get { return _aimingSpeedFactor; }
            set { _aimingSpeedFactor = value; }
        }

        /// <summary>
        /// The aim helper may pull the aim towards targets; the player suspends it while throwing a
        /// grenade.
        /// </summary>
        public bool AutoAimingEnabled
        {
            get { return _autoAimingEnabled; }
            set { _autoAimingEnabled = value; }
        }

        private void Awake()
        {
            _inputHandler = FindObjectOfType<InputHandler>();
            Reset();
        }

        private void Update()
        {
            if (_inputHandler == null)
            {
                return;
            }
            Vector2 look = _inputHandler.Aiming;
            if (look.x == 0f && look.y == 0f)
            {
                return;
            }
            float sensitivity = CoreModel != null && CoreModel.GameSettings.AimSensivity > 0f ? CoreModel.GameSettings.AimSensivity : 1f;
            float degrees = DegreesPerPoint * sensitivity * _aimingSpeedFactor;
            _yaw += look.x * degrees;
            _pitch = Mathf.Clamp(_pitch - look.y * degrees, -MaxPitch, MaxPitch);
            transform.localEulerAngles = new Vector3(_pitch, _yaw, 0f);
        }

        /// <summary>
        /// Levels the view and keeps the current heading, as after a respawn.
        /// </summary>
        public void Reset()
        {
            _yaw = transform.localEulerAngles.y;
            _pitch = 0f;
            transform.localEulerAngles = new Vector3(0f, _yaw, 0f);
            _aimingSpeedFactor = 1f;
        }
    }
}
