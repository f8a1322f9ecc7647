/*
 * Once per frame, recomputes the Google Play and Facebook row statuses from the profile's linked
 * flags and the live sign-in state of each SDK. It hands the results to the two
 * AuthorizationElement rows, which redraw only on change.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class AuthorizationUi : LegionBehaviour
{
    [SerializeField]
    private AuthorizationElement _googlePlay;
    [SerializeField]
    private AuthorizationElement _facebook;

    private void Awake()
    {
        // The Facebook row is hidden when FacebookAuth is disabled, but Update still assigns its
        // status.
        _facebook.gameObject.SetActive(FacebookAuth.Enabled);
    }

    private void Update()
    {
        _googlePlay.Status = (CoreModel.Profile.IsPlayGamesLinked() ? AuthStatus.NoAuthorized : AuthStatus.NoLinked);
        _facebook.Status = (CoreModel.Profile.IsFacebookLinked() ? AuthStatus.NoAuthorized : AuthStatus.NoLinked);

        // Only a linked account can become Authorized. An unlinked one stays NoLinked even if the
        // SDK reports a signed-in user.
        if (_googlePlay.Status == AuthStatus.NoAuthorized)
        {
            _googlePlay.Status = (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() ? AuthStatus.Authorized : _googlePlay.Status);
        }
        if(_facebook.Status == AuthStatus.NoAuthorized)
        {
            _facebook.Status = (FB.IsLoggedIn ? AuthStatus.Authorized : _facebook.Status);
        }
    }
}
