/// <summary>
/// How a weapon is fed on reload. With Ammo the rounds left in the magazine are kept.
/// </summary>
public enum WeaponAmmoFeed
{
    Ammo
}
