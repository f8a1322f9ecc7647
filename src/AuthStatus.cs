/// <summary>
/// A sign-in service's state on the account screen: not linked to the profile, linked but not
/// signed in on this device, or signed in.
/// </summary>
public enum AuthStatus
{
    NoLinked,
    NoAuthorized,
    Authorized
}
