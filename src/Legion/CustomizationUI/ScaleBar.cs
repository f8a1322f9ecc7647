/*
 * Thin wrapper over a Slider and its label: Value reads and writes the slider, SetRangeValues sets
 * its bounds and SetText sets the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Legion.CustomizationUI
{
    public class ScaleBar : MonoBehaviour
    {
        [SerializeField]
        private Slider _slider;

        [SerializeField]
        private Text _text;

        public float Value
        {
            get { return _slider.value; }
            set { _slider.value = value; }
        }

        /// <summary>
        /// Call before assigning Value, since the Slider clamps assigned values to its current
        /// bounds.
        /// </summary>
        public void SetRangeValues(float minValue, float maxValue)
        {
            _slider.minValue = minValue;
            _slider.maxValue = maxValue;
        }

        public void SetText(string text)
        {
            _text.text = text;
        }
    }
}
