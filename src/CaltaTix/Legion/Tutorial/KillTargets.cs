/*
 * A tutorial stage that ends once every target in TargetList has been destroyed. Start revives
 * each target, enables it for targeting and subscribes this object to its death messages.
 * OnTargetDeath, reached by SendMessage from TutorialTarget, removes each dead target until the
 * list is empty.
 */
using System.Collections.Generic;

namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;

    public class KillTargets : TutorialStageBase
    {
        public List<TutorialTarget> TargetList;

        private void Start()
        {
            foreach (var target in TargetList)
            {
                // Looks for the animation controller two levels up the hierarchy, so each target
                // must sit at that depth.
                target.transform.parent.parent.GetComponent<TargetAnimationController>().IsDead = false;
                target.GetComponent<TargetibleObject>().enabled = true;
                target.AddDeathListener(gameObject);
                TargetibleManager.AddTargetObject(target.gameObject);
            }
        }

        private void OnTargetDeath(GameObject receiveObject)
        {
            TargetibleManager.RemoveTargetObject(receiveObject);
            // A target that respawns later is not added back, so each target counts only once
            // toward finishing.
            TargetList.Remove(receiveObject.GetComponent<TutorialTarget>());

            if (TargetList.Count == 0)
            {
                NextStage();
            }
        }

        public void DisableAutoReload()
        {
            MSPFps.AutoReloading = false;
        }

        public void EnableAutoReload()
        {
            MSPFps.AutoReloading = true;
        }
    }
}
