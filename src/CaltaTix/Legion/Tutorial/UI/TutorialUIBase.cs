using UnityEngine;

namespace CaltaTix.Legion.Tutorial.UI
{
    /// <summary>
    /// Base of the interfaces that tutorial stages show; InterfaceType is the stage interface it
    /// stands for.
    /// </summary>
    public class TutorialUIBase : MonoBehaviour
    {
        public TutorialUI.UITutorialType InterfaceType;
    }
}
