/*
 * Tutorial step that points at Data.UiToPoint and is complete once Data.UiToEnable is active. Init
 * and Update only defer to the base step.
 */
using UnityEngine;

namespace CaltaTix.Legion.MainMenu.Tutorial
{

    public class StepOpenUi : AbstractTutorialStep, MenuTutorialStep
    {
        public StepOpenUi(Model model, TutorialStepData windowSet, Prompt prompt, int stepMarker) : base(model, windowSet, prompt, stepMarker)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public bool IsDone
        {
            get { return Data.UiToEnable.GetActive(); }
        }

        public override void Update()
        {
            base.Update();
        }

        protected override GameObject[] GetUiToPoint()
        {
            // The pointer target comes straight from the serialized step data rather than from
            // scanning a list.
            return new[] { Data.UiToPoint };
        }

        string MenuTutorialStep.PromptText
        {
            get { return PromptText; }
        }

        PromptPosition MenuTutorialStep.PromptPosition
        {
            get { return PromptPosition; }
        }
    }
}
