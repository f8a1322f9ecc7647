/*
 * Shows the tutorial speech bubble. SetData moves the window to the local position of one of five
 * anchor transforms and sets its text, and Activate shows or hides the whole object.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public class Prompt : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _centerAnchor;
		[SerializeField]
		private RectTransform _downAnchor;
		[SerializeField]
		private RectTransform _topAnchor;
		[SerializeField]
		private RectTransform _leftAnchor;
		[SerializeField]
		private RectTransform _rightAnchor;
		[SerializeField]
		private RectTransform _window;
		[SerializeField]
		private Text _text;

		public void SetData(PromptPosition position, string text)
		{
			// A position matching none of the five branches leaves the window where it was, though
			// the text is still replaced.
			if (position == PromptPosition.Center)
			{
				_window.localPosition = _centerAnchor.localPosition;
			}
			else if (position == PromptPosition.Down)
			{
				_window.localPosition = _downAnchor.localPosition;
			}
			else if (position == PromptPosition.Top)
			{
				_window.localPosition = _topAnchor.localPosition;
			}
			else if (position == PromptPosition.Left)
			{
				_window.localPosition = _leftAnchor.localPosition;
			}
			else if (position == PromptPosition.Right)
			{
				_window.localPosition = _rightAnchor.localPosition;

			}
			_text.text = text;
		}

		public void Activate(bool activate)
		{
			// Called every frame by AbstractTutorialStep.Update and by MenuTutorial on step
			// changes and holds.
			gameObject.SetActive(activate);
		}
	}
}
