/*
 * Mirrors an InputField's text into a separate Text every frame, so that _leftText and _rightText
 * appear around the typed text while the typed text itself stays invisible.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class AdditionalTextInputField : MonoBehaviour
{
    [SerializeField] private Text _additionalText;
    [SerializeField] private string _leftText;
    [SerializeField] private string _rightText;

    private InputField _inputField;

    private LeaklessString _leaklessString;

    void Awake()
    {
        _inputField = GetComponent<InputField>();
        _leaklessString = new LeaklessString();
    }

    void Update()
    {
        if (_inputField.text.Length > 0)
        {
            // The input is wrapped in a color tag whose alpha is zero, so it keeps its width
            // without being drawn; for example, left "$" and input "12" show "$" followed by two
            // blank character widths and then _rightText.
            _additionalText.text = (_leaklessString.Clear() + _leftText + "<color=#00000000>" + _inputField.text + "</color>" + _rightText).ToString();
        }
        else
        {
            _additionalText.text = string.Empty;
        }
    }
}
