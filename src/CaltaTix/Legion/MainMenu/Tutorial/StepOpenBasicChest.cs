/*
 * Tutorial step that is complete as soon as the profile no longer reports a free chest as ready.
 * The explicit interface members forward the base prompt text and position.
 */
using UnityEngine;

namespace CaltaTix.Legion.MainMenu.Tutorial
{

    internal class StepOpenBasicChest : AbstractTutorialStep, MenuTutorialStep
    {
        public StepOpenBasicChest(Model model, TutorialStepData windowSet, Prompt prompt, int stepMarker) : base(model, windowSet, prompt, stepMarker)
        {
        }

        public bool IsDone
        {
            get { return !Model.Profile.IsFreeChestReady; }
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
