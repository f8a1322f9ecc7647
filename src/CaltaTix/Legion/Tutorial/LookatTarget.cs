/*
 * A tutorial stage that ends after the player has aimed near every object in TargetList. Each
 * frame, it projects each target into screen space and drops those within RadiusTriggerTarget of
 * the aim point. It reports the remaining count to the stage UI and advances when none are left.
 */
namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;
    using System.Collections.Generic;

    public class LookatTarget : TutorialStageBase
    {
        /// <summary>
        /// Distance measured from the projected screen position to Utilities.GetAimPoint.
        /// </summary>
        public float RadiusTriggerTarget = 50.0f;

        public Vector3 Pivot;

        public List<GameObject> TargetList;

        private CaltaTix.Legion.Tutorial.UI.LookatTargetUI _ui;

        void Start()
        {
            _ui = (CaltaTix.Legion.Tutorial.UI.LookatTargetUI)StageUI;
            foreach (var target in TargetList)
            {
                TargetibleManager.AddTargetObject(target);
            }
        }

        void Update()
        {
            // Iterates backwards so removing the current entry does not shift the ones still to be
            // checked.
            for (int i = TargetList.Count - 1; i >= 0; i--)
            {
                var screenPos = Camera.main.WorldToScreenPoint(TargetList[i].transform.position + Pivot);
                // A non-positive z means the point is behind the camera. Its projected x and y
                // would be meaningless, so it is ignored.
                if (screenPos.z <= 0)
                {
                    continue;
                }
                var distance = (screenPos - Utilities.GetAimPoint()).magnitude;

                if (distance <= RadiusTriggerTarget)
                {
                    TargetibleManager.RemoveTargetObject(TargetList[i]);
                    TargetList.Remove(TargetList[i]);
                }                
            }

            _ui.ViewTargets = TargetList.Count;

            if (TargetList.Count == 0)
            {
                NextStage();
            }
        }

    }
}
