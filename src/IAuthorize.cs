using System;

/// <summary>
/// A sign-in service. Authorize answers callback(success, error, token); with authQuark the token
/// is also used to sign in to the game's servers, without it the token is only handed back (to
/// link the service to the current profile).
/// </summary>
public interface IAuthorize
{
    void Authorize(Action<bool, string, string> callback, bool authQuark = true);
}
