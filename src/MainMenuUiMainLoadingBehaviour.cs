/*
 * Drives the startup loading screen: each frame it finds the first remote prerequisite still
 * missing and shows a localized status for that stage, and once all are present it switches the UI
 * to the main menu and stops checking. For its whole lifetime it also listens for API and
 * connection errors from CoreModel, turning most of them into message boxes whose accept button
 * reloads the application or quits. Subscriptions made in Awake are removed in OnDestroy.
 */
using I2.Loc;
using CaltaTix.Legion;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiMainLoadingBehaviour : LegionBehaviour
{
	private MainMenuLoadingStages _connectionStages;
	
	private MainMenuUiState _uiStateBehaviour;
	
	public Text _statusMessageText;
	
	public Text _versionText;
	
	public Text _serverText;
	
	public bl_LoadingEffect _loadingWidget;
	
	private bool _loadingCompleted;
	
	public Animator BackgroundAnimator;
	
	private bool _backgroundAnimated;
	
	private void Awake()
	{
		// Update throws when this lookup found nothing, so a MainMenuUiState must exist in the
		// scene when this component wakes.
		this._uiStateBehaviour = UnityEngine.Object.FindObjectOfType<MainMenuUiState>();
		CoreModel.Quark.OnError += OnConnectionError;
		CoreModel.OnApiError += OnApiError;
	}
	
	private IEnumerator Start()
	{
		// Update keeps running while this loop waits, so stage checks can proceed before the
		// version and server texts are filled.
		while (!CoreModel.Gateways.IsGatewayInitialized)
		{
			yield return null;
		}
		this._loadingCompleted = false;
		this._versionText.text = CoreModel.ApiVersion;
		this._serverText.text = "<color=green>" + ScriptLocalization.Get(CoreModel.Gateways.Current.Code) + "</color>";
		// The background starts in the not-completed state; LoadingCompleted sets the same
		// parameter to true.
		this.BackgroundAnimator.SetBool("LoadingCompleted", false);
		this._loadingWidget.isLoading = true;
	}
	
	private void Update()
	{
		if (this._uiStateBehaviour == null)
		{
			throw new NullReferenceException("MainMenuUiState controller is missed");
		}
		// The status text is refreshed before CheckConnection updates the stage, so a new stage
		// shows up in the text on the following frame.
		this.UpdateLoadingStage();
		this.CheckConnection();
	}
	
	private void UpdateLoadingStage()
	{
		string text = string.Empty;
		// A stage with no case here leaves the status text empty.
		switch (this._connectionStages)
		{
		case MainMenuLoadingStages.Nothing:
			text = ScriptLocalization.Get("MainLoadingStagesInitializations");
			break;
		case MainMenuLoadingStages.CheckInternet:
			text = ScriptLocalization.Get("MainLoadingStagesConnection\uFEFF");
			break;
		case MainMenuLoadingStages.WaitingRemoteGameConfig:
			text = ScriptLocalization.Get("MainLoadingStagesServerConfig");
			break;
		case MainMenuLoadingStages.WaitingAuthorization:
			text = ScriptLocalization.Get("MainLoadingStagesAuthorize");
			break;
		case MainMenuLoadingStages.WaitingRemoteGameData:
			text = ScriptLocalization.Get("MainLoadingStaticConfigs");
			break;
		case MainMenuLoadingStages.WaitingRemoteRewards:
			text = ScriptLocalization.Get("MainLoadingStagesPrizes");
			break;
		case MainMenuLoadingStages.WaitingShopData:
			text = ScriptLocalization.Get("MainLoadingStagesShop");
			break;
		case MainMenuLoadingStages.WaitingProfile:
			text = ScriptLocalization.Get("MainLoadingProfile");
			break;
		case MainMenuLoadingStages.ConnectionToPhotonServer:
			text = ScriptLocalization.Get("MainLoadingStagesConnectionToLobby");
			break;
		case MainMenuLoadingStages.LoadingCompleted:
			text = ScriptLocalization.Get("MainLoadingStagesCompleted");
			break;
		}
		this._statusMessageText.text = text;
	}
	
	private void OnApiError(int code, string error)
	{
		Debug.LogError(code + ": " + error);
		MainMenuUiMessageBox mainMenuUiMessageBox = UnityEngine.Object.FindObjectOfType<MainMenuUiMessageBox>();
		// Without a message box in the scene the error is only logged.
		if (mainMenuUiMessageBox != null)
		{
			// Code -20 gets its own box with the current API version formatted into the message,
			// and it quits on accept; codes -5 and -12 are only logged; any other code shows a
			// generic box with the code appended and reloads the application on accept.
			if (code == -20)
			{
				string apiVersion = CoreModel.ApiVersion;
				mainMenuUiMessageBox.ShowMessageBox(ScriptLocalization.Get("CantConnectError"), string.Format(ScriptLocalization.Get("ApiOutdatedMessage"), apiVersion), MainMenuUiMessageBoxType.Message, delegate()
				{
					this.Exit();
				}, false);
			}
			else if (code != -5 && code != -12)
			{
				mainMenuUiMessageBox.ShowMessageBox(ScriptLocalization.Get("CantConnectError"), ScriptLocalization.Get("CantConnectErrorMessage") + ": " + code, MainMenuUiMessageBoxType.Message, delegate()
				{
					this.OnErrorMessageBoxAccept();
				}, false);
			}
		}
	}
	
	private void OnErrorMessageBoxAccept()
	{
		Utilities.ReloadApplication();
	}
	
	private void Exit()
	{
		Application.Quit();
	}
	
	private void OnConnectionError(CaltaTix.Legion.Quark.QuarkError error, string message)
	{
		// Only the error kinds listed in the switch produce a message box; any other kind is
		// ignored here.
		bool showMessageBox = false;
		MainMenuUiMessageBox mainMenuUiMessageBox = UnityEngine.Object.FindObjectOfType<MainMenuUiMessageBox>();
		string translatedMessage = string.Empty;
		switch (error)
		{
		case CaltaTix.Legion.Quark.QuarkError.ConnectionError:
			showMessageBox = true;
			translatedMessage = ScriptLocalization.Get("QuarkErrorConnection");
			break;
		case CaltaTix.Legion.Quark.QuarkError.InvalidEncryption:
			showMessageBox = true;
			translatedMessage = "Invalid Encryption";
			break;
		case CaltaTix.Legion.Quark.QuarkError.InvalidMessageFormat:
			showMessageBox = true;
			translatedMessage = ScriptLocalization.Get("QuarkErrorValidation");
			break;
		case CaltaTix.Legion.Quark.QuarkError.InvalidCommand:
			showMessageBox = true;
			translatedMessage = ScriptLocalization.Get("QuarkErrorInvalidCommand");
			break;
		case CaltaTix.Legion.Quark.QuarkError.InvalidAuthorizationToken:
			showMessageBox = true;
			translatedMessage = ScriptLocalization.Get("QuarkErrorInvalidToken");
			break;
		case CaltaTix.Legion.Quark.QuarkError.UserDoesNotExist:
			showMessageBox = true;
			translatedMessage = ScriptLocalization.Get("QuarkErrorUserDoesNotExist");
			break;
		}
		string serverMessage = (error != CaltaTix.Legion.Quark.QuarkError.ReadWriteError) ? string.Empty : (": " + message);
		if (showMessageBox)
		{
			// The text joins the translated message with the enum name, for example the
			// QuarkErrorConnection text followed by " - ConnectionError".
			mainMenuUiMessageBox.ShowMessageBox(ScriptLocalization.Get("Error"), translatedMessage + " - " + error + serverMessage, MainMenuUiMessageBoxType.Message, delegate()
			{
				this.OnErrorMessageBoxAccept();
			}, false);
		}
	}
	
	private void CheckConnection()
	{
		// Once loading has completed the checks stop, so LoadingCompleted and its analytics call
		// do not repeat each frame.
		if (this._loadingCompleted)
		{
			return;
		}
		// Prerequisites are checked in a fixed order and the first missing one becomes the stage;
		// for example, with config and authorization present but no static data, the stage is
		// WaitingRemoteGameData even if the profile has already arrived.
		if (CoreModel.GameConfig == null)
		{
			this._connectionStages = MainMenuLoadingStages.WaitingRemoteGameConfig;
			return;
		}
		if (!CoreModel.IsAuthorized)
		{
			this._connectionStages = MainMenuLoadingStages.WaitingAuthorization;
			return;
		}
		if (CoreModel.StaticGameData == null)
		{
			this._connectionStages = MainMenuLoadingStages.WaitingRemoteGameData;
			return;
		}
		if (CoreModel.RemoteRewards == null)
		{
			this._connectionStages = MainMenuLoadingStages.WaitingRemoteRewards;
			return;
		}
		if (CoreModel.Shop == null)
		{
			this._connectionStages = MainMenuLoadingStages.WaitingShopData;
			return;
		}
		if (CoreModel.Profile == null)
		{
			this._connectionStages = MainMenuLoadingStages.WaitingProfile;
			return;
		}
		// The last step waits for the Photon client to be inside the lobby.
		if (!PhotonNetwork.insideLobby)
		{
			this._connectionStages = MainMenuLoadingStages.ConnectionToPhotonServer;
			return;
		}
		this.LoadingCompleted();
	}
	
	private void LoadingCompleted()
	{
		this._connectionStages = MainMenuLoadingStages.LoadingCompleted;
		this._uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu, true);
		// The guard keeps the background completion animation from being triggered more than once.
		if (!this._backgroundAnimated)
		{
			this.BackgroundAnimator.SetBool("LoadingCompleted", true);
			this._backgroundAnimated = true;
		}
		this._loadingCompleted = true;
		LegionAnalytics.LogLoadingPassed();
		// The level-up window check runs right after the switch to the main menu, and a SystemUi
		// must be present in the scene for it.
		SystemUi systemUi = UnityEngine.Object.FindObjectOfType<SystemUi>();
		systemUi.TryShowLevelUpWindow();
	}
	
	/// <summary>
	/// Lets other components read which stage the loader is currently showing.
	/// </summary>
	public MainMenuLoadingStages GetLoadingStage()
	{
		return this._connectionStages;
	}
	
	private void OnDestroy()
	{
		CoreModel.Quark.OnError -= OnConnectionError;
		CoreModel.OnApiError -= OnApiError;
	}
}
