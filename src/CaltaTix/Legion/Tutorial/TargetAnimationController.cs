/*
 * Plays a target's fall, idle and move animations in response to changes of IsDead and IsMoving.
 * The setters only store the value, and Update applies the animation on the next frame. Each
 * trigger field holds the opposite of the last value applied. A flag equal to its trigger
 * therefore means a pending change, and Update handles it once and flips the trigger back.
 */
using UnityEngine;

namespace CaltaTix.Legion.Tutorial
{
    public class TargetAnimationController : MonoBehaviour
    {
        [SerializeField]
        private Animator _animatorMove;

        [SerializeField]
        private Animator _animatorDeath;

        [SerializeField]
        private bool _isMoving;

        [SerializeField]
        private bool _isDead;
        /// <summary>
        /// Awake sets it equal to _isDead, so the first Update always applies the starting state.
        /// </summary>
        private bool _isDeadTrigger;
        private bool _isMoveTrigger;

        /// <summary>
        /// Setting the same value again changes nothing. Toggling it twice within one frame leaves
        /// no change for Update to apply.
        /// </summary>
        public bool IsDead
        {
            get { return _isDead; }
            set
            {
                _isDead = value;
            }
        }

        public bool IsMoving
        {
            get
            {
                return _isMoving;
            }
            set
            {
                _isMoving = value;
            }
        }

        private void Awake()
        {
            _isDeadTrigger = IsDead;
            _isMoveTrigger = IsMoving;
        }

        private void Update()
        {
            // Example: IsDead starts false, so the first frame plays TargetIdle and the trigger
            // becomes true. When IsDead is later set to true it equals the trigger, so TargetFall
            // plays and the trigger goes back to false.
            if (_isDead == _isDeadTrigger)
            {
                if (_isDead)
                {
                    if (_animatorMove != null)
                    {
                        // _animatorMove may be absent for static targets. It is null-checked
                        // everywhere, while _animatorDeath must always be assigned.
                        _animatorMove.speed = 0;
                    }
                    
                    _animatorDeath.Play("TargetFall");
                }
                else
                {
                    _animatorDeath.Play("TargetIdle");
                    // Reviving a moving target restarts its move animation from here, since the
                    // move branch below may not run on the same frame.
                    if (_isMoving && _animatorMove != null)
                    {
                        _animatorMove.speed = 1;
                        _animatorMove.Play("TargetMove");
                    }
                }
                _isDeadTrigger = !_isDeadTrigger;
            }

            if (_isMoving == _isMoveTrigger)
            {
                if (_isMoving)
                {
                    // While the target is dead, a switch to moving is consumed without playing;
                    // the move resumes on revival from the branch above.
                    if (!_isDead && _animatorMove != null)
                    {
                        _animatorMove.speed = 1;
                        _animatorMove.Play("TargetMove");
                    }
                }
                else
                {
                    if (_animatorMove != null)
                    {
                        _animatorMove.speed = 0;
                    }
                }
                _isMoveTrigger = !_isMoveTrigger;
            }
        }
    }
}
