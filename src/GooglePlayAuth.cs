using System;
using GooglePlayGames;
using CaltaTix.Legion;

/// <summary>
/// Google Play Games sign-in; the token is the server auth code that the game's server exchanges
/// with Google.
/// </summary>
public class GooglePlayAuth : IAuthorize
{
    /// <summary>
    /// The error reported when the sign-in succeeded but gave no auth code.
    /// </summary>
    private const string INTERNAL_ERROR = "InternalError";

    private Model _model;
    private Action<bool, string, string> _callback;
    /// <summary>
    /// When false, sign-in finishes without passing the token to the model.
    /// </summary>
    private bool _isAuthQuark;

    public GooglePlayAuth(Model model)
    {
        _model = model;
    }

    public void Authorize(Action<bool, string, string> callback, bool authQuark = true)
    {
        _isAuthQuark = authQuark;
        _callback = callback;

        PlayGamesPlatform platform = PlayGamesPlatform.Activate();
        if (platform.IsAuthenticated())
        {
            OnSignedIn(true, string.Empty);
        }
        else
        {
            platform.Authenticate(OnSignedIn, false);
        }
    }

    private void OnSignedIn(bool success, string error)
    {
        if (!success)
        {
            _callback(false, error, string.Empty);
            return;
        }

        string code = PlayGamesPlatform.Instance.GetServerAuthCode();
        if (string.IsNullOrEmpty(code))
        {
            _callback(false, INTERNAL_ERROR, string.Empty);
            return;
        }

        if (_isAuthQuark)
        {
            _model.AuthorizeGoogle(code);
        }

        _callback(true, string.Empty, code);
    }
}
