/*
 * Tracks health for a destructible object and keeps a static list of every enabled instance. Every
 * Health write rechecks IsDeadroyed, and OnDestroyed or OnRestored fire only when it changes.
 * Example with HealthMax 1: two DamagEvent(0.4) calls leave 0.2 and fire nothing; a third gives
 * -0.2 and fires OnDestroyed once; more damage fires nothing; Reset restores 1 and fires
 * OnRestored.
 */
using UnityEngine;
using System.Collections.Generic;


    public class DestructibleBaseBehaviour : MonoBehaviour {

        public static readonly List<DestructibleBaseBehaviour> DestructibleList = new List<DestructibleBaseBehaviour>();

        public float HealthMax = 1.0f;
        private float _health;
        private float Health
        {
            get { return _health; }
            set
            {
                _health = value;
                OnHealthChange();
            }
        }

        /// <summary>
        /// _health starts at 0 but _isDeadroyed starts false, so this reset fires nothing unless
        /// HealthMax is 0 or less, in which case OnDestroyed fires here.
        /// </summary>
        private void Start()
        {
            ResetHealth();
        }

        private void OnEnable()
        {
            DestructibleList.Add(this);
        }

        private void OnDisable()
        {
            DestructibleList.Remove(this);
        }

        private bool _isDeadroyed;
        private bool IsDeadroyed
        {
            get { return _isDeadroyed; }
            set
            {
                if(_isDeadroyed != value)
                {
                    _isDeadroyed = value;
                    if(_isDeadroyed)
                    {
                        OnDestroyed();
                    }
                    else
                    {
                        OnRestored();
                    }
                }
            }
        }

        public virtual void DamagEvent(float dmg)
        {
                Health -= dmg;
        }

        /// <summary>
        /// Unity also calls Reset in the editor when the component is added or reset.
        /// </summary>
        public void Reset()
        {
            ResetHealth();
        }

        void ResetHealth()
        {
            Health = HealthMax;
        }

        void OnHealthChange()
        {
            IsDeadroyed = Health <= 0.0f;
        }

        protected virtual void OnDestroyed()
        {

        }

        protected virtual void OnRestored()
        {

        }

    }
