/*
 * One option row of a SelectionBox: it holds its position index, exposes its label and Button, and
 * shows selection by switching the background color and the checkmark.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectBoxElement : MonoBehaviour
{
    public Color _normalColor;
    public Color _selectedColor;
    public Text _textField;
    public Image _background;
    public Image _checkmark;
    private int _index;
    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
    }

    public string Text
    {
        get { return _textField.text; }
        set { _textField.text = value; }
    }

    public int Index
    {
        get { return _index; }
    }

    public Button Button
    {
        get { return _button; }
    }

    /// <summary>
    /// Set by SelectionBox when it builds the list; its click handler reads the value back through
    /// Index.
    /// </summary>
    public void SetIndex(int index)
    {
        _index = index;
    }

    public void Select(bool state)
    {
        _background.color = state ? _selectedColor : _normalColor;
        _checkmark.enabled = state;
    }
}
