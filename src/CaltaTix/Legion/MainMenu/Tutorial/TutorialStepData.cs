/*
 * Serializable per-step settings filled in the inspector. The steps shown read UiToEnable as the
 * window to watch or scan and UiToPoint as the pointer target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.MainMenu.Tutorial
{
    [Serializable]
    public class TutorialStepData
    {
        public GameObject[] DisableWindows;
        public Button[] DisableButtons;
        public GameObject UiToEnable;
        public GameObject UiSync;
        public GameObject UiToPoint;
        public PromptPosition Position;
        public string PromptText;
    }
}
