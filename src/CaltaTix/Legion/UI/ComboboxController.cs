/*
 * Drives a dropdown picker. Start hides the dropdown and the template option, shows the initial
 * selection and builds one ComboboxElement clone for each entry in _options. Clicking the main
 * button toggles the dropdown and refreshes the option texts. Clicking an option records its
 * index, updates the button label, closes the list and fires _onChanged. A left click outside the
 * control's RectTransform closes the list. Every path shares _selectedIndex, where -1 means
 * nothing is selected, and texts go through I2 localization when _useLocalization is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CaltaTix.Legion.UI;
using UnityEngine.EventSystems;

namespace CaltaTix.Legion.UI
{
	public class ComboboxController : MonoBehaviour
	{
		#region Fields
		public bool _useLocalization = true;
		public GameObject _button;
		public GameObject _dropdownContainer;        //container for options
		public GameObject _optionElementDefault;     //prefab of option element
		public Text _buttonTextField;                //main text field
		public string[] _options;
		public string _nonSelectedText;
		/// <summary>
		/// -1 means no selection. Start resets any value below -1, or at or past _options.Length,
		/// to -1.
		/// </summary>
		public int _selectedIndex;
		public UnityEvent _onChanged;

		private List<ComboboxElement> _elements = new List<ComboboxElement>();
		private RectTransform _currentTransform = null;
		private Rect _uiRect = new Rect(); 
		#endregion
	
		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
		}
	
		public string SelectedString
		{
			get
			{
				if (_selectedIndex == -1)
				{
					return string.Empty;
				}
				
				return _options[_selectedIndex];
			}
		}

		#region Buttons

		public void OnMainButtonClicked()
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
			_dropdownContainer.SetActive(!_dropdownContainer.GetActive());
			if (_dropdownContainer.activeSelf)
			{
				// Labels are fetched again on each opening, so a language change made while the
				// list was closed shows up.
				UpdateLocalization();
			}
		}

		public void OnElementClick(GameObject clickedElement)
		{
			var element = clickedElement.GetComponent<ComboboxElement>();
			// Clicking the option that is already selected returns early, so the list stays open
			// and _onChanged does not fire.
			if (_selectedIndex == element.Index)
			{
				return;
			}
			
			_selectedIndex = element.Index;

			SetSelectedValueText(_options[_selectedIndex]);
			_dropdownContainer.SetActive(false);
			_onChanged.Invoke();
		}

		#endregion

		#region  Other methods

		private void Start()
		{
			_currentTransform = GetComponent<RectTransform>();

			// Position minus half the size: a position of (200,100) with a size of (160,30) gives
			// a rect starting at (120,85).
			var coords = (Vector2) transform.position - (_currentTransform.sizeDelta / 2);

			_uiRect = new Rect(coords.x, coords.y, _currentTransform.sizeDelta.x,
				_currentTransform.sizeDelta.y);

			_dropdownContainer.SetActive(false);
			// The template stays inactive; only its clones are switched on in GenerateOptionList.
			_optionElementDefault.SetActive(false);
			SetDefaultValue();
			GenerateOptionList();
		}

		private void SetDefaultValue()
		{
			ValidateIndex();

			if (_selectedIndex == -1)
			{
				SetSelectedValueText(_nonSelectedText);
			}
			else
			{
				var text = _options[_selectedIndex];
				SetSelectedValueText(text);
			}
		}

		private void SetSelectedValueText(string text)
		{
			// With localization on, the text is used as an I2 key, and that includes
			// _nonSelectedText.
			_buttonTextField.text = _useLocalization ? I2.Loc.ScriptLocalization.Get(text) : text;
		}

		/// <summary>
		/// index must lie in 0.._options.Length-1, since it is read directly. This path skips
		/// ValidateIndex and does not invoke _onChanged.
		/// </summary>
		public void Select(int index)
		{
			_selectedIndex = index;
			var text = _options[_selectedIndex];
			SetSelectedValueText(text);
		}
		
		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Any left click outside this control's RectTransform closes the list through
				// OnMisclick.
				if (!Utilities.ContainsScreenPoint(_currentTransform, Input.mousePosition))
				{
					OnMisclick();
				}
			}
		}

		private void ValidateIndex()
		{
			if (_selectedIndex < -1 || _selectedIndex >= _options.Length)
			{
				Debug.LogWarning("index is out of bounds. Fixed to -1");
				_selectedIndex = -1;
			}
		}

		private bool IsAnyOptionSelected()
		{
			return _selectedIndex != -1;
		}

		private void GenerateOptionList()
		{
			var optionsAmount = _options.Length;
			var container = _dropdownContainer.transform;
			
			// Clearing first keeps _elements[i] aligned with _options[i], and UpdateLocalization
			// relies on that pairing.
			_elements?.Clear();
			
			for (var i = 0; i < optionsAmount; i++)
			{
				var optionText = _options[i];

				var obj = Instantiate(_optionElementDefault);
				obj.SetActive(true);
				obj.transform.SetParent(container, false);

				var element = obj.GetComponent<ComboboxElement>();
				// SetIndex also picks the alternating background colour for the row.
				element.SetIndex(i);
				element.Text = _useLocalization ? I2.Loc.ScriptLocalization.Get(optionText) : optionText;
				
				_elements.Add(element);
			}
		}

		private void UpdateLocalization()
		{
			// Both lists have the same length after GenerateOptionList, so each index is valid in
			// _options.
			for (var i = 0; i < _elements.Count; i++)
			{
				var text = _options[i];
				var el = _elements[i];
				el.Text = _useLocalization ? I2.Loc.ScriptLocalization.Get(text) : text;
			}
		}

		private void OnMisclick()
		{
			if (_dropdownContainer.GetActive())
			{
				_dropdownContainer.SetActive(false);
			}
		} 
		#endregion
	}
}
