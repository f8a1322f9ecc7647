/*
 * Sets a caption and stretches a horizontal bar to the value divided by the max-minus-min range,
 * times this object's own width; e.g. min 0, max 10, value 5 and a 200-wide panel give a 100-wide
 * bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.Tools
{
    [ExecuteInEditMode]
    public class BalanceGauge : MonoBehaviour
    {
        [SerializeField]
        private float _minValue;

        [SerializeField]
        private float _maxValue;

        [SerializeField]
        private Text _valueText;

        [SerializeField]
        private RectTransform _gauge;

        public void SetData(float value, string valueText)
        {
            float range = _maxValue - _minValue;
            float valueRatio = value / range;
            float maxWidth = GetComponent<RectTransform>().sizeDelta.x;
            _gauge.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, valueRatio * maxWidth);
            _valueText.text = valueText;
        }
    }
}
