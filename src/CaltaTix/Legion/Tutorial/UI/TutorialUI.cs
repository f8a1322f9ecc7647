using UnityEngine;

namespace CaltaTix.Legion.Tutorial.UI
{
    /// <summary>
    /// Overlay of the tutorial scene. Its children hold one interface per UITutorialType; a stage
    /// shows its own and hides the current one when done. At most one is shown at a time.
    /// </summary>
    public class TutorialUI : MonoBehaviour
    {
        public enum UITutorialType
        {
            None,
            Controls,
            LookatTarget
        }

        public UITutorialType CurrentType { get; private set; }

        /// <summary>
        /// The interface of that type, shown or not; null for None or a type with no interface.
        /// </summary>
        public TutorialUIBase GetUI(UITutorialType type)
        {
            if (type == UITutorialType.None)
            {
                return null;
            }
            foreach (TutorialUIBase ui in GetComponentsInChildren<TutorialUIBase>(true))
            {
                if (ui.InterfaceType == type)
                {
                    return ui;
                }
            }
            return null;
        }

        /// <summary>
        /// Showing an interface hides the others; hiding one leaves none current.
        /// </summary>
        public void SetStageState(UITutorialType type, bool state)
        {
            foreach (TutorialUIBase ui in GetComponentsInChildren<TutorialUIBase>(true))
            {
                if (ui.InterfaceType == type)
                {
                    ui.gameObject.SetActive(state);
                }
                else if (state)
                {
                    ui.gameObject.SetActive(false);
                }
            }
            CurrentType = state ? type : UITutorialType.None;
        }
    }
}
