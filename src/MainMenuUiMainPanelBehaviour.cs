/*
 * Runs the main menu's home panel: it caches scene controllers in Awake, routes button calls to
 * the Photon menu and the UI state machine, and on each enable shows a message box for each
 * pending state message. Each frame, Update keeps the play button in step with the Photon menu's
 * readiness and shows the clans object only for clan members. Update also performs two one-time
 * actions: automatic weapon repair and the offers check. Room-join events from CoreModel hide the
 * shared loading box; that subscription lasts from Start to OnDestroy.
 */
using I2.Loc;
using CaltaTix.Legion;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiMainPanelBehaviour : MainMenuUiPanelBase
{
	private Photon_MainMenu _photonMainMenu;
	
	private MainMenuUiState _uiStateBehaviour;
	
	private MainMenuCamera _mainMenuCamera;
	
	private LegionStateMachine _stateMachine;
	
	private MainMenuUiMessageBox _messageBox;
	
	private bool _isRepairedWeapons;
	
	private bool _checkOffers;
	
	public Button PlayButton;
	
	public Button ShopButton;
	
	public Button InventoryButton;
	
	[SerializeField]
	private GameObject _clansObject;
	
	private void Awake()
	{
		this._mainMenuCamera = UnityEngine.Object.FindObjectOfType<MainMenuCamera>();
		this._photonMainMenu = UnityEngine.Object.FindObjectOfType<Photon_MainMenu>();
		this._uiStateBehaviour = UnityEngine.Object.FindObjectOfType<MainMenuUiState>();
		this._stateMachine = UnityEngine.Object.FindObjectOfType<LegionStateMachine>();
		this._messageBox = UnityEngine.Object.FindObjectOfType<MainMenuUiMessageBox>();
	}
	
	private void Start()
	{
		CoreModel.Quark.JoinedRoom += OnRoomJoin;
	}
	
	/// <summary>
	/// Hides the loading box without changing its header text.
	/// </summary>
	public void OnRoomJoin(CaltaTix.Legion.Quark.CreateRoomRequest request)
	{
		MainMenuUiLoadingBoxBehaviour mainMenuUiLoadingBoxBehaviour = UnityEngine.Object.FindObjectOfType<MainMenuUiLoadingBoxBehaviour>();
		mainMenuUiLoadingBoxBehaviour.StateLoading(false);
	}
	
	private void OnDestroy()
	{
		CoreModel.Quark.JoinedRoom -= OnRoomJoin;
	}
	
	private void OnEnable()
	{
		// Runs on every enable, so returning to this panel shows any messages the state machine
		// left since the last visit.
		this.CheckStateMessages();
	}
	
	private void CheckStateMessages()
	{
		if (this._stateMachine == null)
		{
			return;
		}
		// Each message found is shown and then destroyed, so it appears once; all three kinds can
		// be pending together, and the message box queues them in this order.
		LegionStateMessage legionStateMessage = this._stateMachine.HasMessageOnCurrentState(LegionStateMessageType.KICKED_BY_ACTION_TIME_OUT);
		if (legionStateMessage != null)
		{
			this._messageBox.ShowMessageBox(ScriptLocalization.Get("WaitingLImitHeader"), ScriptLocalization.Get("WaitingLImitMessage"), MainMenuUiMessageBoxType.Message, null, false);
			this._stateMachine.DestroyMessage(legionStateMessage);
		}
		LegionStateMessage legionStateMessage2 = this._stateMachine.HasMessageOnCurrentState(LegionStateMessageType.DISCONNECT_FROM_PHOTON);
		if (legionStateMessage2 != null)
		{
			this._messageBox.ShowMessageBox(ScriptLocalization.Get("DisconnectFromPhotonHeader"), ScriptLocalization.Get("DisconnectFromPhotonMessage"), MainMenuUiMessageBoxType.Message, null, false);
			this._stateMachine.DestroyMessage(legionStateMessage2);
		}
		LegionStateMessage legionStateMessage3 = this._stateMachine.HasMessageOnCurrentState(LegionStateMessageType.KICKED_BY_ANTICHEAT);
		if (legionStateMessage3 != null)
		{
			this._messageBox.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("AnticheatKickMessage"), MainMenuUiMessageBoxType.Message, null, false);
			this._stateMachine.DestroyMessage(legionStateMessage3);
		}
	}
	
	public void PlayGame()
	{
		if (this._photonMainMenu == null)
		{
			Debug.LogError("Missing photon player");
			return;
		}
		this._photonMainMenu.PlayGame();
	}
	
	private IEnumerator ShowLocalMiniLoading()
	{
		MainMenuUiLoadingBoxBehaviour loadingBox = UnityEngine.Object.FindObjectOfType<MainMenuUiLoadingBoxBehaviour>();
		loadingBox.StateLoading("Подключение", true);
		yield return new WaitForSeconds(5f);
		loadingBox.StateLoading(false);
	}
	
	public void OnCallMultiplayerChoose()
	{
		this._uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.Multiplayer, true);
	}
	
	public void OnCallInventoryShop()
	{
		this._uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.Inventory, true);
	}
	
	/// <summary>
	/// Every weapon under half durability that the shop allows to repair is bought through the shop
	/// panel if affordable; unaffordable ones are skipped and a single no-money popup is shown. For
	/// example, repairs costing 30 and 50 that are both affordable give a popup of 80 credits for 2
	/// weapons.
	/// </summary>
	private void RepairAllWeapons()
	{
		MainMenuUiNotify mainMenuUiNotify = UnityEngine.Object.FindObjectOfType<MainMenuUiNotify>();
		int totalPrice = 0;
		int repairedCount = 0;
		bool couldAffordAll = true;
		foreach (CaltaTix.Legion.Dom.WeaponProfile item in from profile in CoreModel.Profile.Weapons.Values
		where profile.Durability < 0.5f
		select profile)
		{
			if (!CoreModel.Shop.CanRepairWeapon(item.Id))
			{
				continue;
			}
			CaltaTix.Legion.Dom.ShopOffer repairOffer = CoreModel.Shop.GetRepairOffer(item.Id);
			int repairAmountPrice = item.GetRepairAmountPrice(repairOffer);
			// Affordability is checked against the profile for each weapon in turn, right before
			// its purchase request.
			if (!CoreModel.Profile.HaveMoney(repairOffer, ViewSettings.GetCurrencyView(repairOffer.Currency), repairAmountPrice))
			{
				couldAffordAll = false;
			}
			else
			{
				MainMenuUiShopBehaviour mainMenuUiShopBehaviour = UnityEngine.Object.FindObjectOfType<MainMenuUiShopBehaviour>();
				mainMenuUiShopBehaviour.BuyItemRequest(repairOffer, null, null);
				totalPrice += repairAmountPrice;
				repairedCount++;
			}
		}
		if (!couldAffordAll)
		{
			mainMenuUiNotify.ShowPopup(ScriptLocalization.Get("NoMoneyForReapairWeapon"), null);
		}
		if (repairedCount == 0)
		{
			return;
		}
		// The popup is built from localized pieces; GetDeclension receives the count and three
		// localized word forms for it.
		mainMenuUiNotify.ShowPopup(string.Concat(new object[]
		{
			ScriptLocalization.Get("YouPay"),
			" <color=orange>",
			totalPrice,
			"</color> ",
			Utilities.GetDeclension(totalPrice, ScriptLocalization.Get("credits1"), ScriptLocalization.Get("credits2"), ScriptLocalization.Get("credits3")),
			" ",
			ScriptLocalization.Get("ForRepair"),
			" ",
			repairedCount,
			" ",
			Utilities.GetDeclension(repairedCount, ScriptLocalization.Get("weapon1"), ScriptLocalization.Get("weapon2"), ScriptLocalization.Get("weapon3"))
		}), null);
	}
	
	private void Update()
	{
		// Repair runs once per component lifetime, on the first frame where auto-repair is on and
		// the UI state is Multiplayer or later in the enum order.
		if (CoreModel.GameSettings.AutoRepair && this._uiStateBehaviour.UiState >= MainMenuUiState.UserInterfaceState.Multiplayer && !this._isRepairedWeapons)
		{
			this.RepairAllWeapons();
			this._isRepairedWeapons = true;
		}
		// Offers are checked once, only after a profile has loaded and its tutorial is complete.
		if (CoreModel.Profile != null && CoreModel.Profile.IsTutorialComplete && !this._checkOffers)
		{
			CoreModel.CheckOffers();
			this._checkOffers = true;
		}
		// This dereferences the cached Photon menu each frame, so that object must exist when this
		// panel wakes.
		this.PlayButton.interactable = this._photonMainMenu.ReadyToPlay;
		if (this._mainMenuCamera != null)
		{
			this._mainMenuCamera.StateAnimator(true);
		}
		if (CoreModel.Profile != null)
		{
			this._clansObject.SetActiveFast(CoreModel.IsInClan());
		}
	}
}
