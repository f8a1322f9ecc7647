/*
 * A tutorial stage that makes the player pass through Triggers in order. Only the current trigger
 * has the callback, so entering a later one early does nothing. Each entered trigger is unhooked
 * and destroyed before the next is armed, and NextStage runs after the last one.
 */
namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;

    public class TriggerStage : TutorialStageBase
    {
        public EventTrigger[] Triggers;

        private int _currentTriggerIndex;

        private void Start()
        {
            _currentTriggerIndex = 0;

            // Triggers must hold at least one element; an empty array throws here.
            Triggers[_currentTriggerIndex].TriggerEnter = OnTriggerEnter;
        }

        private void OnTriggerEnter()
        {
            Triggers[_currentTriggerIndex].TriggerEnter = null;
            Destroy(Triggers[_currentTriggerIndex].gameObject);
            _currentTriggerIndex++;
            // Example with three triggers: entries at indices 0, 1 and 2 raise the index to 3,
            // which equals Length, so the stage ends.
            if (_currentTriggerIndex < Triggers.Length)
            {
                Triggers[_currentTriggerIndex].TriggerEnter = OnTriggerEnter;
            }
            else
            {
                NextStage();
            }
        }
    }
}
