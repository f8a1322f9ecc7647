/*
 * Deactivates its own GameObject when OnClose is invoked, hiding the window.
 */
using UnityEngine;
using CaltaTix.Legion.UI;

namespace CaltaTix.Legion.UI
{
	public class CloseableWindow : MonoBehaviour
	{
		public void OnClose()
		{
			gameObject.SetActive(false);
		}
	}
}
