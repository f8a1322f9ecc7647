/*
 * On Start, shows the main menu message box asking the player to rate the game. Choosing to rate
 * opens the store page URL. Awake finds the box first, before Start uses it.
 */
using UnityEngine;

public class RateChecker : MonoBehaviour
{
	private MainMenuUiMessageBox _messageBox;

	private void Awake()
	{
		_messageBox = FindObjectOfType<MainMenuUiMessageBox>();
	}

	private void Start()
	{
		CheckPlayedBattle();
	}

	private void CheckPlayedBattle()
	{
		_messageBox.ShowMessageBox("Пожалуйста, оцените игру", "Мы заметили, что вам понравилась игра, оставьте пожалуйста отзыв на Google Play", MainMenuUiMessageBoxType.MessageChoose, () =>
		{
			Application.OpenURL("market://details?id=com.caltatix.legion");
		}, false);
	}
}
