/*
 * A shootable tutorial target. Damage subtracts health, and at zero or below the target is marked
 * dead. It disables targeting, switches the animation controller to dead and sends OnTargetDeath
 * to every registered listener. With CanRespawn set, it restores its starting position, rotation
 * and health after IntervalReset seconds.
 */
using System.Collections.Generic;

namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;

    public class TutorialTarget : MonoBehaviour
    {
        /// <summary>
        /// Static registry of every enabled target, kept in sync by OnEnable and OnDisable.
        /// </summary>
        public static readonly List<TutorialTarget> TargetList = new List<TutorialTarget>();
        public float IntervalReset = 5;
        public float Health = 100;
        public bool CanRespawn;

        private Quaternion _originalRotation;
        private Vector3 _originalPosition;
        /// <summary>
        /// Health read in Awake, so changes made in the inspector before play become the respawn
        /// value.
        /// </summary>
        private float _originalHelath;

        private List<GameObject> _deathListeners = new List<GameObject>();

        private TargetibleObject _targetibleObject;
        private Animator _animator;
        private bool _isDead;

        private void Awake()
        {
            _targetibleObject = GetComponent<TargetibleObject>();
            _animator = GetComponent<Animator>();

            _originalPosition = transform.position;
            _originalRotation = transform.rotation;
            _originalHelath = Health;
        }
        private void OnEnable()
        {
            TargetList.Add(this);
        }
        private void OnDisable()
        {
            TargetList.Remove(this);
        }
        /// <summary>
        /// Expects parameters[1] to be a boxed int; any other type throws on the cast. Example:
        /// with Health 100, hits of 40 leave 60, then 20, then -20, and the target dies on the
        /// third hit.
        /// </summary>
        private void Damage(object[] parameters)
        {
            // Hits on a dead target are ignored until ResetTargetObject clears the flag, so death
            // is announced once per life.
            if (_isDead)
            {
                return;
            }
            var p = (Vector3) parameters[0];
            var damage = (int)parameters[1];
            if (Health > 0)
            {
                Health -= damage;
            }
            if (Health <= 0)
            {
                _targetibleObject.enabled = false;
                transform.parent.parent.GetComponent<TargetAnimationController>().IsDead = true;
                _isDead = true;
                // Listeners that have been destroyed compare equal to null and are skipped, and a
                // listener without OnTargetDeath is not an error.
                foreach (var deathListener in _deathListeners)
                {
                    if (deathListener != null)
                    {
                        deathListener.SendMessage("OnTargetDeath", gameObject, SendMessageOptions.DontRequireReceiver);
                    }
                }
                if (CanRespawn)
                {
                    Invoke("ResetTargetObject", IntervalReset);
                }
            }
        }

        /// <summary>
        /// Reached only by name from Invoke after IntervalReset seconds.
        /// </summary>
        private void ResetTargetObject()
        {
            transform.position = _originalPosition;
            transform.rotation = _originalRotation;
            Health = _originalHelath;
            _targetibleObject.enabled = true;
            transform.parent.parent.GetComponent<TargetAnimationController>().IsDead = false;
            _isDead = false;
        }

        public void AddDeathListener(GameObject targetListener)
        {
            // Duplicates are not filtered, so a listener added twice receives OnTargetDeath twice
            // per death.
            _deathListeners.Add(targetListener);
        }
    }
}
