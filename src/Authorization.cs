/*
 * Drives main-menu sign-in. Once the game config exists, it starts the Facebook SDK and then
 * Google Play Games, waiting up to five seconds for each. It then either resumes from a cached
 * token for the current server version or picks a service and authorizes through it. Setting
 * AuthorizationType swaps the IAuthorize handler and remembers the previous type, so a failed
 * attempt can roll back. Sign-in results land in OnAuthenticationComplete, while linking an extra
 * service runs TryLinkAccount, LinkAccount, CoreModel.LinkAccount, then OnLinkSuccess or
 * OnLinkError. A static flag keeps a guest choice for the life of the process, and the
 * AUTHORIZATION_ACCEPTED player pref keeps it across launches.
 */
using System;
using System.Collections;
using GooglePlayGames;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Authorization : LegionBehaviour
{
    private AuthorizationService _authorizationType;
    private AuthorizationService _oldAuthorizationType;

    private MainMenuUiState _uiState;
    private MainMenuUiLoadingBoxBehaviour _loading;
    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiMainLoadingBehaviour _mainLoadingBehaviour;
    private MainMenuUiBehaviour _uiBehaviour;
    
    /// <summary>
    /// Seconds left to wait for the Facebook init callback. Ininitialize counts it down by frame
    /// time and nothing resets it, so each instance waits at most once.
    /// </summary>
    private float _facebookTimeout = 5f;
    private float _googleTimeout = 5f;

    private IAuthorize _currentAuthorizationHandler;

    private bool _receivedGoogleCallback;
    private bool _receivedFacebookCallback;

    /// <summary>
    /// Static, so it outlives this component and steers RunInitialAuthorization toward Guest when
    /// the menu is built again in the same process.
    /// </summary>
    private static bool _authorizedAsGuest = false;

    /// <summary>
    /// The message box and main loading behaviour are not looked up here; the properties at the end
    /// find them on first use.
    /// </summary>
    private void Awake()
    {
        _uiState = FindObjectOfType<MainMenuUiState>();
        _loading = FindObjectOfType<MainMenuUiLoadingBoxBehaviour>();
        _uiBehaviour = FindObjectOfType<MainMenuUiBehaviour>();
    }
    
    private IEnumerator Start()
    {
        // Polls once per frame; nothing below runs until the config is loaded.
        while (CoreModel.GameConfig == null)
            yield return null;

        yield return StartCoroutine(Ininitialize());
        
        // A cache valid for the current server version skips authorization entirely and starts
        // loading with the stored crypto key and token.
        if (AuthenticationCache.HasValidCache(CoreModel.GameConfig.Server.Version))
        {
            var token = AuthenticationCache.ReadAuthToken();
            var cryptoKey = AuthenticationCache.ReadCryptoKey();
            CoreModel.BeginGameLoading(cryptoKey, token);
        }
        else
        {
            AuthenticationCache.Drop();
            RunInitialAuthorization();
        }
    }

    /// <summary>
    /// Runs the two SDK setups one after the other, so the worst case is about ten seconds of
    /// waiting. After a timeout it carries on, and RunInitialAuthorization reads whatever SDK state
    /// exists.
    /// </summary>
    private IEnumerator Ininitialize()
    {
        InitFacebook();

        while (!_receivedFacebookCallback && _facebookTimeout > 0f)
        {
            _facebookTimeout -= Time.deltaTime;
            yield return null;
        }

        InitGooglePlay();

        while (!_receivedGoogleCallback && _googleTimeout > 0f)
        {
            _googleTimeout -= Time.deltaTime;
            yield return null;
        }
    }
    
    private void InitGooglePlay()
    {
        PlayGamesPlatform.Activate();
        // The callback sets the flag whatever the result, so a failed sign-in ends the wait as
        // early as a successful one.
        PlayGamesPlatform.Instance.Authenticate(_ => { _receivedGoogleCallback = true; }, true);
    }

    private void InitFacebook()
    {
        // An SDK that is already initialized would not call back again, so the flag is set
        // directly.
        if (!FB.IsInitialized)
            FB.Init(() => _receivedFacebookCallback = true);
        else
            _receivedFacebookCallback = true;
    }
    
    /// <summary>
    /// Picks the first match: an authenticated Google Play user, then a Facebook login, then Guest
    /// in the editor. On a device, Guest is used after an accepted guest warning or an earlier
    /// guest sign-in in this process, and Google Play otherwise.
    /// </summary>
    private void RunInitialAuthorization()
    {
        if (Social.localUser.authenticated)
        {
            AuthorizeWith(AuthorizationService.GooglePlay);
            return;
        }

        if (FB.IsLoggedIn)
        {
            AuthorizeWith(AuthorizationService.Facebook);
            return;
        }

        if (Application.isEditor)
        {
            AuthorizeWith(AuthorizationService.Guest);
        }
        else
        {
            bool hasAcceptAuthorization = PlayerPrefs.HasKey("AUTHORIZATION_ACCEPTED");
            if (_authorizedAsGuest || hasAcceptAuthorization)
                AuthorizeWith(AuthorizationService.Guest);
            else
                AuthorizeWith(AuthorizationService.GooglePlay);
        }
    }

    public void AuthorizeAtGooglePlay()
    {
        AuthorizeWith(AuthorizationService.GooglePlay);
    }

    public void AuthorizeAtFacebook()
    {
        AuthorizeWith(AuthorizationService.Facebook);
    }

    public void AuthorizeAsGuest()
    {
        AuthorizeWith(AuthorizationService.Guest);
    }

    private void AuthorizeWith(AuthorizationService type)
    {
        // The setter builds the matching handler, or throws for an unsupported service.
        AuthorizationType = type;

        if (_currentAuthorizationHandler == null)
            throw new Exception("Authorization not found");

        _loading.StateLoading(true);
        _currentAuthorizationHandler.Authorize(OnAuthenticationComplete, true);

    }

    /// <summary>
    /// Always hides the loading box and closes the Authorization panel first. The Connection state
    /// is shown only while main loading has not reached WaitingProfile.
    /// </summary>
    private void OnAuthenticationComplete(bool isSuccess, string error, string token)
    {
        _loading.StateLoading(false);
        _uiBehaviour.GetPanelById("Authorization").ClosePanel(true);
        if (MainLoadingBehaviour != null && MainLoadingBehaviour.GetLoadingStage() < MainMenuLoadingStages.WaitingProfile)
        {
            _uiState.ChangeState(MainMenuUiState.UserInterfaceState.Connection);
        }

        if (isSuccess)
        {
            var hasAcceptAuthorization = PlayerPrefs.HasKey("AUTHORIZATION_ACCEPTED");
            // The first guest sign-in on a device shows the warning once and stores the acceptance
            // key, so later starts go straight to Guest.
            if (AuthorizationType == AuthorizationService.Guest && !Application.isEditor)
            {
                _authorizedAsGuest = true;
                if (!hasAcceptAuthorization)
                {
                    MessageBox.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("GooglePlayDesc"));
                    PlayerPrefs.SetInt("AUTHORIZATION_ACCEPTED", 1);
                }
            }
            else
            {
                // A non-guest success removes the key, so the next start without an active Google
                // or Facebook session tries Google Play again.
                if (hasAcceptAuthorization)
                    PlayerPrefs.DeleteKey("AUTHORIZATION_ACCEPTED");

                _authorizedAsGuest = false;
            }
        }
        else
        {
            // A null or empty error shows no message but still rolls back below.
            if (error == "InternalError")
                MessageBox.ShowMessageBox(ScriptLocalization.Get("QuarkErrorAuthorizationHeader"), ScriptLocalization.Get("InternalErrorAuthGooglePlay"));
            else if (!string.IsNullOrEmpty(error))
                MessageBox.ShowMessageBox(ScriptLocalization.Get("QuarkErrorAuthorizationHeader"), string.Concat(ScriptLocalization.Get("QuarkErrorAuthorizationMessage"), ": ", error));

            // Rolling back through the setter also rebuilds the handler. For example, a failed
            // Facebook attempt from Guest leaves the type Guest and the remembered previous type
            // Facebook.
            AuthorizationType = _oldAuthorizationType;
            _uiState.ChangeState(MainMenuUiState.UserInterfaceState.Authorization);
        }
    }

    public void LinkFacebook()
    {
        TryLinkAccount(AuthorizationService.Facebook);
    }

    public void LinkPlayGames()
    {
        TryLinkAccount(AuthorizationService.GooglePlay);
    }
    
    private void TryLinkAccount(AuthorizationService type)
    {
        // Dropping the cache makes the next launch authorize again instead of resuming the old
        // token.
        AuthenticationCache.Drop();
        _loading.StateLoading(true);
        AuthorizationType = type;
        _currentAuthorizationHandler.Authorize(LinkAccount, false);
    }
    
    private void LinkAccount(bool success, string error, string token)
    {   
        // If the profile already has this service, nothing is sent to the server and only the
        // loading box is hidden.
        if (CoreModel.Profile.IsAuthorizedAt(AuthorizationType))
        {
            _authorizedAsGuest = false;
            _loading.StateLoading(false);
            return;
        } 
        if (success)
        {
            _authorizedAsGuest = false;
            CoreModel.LinkAccount(token, AuthorizationType, false, OnLinkSuccess, OnLinkError);
        }
        else
        {
            if (!string.IsNullOrEmpty(error))
                MessageBox.ShowMessageBox(ScriptLocalization.Get("QuarkErrorAuthorizationHeader"), string.Concat(ScriptLocalization.Get("QuarkErrorAuthorizationMessage"), ": ", error));

            _loading.StateLoading(false);
            AuthorizationType = _oldAuthorizationType;
        }
    }
    
    private void OnLinkSuccess()
    {
        // The message shows the enum's text. LinkedServices instead gets the server name from
        // GetName, and CreateServiceSet then rebuilds from that list.
        MessageBox.ShowMessageBox(ScriptLocalization.Get("Congratulations"),
            string.Format(ScriptLocalization.Get("SuccessfullLinkAccount"), AuthorizationType),
            MainMenuUiMessageBoxType.Message);
        _loading.StateLoading(false);
        CoreModel.Profile.LinkedServices.Add(AuthorizationType.GetName());
        CoreModel.Profile.CreateServiceSet();
    }
    
    private void OnLinkError(int code, string message)
    {
        _loading.StateLoading(false);
        // For code -12 the player is signed out of the service just tried and the application
        // reloads; any other code only hides the loading box.
        if (code == -12)
        {
            if (AuthorizationType == AuthorizationService.Facebook)
                FB.Logout();
            else if (AuthorizationType == AuthorizationService.GooglePlay)
                PlayGamesPlatform.Instance.SignOut();

            Utilities.ReloadApplication();
        }
    }

    public AuthorizationService AuthorizationType
    {
        get { return _authorizationType; }
        // Every assignment, even of the same value, shifts the current type into
        // _oldAuthorizationType and creates a fresh handler.
        private set
        {
            _oldAuthorizationType = _authorizationType;
            _authorizationType = value;
            OnTypeChanged();
        }
    }

    private void OnTypeChanged()
    {
        _currentAuthorizationHandler = CreateAuthorizationHandler();
    }

    private IAuthorize CreateAuthorizationHandler()
    {
        switch (_authorizationType)
        {
            case AuthorizationService.GooglePlay:
                return new GooglePlayAuth(CoreModel);
            case AuthorizationService.Facebook:
                return new FacebookAuth(CoreModel);
            case AuthorizationService.Guest:
                return new GuestAuth(CoreModel);
            default:
                throw new InvalidOperationException("Unsupported service: " + _authorizationType);
        }
    }

    /// <summary>
    /// Found on first use, then cached in the backing field.
    /// </summary>
    private MainMenuUiMessageBox MessageBox { get { return _messageBox ?? (_messageBox = FindObjectOfType<MainMenuUiMessageBox>()); } }
    private MainMenuUiMainLoadingBehaviour MainLoadingBehaviour { get { return _mainLoadingBehaviour ?? (_mainLoadingBehaviour = FindObjectOfType<MainMenuUiMainLoadingBehaviour>()); } }
}
