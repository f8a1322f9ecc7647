namespace CaltaTix.Legion.Tutorial.UI
{
    /// <summary>
    /// Interface of the controls stage: a hint over the controls and the button to press.
    /// </summary>
    public class ControlsUI : TutorialUIBase
    {
        public UIButtonDown UIButtonDown;
    }
}
