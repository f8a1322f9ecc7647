/*
 * Implements IAuthorize through the Facebook SDK. Authorize stores the callback, initializes the
 * SDK if it is not yet initialized, then logs in or reuses an existing session. It reports success
 * with the access token, or failure with the SDK's error. When authQuark is true, a successful
 * login also passes the token to the model's AuthorizeFacebook.
 */
using System;
using Facebook;
using CaltaTix.Legion;

public class FacebookAuth : IAuthorize
{
    public static bool Enabled = false; 
    private Action<bool, string, string> _callback;
    private bool _isAuthQuark;

    public FacebookAuth(CaltaTix.Legion.Model model)
    {
        _model = model;
    }

    private Model _model;

    public void Authorize(Action<bool, string, string> callback, bool authQuark = true)
    {
        _isAuthQuark = authQuark;
        _callback = callback;

        FBSettings.Logging = false;

        if (!FB.IsInitialized)
        {
            FB.Init(Init);
        }
        else
        {
            Init();
        }
    }

    private void Init()
    {
        if (FB.IsLoggedIn)
        {
            // An already logged-in session goes through the same OnLogged path, using an empty
            // result that carries no error.
            OnLogged(new FBResult(string.Empty, null));
        }
        else
        {
            FB.Login("user_friends,publish_actions", OnLogged);
        }

        FB.ActivateApp();
    }

    private void OnLogged(FBResult result)
    {
        // Success requires no error together with a non-empty access token and a non-empty user
        // id.
        if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(FB.AccessToken) && !string.IsNullOrEmpty(FB.UserId))
        {
            if (_isAuthQuark)
            {
                _model.AuthorizeFacebook(FB.AccessToken);
            }
                
            _callback(true, string.Empty, FB.AccessToken);
        } 
        else
        {
            _callback(false, result.Error, string.Empty);
        }
    }
}
