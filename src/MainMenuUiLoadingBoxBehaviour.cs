/*
 * Shows or hides a loading panel and sets the player panel's static DisableEscape flag to match,
 * so escape is blocked exactly while the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiLoadingBoxBehaviour : MonoBehaviour
{
	public GameObject _loadingPanelRoot;
	
	public Text _loadingHeaderText;
	
	private void Start()
	{
	}
	
	public void StateLoading(string message, bool state = true)
	{
		this._loadingHeaderText.text = message;
		this._loadingPanelRoot.gameObject.SetActive(state);
		MainMenuUiPlayerPanelBehaviour.DisableEscape = state;
	}
	
	public void StateLoading(bool state)
	{
		this._loadingPanelRoot.gameObject.SetActive(state);
		MainMenuUiPlayerPanelBehaviour.DisableEscape = state;
	}
}
