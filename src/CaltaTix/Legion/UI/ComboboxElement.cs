/*
 * One dropdown option row. It holds its text field and index, and SetIndex colours the background
 * by parity so that even and odd rows alternate.
 */
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
	public class ComboboxElement : MonoBehaviour
	{
		public Color _evenOptionsBackColor;
		public Color _oddOptionsBackColor;
		public Text _textField;
		public Image _background;
		private int _index = 0;

		public string Text
		{
			get
			{
				return _textField.text;
			}
			set
			{
				_textField.text = value;
			}
		}

		public int Index
		{
			get
			{
				return _index;
			}
		}

		public void SetIndex(int index)
		{
			_index = index;
			// Index 0 is even and takes _evenOptionsBackColor; index 1 takes the odd colour.
			var isEven = _index%2 == 0;

			_background.color = isEven ? _evenOptionsBackColor : _oddOptionsBackColor;
		}
	}
}
