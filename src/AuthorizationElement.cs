/*
 * Drives one account row of the settings UI, with a status line and a button, for one sign-in
 * service. Its owner writes Status each frame. The property setter redraws both texts only when
 * the value actually changes. A button click either offers a sign-out confirmation or starts
 * linking through the scene's Authorization object, depending on the current status. After a
 * sign-out confirmation, the cached authentication is dropped, and the application is reloaded if
 * the remaining sign-in state no longer matches the profile.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine.UI;
using UnityEngine;
using I2.Loc;

public class AuthorizationElement : LegionBehaviour
{
    /// <summary>
    /// Inserted into the localized status format, for example the AuthorizedAccount text.
    /// </summary>
    [SerializeField]
    private string _serviceName;
    [SerializeField]
    private Text _statusText;
    [SerializeField]
    private Text _buttonText;


    private Authorization _authorization;
    private MainMenuUiMessageBox _message;

    private AuthStatus _status;

    /// <summary>
    /// Setting the same value again does nothing, so assigning it every frame is cheap and does not
    /// reapply the texts.
    /// </summary>
    public AuthStatus Status
    {
        get
        {
            return _status;
        }
        set
        {
            if (_status == value)
            {
                return;
            }
            _status = value;
            OnStatusUpdated();
        }
    }

    private void Awake()
    {
        _authorization = FindObjectOfType<Authorization>();
        _message = FindObjectOfType<MainMenuUiMessageBox>();
        // The setter only redraws on a change, so this call is needed to fill the texts for the
        // initial default status.
        OnStatusUpdated();
    }

    private void OnStatusUpdated()
    {
        // A status outside these three cases leaves both texts unchanged.
        switch (_status)
        {
            case AuthStatus.Authorized:
                _statusText.text = string.Format(ScriptLocalization.Get("AuthorizedAccount"), _serviceName);
                _buttonText.text = ScriptLocalization.Get("LeaveGoogleAccountHeader");
                break;
            case AuthStatus.NoAuthorized:
                _statusText.text = string.Format(ScriptLocalization.Get("LinkedAccount"), _serviceName);
                _buttonText.text = ScriptLocalization.Get("AuthorizeButton");
                break;
            case AuthStatus.NoLinked:
                _statusText.text = string.Format(ScriptLocalization.Get("NoLinkedAccount"), _serviceName);
                _buttonText.text = ScriptLocalization.Get("ConnectAccount");
                break;
        }
    }

    /// <summary>
    /// authType is mapped to a service by AuthorizationServiceUtils. A service other than Facebook
    /// or GooglePlay produces no action in any status.
    /// </summary>
    public void ClickButton(string authType)
    {
        var serv = AuthorizationServiceUtils.GetServise(authType);
        switch (_status)
        {
            // Signing out is not immediate: the matching sign-out handler only runs if the user
            // accepts the choice dialog.
            case AuthStatus.Authorized:
                if (serv == AuthorizationService.Facebook)
                {
                    _message.ShowMessageBox(ScriptLocalization.Get("LeaveGoogleAccountHeader"), ScriptLocalization.Get("LeaveGoogleAccountMessage"), MainMenuUiMessageBoxType.MessageChoose, OnSignOutFacebook);
                }
                else if (serv == AuthorizationService.GooglePlay)
                {
                    _message.ShowMessageBox(ScriptLocalization.Get("LeaveGoogleAccountHeader"), ScriptLocalization.Get("LeaveGoogleAccountMessage"), MainMenuUiMessageBoxType.MessageChoose, OnSignOutPlayGames);
                }
                break;
            // NoLinked and NoAuthorized share one path, so an unlinked account and a linked but
            // signed-out account both start the same link call.
            case AuthStatus.NoLinked:
            case AuthStatus.NoAuthorized:
                if (serv == AuthorizationService.Facebook)
                {
                    _authorization.LinkFacebook();
                }
                else if (serv == AuthorizationService.GooglePlay)
                {
                    _authorization.LinkPlayGames();
                }
                break;
        }
    }

    private void OnSignOutFacebook()
    {
        FB.Logout();
        AuthenticationCache.Drop();
        ReloadIfNotAuthorized();
    }

    private void OnSignOutPlayGames()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        AuthenticationCache.Drop();
        ReloadIfNotAuthorized();
    }

    /// <summary>
    /// Reloads when no provider is signed in, or when Play Games is not linked to the profile and
    /// Facebook is signed out, or when Facebook is linked but the Social local user is not
    /// authenticated. Example: signing out of Play Games while Facebook is linked and still logged
    /// in fails the first two tests and passes the third, so the app reloads. The checks run in
    /// order, and at most one reload is requested.
    /// </summary>
    private void ReloadIfNotAuthorized()
    {
        AuthenticationCache.Drop();
        bool localUserAuthenticated = Social.localUser.authenticated;
        if (!localUserAuthenticated && !FB.IsLoggedIn)
        {
            Utilities.ReloadApplication();
        }
        else if (!CoreModel.Profile.IsPlayGamesLinked() && !FB.IsLoggedIn)
        {
            Utilities.ReloadApplication();
        }
        else if (CoreModel.Profile.IsFacebookLinked() && !localUserAuthenticated)
        {
            Utilities.ReloadApplication();
        }
    }
}
