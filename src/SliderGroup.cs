using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stat row of the shop: overlapping bars (index 0 the compared value, index 1 the item's own)
/// and one label with the shown value, tinted when the compared value is the better one.
/// </summary>
public class SliderGroup : MonoBehaviour
{
    [SerializeField] private List<Slider> _sliders = new List<Slider>();
    [SerializeField] private Text _valueText;
    [SerializeField] private Color _textColor = Color.white;
    [SerializeField] private Color _highlightColor = Color.green;

    public Slider GetSlider(int index)
    {
        return _sliders[index];
    }

    public void SetSliderValue(string displayValue, int index, float value, bool highlight)
    {
        _sliders[index].value = value;
        if (_valueText != null)
        {
            _valueText.text = displayValue;
            _valueText.color = highlight ? _highlightColor : _textColor;
        }
    }
}
