/*
 * A tutorial stage that finishes on the first press of the stage UI's down button. The listener is
 * removed on that first press, so the stage advances only once, and it is also removed on destroy
 * in case the stage ends without a press.
 */
using I2.Loc;

namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using CaltaTix.Legion.Tutorial.UI;

    public class ControlTutorial : TutorialStageBase
    {
        private ControlsUI _uiControls;

        private void Start()
        {
            // StageUI is set by the base class Awake from ShowInterface, so this stage's interface
            // type must map to a ControlsUI, or the cast throws.
            _uiControls = (ControlsUI)StageUI;
            _uiControls.UIButtonDown.AddOnMouseDownListener(OnTouch);
        }

        public void OnTouch(PointerEventData data)
        {
            _uiControls.UIButtonDown.RemoveOnMouseDownListener(OnTouch);
            NextStage();
        }

        private void OnDestroy()
        {
            if (_uiControls != null && _uiControls.UIButtonDown != null)
            {
                _uiControls.UIButtonDown.RemoveOnMouseDownListener(OnTouch);
            }
        }
    }
}
