/*
 * Fires both its C# and UnityEvent callbacks the first time a collider tagged Player enters the
 * trigger; later entries are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CaltaTix.Legion.Tutorial
{
    public class EventTrigger : MonoBehaviour
    {

        public UnityEvent TriggerEnterEvent;
        private bool _isEntered = false;
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check.
        /// </summary>
        public System.Action TriggerEnter = () => { };

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player") || _isEntered)
            {
                return;
            }
            TriggerEnter();
            TriggerEnterEvent.Invoke();
            _isEntered = true;
        }
    }
}
