using System;
using CaltaTix.Legion;

/// <summary>
/// Guest sign-in: the device id is the account, so there is nothing to ask and no token.
/// </summary>
public class GuestAuth : IAuthorize
{
    private Model _model;

    public GuestAuth(Model model)
    {
        _model = model;
    }

    public void Authorize(Action<bool, string, string> callback, bool authQuark = true)
    {
        if (authQuark)
        {
            _model.AuthorizeGuest();
        }

        callback(true, string.Empty, string.Empty);
    }
}
