/*
 * Dropdown-style option list with hold-to-scroll arrows. Start builds one row per entry in
 * _options from a hidden template and marks _selectedIndex. Clicks go through OnElementClick,
 * which records the previous index and raises _onChanged only when the selection changes. Options
 * and their interactable flags have to be set before Start, because the rows are built only once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectionBox : MonoBehaviour
{
    private const float THRESHOLD_BUTTONS = 0.5f;

    public GameObject _dropdownContainer;
    public GameObject _optionElementDefault;
    public GameObject _upScrollButton;
    public GameObject _downScrollButton;
    public ScrollRect _scrollRect;
    public string[] _options;
    public int _selectedIndex;
    public int _previousSelectedIndex;
    public UnityEngine.Events.UnityEvent  _onChanged;
    private RectTransform _containerRectTransform;
    private bool _scrollUp;
    private bool _scrollDown;

    //use this fields if you want to localize the buttons in box
    public bool _useLocalization = true;
    private List<SelectBoxElement> _elements = new List<SelectBoxElement>();

    /// <summary>
    /// Per-option interactable flags, created by SetLocalizeKeys with every entry false; each value
    /// is copied directly into the row's Button.interactable.
    /// </summary>
    private bool[] _disabledOptions;

    public int ElementsCount
    {
        get
        {
            return _elements.Count;
        }
    }

    private void Awake()
    {
        _containerRectTransform = (RectTransform)_dropdownContainer.transform;
    }

    private void Start()
    {
        _optionElementDefault.SetActive(false);
        GenerateOptionList();
        Select(_selectedIndex);
    }

    private void Update()
    {
        // The up arrow shows while the content's top offset exceeds 0.5. The down arrow shows
        // while its bottom offset is more than 0.5 past the viewport height. A hidden arrow also
        // cancels any held scroll in that direction.
        bool canGoUp = _containerRectTransform.offsetMax.y > THRESHOLD_BUTTONS;
        bool canGoDown = Mathf.Abs(_containerRectTransform.offsetMin.y) > (_scrollRect.viewport.rect.height + THRESHOLD_BUTTONS);

        _upScrollButton.SetActive(canGoUp);
        _downScrollButton.SetActive(canGoDown);

        if (!canGoUp)
            _scrollUp = false;
        if (!canGoDown)
            _scrollDown = false;

        if (_scrollUp)
        {
            // normalizedPosition.y rises toward the top, and adding frame time covers the whole
            // range in about one second of holding.
            _scrollRect.normalizedPosition = new Vector2(0, _scrollRect.normalizedPosition.y + Time.deltaTime);
        }
        if (_scrollDown)
        {
            _scrollRect.normalizedPosition = new Vector2(0, _scrollRect.normalizedPosition.y - Time.deltaTime);
        }
    }

    public void SetSelectedIndex(int index = 0)
    {
        _previousSelectedIndex = _selectedIndex;
        _selectedIndex = index;
        // Before Start builds the rows, the index is only stored, and Start applies it through
        // Select.
        if (_elements.Count > 0)
        {
            Select(_selectedIndex);
        }
    }

    public void SetInteractibleIndex(bool isInteractible, int index)
    {
        // Needs SetLocalizeKeys first so the flag array exists, and index must lie within the
        // options.
        _disabledOptions[index] = isInteractible;
        if (_elements.Count > 0)
        {
            _elements[index].Button.interactable = isInteractible;
        }
    }

    public void SetLocalizeKeys(string[] keys)
    {
        _disabledOptions = new bool[keys.Length];
        _options = keys;
    }

    private void Select(int index)
    {
        for (int i = 0; i < _elements.Count; i++)
            _elements[i].Select(false);
        _elements[index].Select(true);
    }

    private void GenerateOptionList()
    {
        int optionsCount = _options.Length;
        Transform container = _dropdownContainer.transform;
        if (_elements != null)
        {
            _elements.Clear();
        }
        for (int i = 0; i < optionsCount; ++i)
        {
            string name = _options[i];
            GameObject newOption = Instantiate<GameObject>(_optionElementDefault);
            newOption.SetActive(true);
            newOption.transform.SetParent(container, false);
            SelectBoxElement element = newOption.GetComponent<SelectBoxElement>();
            element.SetIndex(i);
            // With _useLocalization on, each option is a localization key; SelectedString still
            // returns the key, not the shown text.
            element.Text = _useLocalization ? I2.Loc.ScriptLocalization.Get(name) : name;
            if (_disabledOptions!= null)
            {
                element.Button.interactable = _disabledOptions[i];
            }
            _elements.Add(element);
        }
    }

    public void OnElementClick(GameObject clickedElement)
    {
        SelectBoxElement element = clickedElement.GetComponent<SelectBoxElement>();
        // A click on the already-selected row does nothing, so _onChanged and the previous index
        // are left alone.
        if (_selectedIndex == element.Index)
        {
            return;
        }
        SetSelectedIndex(element.Index);
        for (int i = 0; i < _elements.Count; i++)
            _elements[i].Select(false);
        element.Select(true);
        _onChanged.Invoke();
    }

    public void ScrollUp(bool state)
    {
        _scrollUp = state;
    }

    public void ScrollDown(bool state)
    {
        _scrollDown = state;
    }

    public int SelectedIndex
    {
        get
        {
            return _selectedIndex;
        }
    }

    public int PreviousSelectedIndex
    {
        get { return _previousSelectedIndex; }
    }

    public string SelectedString
    {
        get
        {
            // An index of -1 yields an empty string instead of reading the options array.
            if (_selectedIndex == -1)
            {
                return string.Empty;
            }
            return _options[_selectedIndex];
        }
    }
}
