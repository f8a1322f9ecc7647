// Stand-in for the Facebook SDK: FB, log-in gives a local signed-in user; Graph API calls answer an empty "data" list.
using System.Collections.Generic;
using Facebook;

public static class FB
{
    /// <summary>
    /// What AccessToken and UserId hold once the local user is logged in (there is no Facebook
    /// here).
    /// </summary>
    public const string LocalAccessToken = "local-facebook-token";
    public const string LocalUserId = "local";

    private static bool _isInitialized;
    private static bool _isLoggedIn;

    public static string AppId
    {
        get { return "local-app"; }
    }

    public static bool IsInitialized
    {
        get { return _isInitialized; }
    }

    public static bool IsLoggedIn
    {
        get { return _isLoggedIn; }
    }

    public static string AccessToken
    {
        get { return _isLoggedIn ? LocalAccessToken : string.Empty; }
    }

    public static string UserId
    {
        get { return _isLoggedIn ? LocalUserId : string.Empty; }
    }

    public static void Init(InitDelegate onInitComplete)
    {
        _isInitialized = true;
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    /// <summary>
    /// Logs the local user in and answers at once with an error-free result.
    /// </summary>
    public static void Login(string scope, FacebookDelegate callback)
    {
        _isLoggedIn = true;
        if (callback != null)
        {
            callback(new FBResult(string.Empty, null));
        }
    }

    public static void Logout()
    {
        _isLoggedIn = false;
    }

    public static void ActivateApp()
    {
    }

    /// <summary>
    /// Answers at once with the text {"data":[]} and no texture.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        if (callback != null)
        {
            callback(new FBResult("{\"data\":[]}", null));
        }
    }
}
