// Stands in for the animator controller asset of the first-person hands (its states, triggers and clip events).
using UnityEngine;

namespace LegionPlayer
{
    /// <summary>
    /// The animator controller of first-person hands, as its asset would hold it: a trigger starts
    /// its state, whose clip sends its event halfway through; at the clip's end the hands go back to
    /// Idle. The entry state plays whenever the hands are shown.
    /// </summary>
    public class HandsAnimatorController : MonoBehaviour
    {
        public string EntryState;

        /// <summary>Triples: trigger, state, clip event.</summary>
        public string[] TriggerStateEvents = new string[0];

        private Animator _animator;
        private int _playing = -1;
        private bool _eventSent;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            _playing = -1;
            _animator.Play(string.IsNullOrEmpty(EntryState) ? "Idle" : EntryState);
        }

        private void Update()
        {
            AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
            for (int i = 0; i + 2 < TriggerStateEvents.Length; i += 3)
            {
                if (state.IsName(TriggerStateEvents[i]))
                {
                    _animator.ResetTrigger(TriggerStateEvents[i]);
                    _animator.Play(TriggerStateEvents[i + 1]);
                    _playing = i;
                    _eventSent = false;
                    return;
                }
            }
            if (_playing < 0 || !state.IsName(TriggerStateEvents[_playing + 1]))
                return;
            if (!_eventSent && state.normalizedTime >= 0.5f)
            {
                _eventSent = true;
                SendMessage(TriggerStateEvents[_playing + 2]);
            }
            if (state.normalizedTime >= 1f)
            {
                _playing = -1;
                _animator.Play("Idle");
            }
        }
    }
}
