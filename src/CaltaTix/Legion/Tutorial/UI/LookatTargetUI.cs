using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.Tutorial.UI
{
    /// <summary>
    /// Interface of the look-at-targets stage: shows how many targets are left to look at.
    /// </summary>
    public class LookatTargetUI : TutorialUIBase
    {
        [SerializeField]
        private Text _targetsText;

        private int _viewTargets;

        public int ViewTargets
        {
            get { return _viewTargets; }
            set
            {
                _viewTargets = value;
                if (_targetsText != null)
                {
                    _targetsText.text = value.ToString();
                }
            }
        }
    }
}
