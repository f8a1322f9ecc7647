/*
 * Serializes message boxes so that only one window is visible at a time: every Show call enqueues
 * an action, and Update runs the next queued action only while the shared root object is inactive.
 * Running an action activates the root and the first window in MessageBoxesList whose type
 * matches, fills it in and remembers it as the active window for miss clicks. Closing hides all
 * windows and the root, which lets the next queued message appear on a later frame; Clear drops
 * queued messages without closing the current one.
 */
using CaltaTix.Legion;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuUiMessageBox : LegionBehaviour
{
	public GameObject MessageBoxRoot;
	
	private Animator BackgroundAnimator;
	
	/// <summary>
	/// Pending show actions in call order; at most one is removed per frame.
	/// </summary>
	private Queue<Action> _poolMessages = new Queue<Action>();
	
	public List<MainMenuUiMessageBoxWindow> MessageBoxesList;
	
	private MainMenuUiMessageBoxWindow _activeMessageBoxWindow;
	
	public AudioClip _showSound;
	
	/// <summary>
	/// The root's own active flag decides both whether the queue may advance and what HasMessages
	/// reports; queued but unshown messages do not count.
	/// </summary>
	private bool _isMessageActive
	{
		get
		{
			return this.MessageBoxRoot.gameObject.activeSelf;
		}
	}
	
	private void Start()
	{
		// The root must carry an Animator or startup throws; the root then starts hidden so the
		// queue can run.
		this.BackgroundAnimator = this.MessageBoxRoot.GetComponent<Animator>();
		if (this.BackgroundAnimator == null)
		{
			throw new NullReferenceException("back ground is null");
		}
		this.StateMessageBox(false);
	}
	
	public void OnMessageBoxClose()
	{
		this.StateMessageBox(false);
	}
	
	public void StateMessageBox(bool state)
	{
		// Hiding the root is what lets Update run the next queued message.
		if (!state)
		{
			this.CloseAllMessageBoxes();
		}
		this.MessageBoxRoot.gameObject.SetActive(state);
	}
	
	public void ShowRequestBox(string header, string message, bool checkboxDefaultValue, string checkboxLabel, Action<bool> onMessageClickOkay = null, Action<bool> onMessageClickNo = null, bool showExitButton = true)
	{
		// The request box uses the MessageChoose window with no Okay or No actions of its own; the
		// checkbox callbacks receive the checkbox state instead.
		this._poolMessages.Enqueue(delegate
		{
			MainMenuUiMessageBoxWindow mainMenuUiMessageBoxWindow = this.ShowMessage(header, message, MainMenuUiMessageBoxType.MessageChoose, null, null, showExitButton, string.Empty);
			mainMenuUiMessageBoxWindow.SetupCheckbox(checkboxDefaultValue, checkboxLabel, onMessageClickOkay, onMessageClickNo);
			this._activeMessageBoxWindow = mainMenuUiMessageBoxWindow;
		});
	}
	
	public void ShowMessageBox(string header, string message, MainMenuUiMessageBoxType type = MainMenuUiMessageBoxType.Message, Action onMessageClickOkay = null, bool showExitButton = true)
	{
		MainMenuUiMessageBoxWindow mainMenuUiMessageBoxWindow = this.ShowMessageBoxWithCallbacks(header, message, type, onMessageClickOkay, null, showExitButton);
		this._activeMessageBoxWindow = mainMenuUiMessageBoxWindow;
	}
	
	public MainMenuUiMessageBoxWindow ShowMessageBoxWithCallbacks(string header, string message, MainMenuUiMessageBoxType type, Action onMessageClickOkay = null, Action onMessageClickNo = null, bool showExitButton = true)
	{
		MainMenuUiMessageBoxWindow window = null;
		this._poolMessages.Enqueue(delegate
		{
			// Reward windows are refused here with a logged error and nothing is shown, so the
			// root stays hidden and the next queued message runs on a later frame.
			if (type == MainMenuUiMessageBoxType.MessageReward)
			{
				Debug.LogError("Use method ShowMessageReward, for show reward message.");
			}
			else
			{
				window = this.ShowMessage(header, message, type, onMessageClickOkay, onMessageClickNo, showExitButton, string.Empty);
				this._activeMessageBoxWindow = window;
			}
		});
		return window;
	}
	
	public MainMenuUiMessageBoxWindow ShowMessageChest(CaltaTix.Legion.Dom.ChestTemplate chest, CaltaTix.Legion.Dom.ShopOffer offer, Action onMessageClickButton = null)
	{
		MainMenuUiMessageBoxWindow window = null;
		this._poolMessages.Enqueue(delegate
		{
			window = this.ShowMessage(string.Empty, string.Empty, MainMenuUiMessageBoxType.MessageChests, onMessageClickButton, false, string.Empty);
			this._activeMessageBoxWindow = window;
			// The chest window needs a MainMenuUiMessageBoxWindowChestView component on the same
			// object.
			window.GetComponent<MainMenuUiMessageBoxWindowChestView>().Setup(chest, offer);
		});
		return window;
	}
	
	public MainMenuUiMessageBoxWindow ShowMessageReward(string header, string message, CaltaTix.Legion.Dom.ChestTemplate chest, Action onMessageClickButton = null, string buttonName = "", bool showExitButton = false)
	{
		MainMenuUiMessageBoxWindow window = null;
		this._poolMessages.Enqueue(delegate
		{
			window = this.ShowMessage(header, message, MainMenuUiMessageBoxType.MessageReward, onMessageClickButton, showExitButton, buttonName);
			window.SetupChest(chest);
			this._activeMessageBoxWindow = window;
		});
		return window;
	}
	
	public MainMenuUiMessageBoxWindow ShowMessageReward(string header, string message, int amount, CaltaTix.Legion.Dom.ShopCurrency currency, Action onMessageClickButton = null, string buttonName = "", bool showExitButton = false)
	{
		MainMenuUiMessageBoxWindow window = null;
		this._poolMessages.Enqueue(delegate
		{
			window = this.ShowMessage(header, message, MainMenuUiMessageBoxType.MessageReward, onMessageClickButton, showExitButton, buttonName);
			window.SetupMoney(amount, currency);
			this._activeMessageBoxWindow = window;
		});
		return window;
	}
	
	public MainMenuUiMessageBoxWindow ShowMessageReward(string header, string message, CaltaTix.Legion.Dom.IItem item, Action onMessageClickButton = null, string buttonName = "", bool showExitButton = false)
	{
		MainMenuUiMessageBoxWindow window = null;
		this._poolMessages.Enqueue(delegate
		{
			window = this.ShowMessage(header, message, MainMenuUiMessageBoxType.MessageReward, onMessageClickButton, showExitButton, buttonName);
			window.SetupItem(item);
			this._activeMessageBoxWindow = window;
		});
		return window;
	}
	
	public MainMenuUiMessageBoxWindow ShowMessageReward(string header, string message, CaltaTix.Legion.Dom.UserReward reward, Action onMessageClickButton = null, string buttonName = "", bool showExitButton = false)
	{
		MainMenuUiMessageBoxWindow window = null;
		this._poolMessages.Enqueue(delegate
		{
			window = this.ShowMessage(header, message, MainMenuUiMessageBoxType.MessageReward, onMessageClickButton, showExitButton, buttonName);
			window.SetupItem(reward);
			this._activeMessageBoxWindow = window;
		});
		return window;
	}
	
	/// <summary>
	/// Variant for single-button windows; it passes no No action.
	/// </summary>
	private MainMenuUiMessageBoxWindow ShowMessage(string header, string message, MainMenuUiMessageBoxType type, Action onMessageClickOkay, bool showExitButton, string nameButton)
	{
		MainMenuUiMessageBoxWindow mainMenuUiMessageBoxWindow = this.ShowMessage(header, message, type, onMessageClickOkay, null, showExitButton, nameButton);
		this._activeMessageBoxWindow = mainMenuUiMessageBoxWindow;
		return mainMenuUiMessageBoxWindow;
	}
	
	private MainMenuUiMessageBoxWindow ShowMessage(string header, string message, MainMenuUiMessageBoxType type, Action onMessageClickOkay, Action onMessageClickNo, bool showExitButton, string nameButton)
	{
		MainMenuUiMessageBoxWindow mainMenuUiMessageBoxWindow = null;
		// Every window is deactivated before the matching one is enabled, so only one window shows
		// even though all share the root.
		this.StateMessageBox(true);
		this.CloseAllMessageBoxes();
		// Only the first window of the requested type in list order is used; later windows of that
		// type are never shown here.
		foreach (MainMenuUiMessageBoxWindow mainMenuUiMessageBoxWindow2 in this.MessageBoxesList)
		{
			if (mainMenuUiMessageBoxWindow2.MessageWindowType != type)
			{
				continue;
			}
			mainMenuUiMessageBoxWindow2.gameObject.SetActive(true);
			mainMenuUiMessageBoxWindow = mainMenuUiMessageBoxWindow2;
			break;
		}
		if (mainMenuUiMessageBoxWindow == null)
		{
			throw new NullReferenceException("Window isnt found! : " + type.ToString());
		}
		mainMenuUiMessageBoxWindow.SetupMessage(header, message, onMessageClickOkay, onMessageClickNo, showExitButton, nameButton);
		if (this._showSound != null)
		{
			PW_AudioSys.instance.Play(this._showSound, PW_AudioSys.instance.transform, 1f, 1f, true, false, false);
		}
		return mainMenuUiMessageBoxWindow;
	}
	
	public bool HasMessages()
	{
		return this._isMessageActive;
	}
	
	public void Clear()
	{
		// Only pending messages are dropped; a box that is already showing stays open.
		this._poolMessages.Clear();
	}
	
	private void CloseAllMessageBoxes()
	{
		foreach (MainMenuUiMessageBoxWindow mainMenuUiMessageBoxWindow in this.MessageBoxesList)
		{
			if (mainMenuUiMessageBoxWindow != null)
			{
				mainMenuUiMessageBoxWindow.gameObject.SetActive(false);
			}
		}
	}
	
	private void Update()
	{
		// Showing a message activates the root, so at most one queued message runs before the user
		// closes it.
		if (!this._isMessageActive && this._poolMessages.Count > 0)
		{
			this._poolMessages.Dequeue()();
		}
	}
	
	public void OnCallMissClick()
	{
		// Miss clicks go to the most recently shown window; nothing happens before any window has
		// been shown.
		if (this._activeMessageBoxWindow != null)
		{
			this._activeMessageBoxWindow.OnCallMissClick();
		}
	}
}
