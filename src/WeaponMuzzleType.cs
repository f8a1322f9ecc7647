/// <summary>
/// Muzzle effect of a weapon. Fire is the value a weapon starts with; a silencer switches to
/// Silenced. Only Fire and Silenced have shoot sounds.
/// </summary>
public enum WeaponMuzzleType
{
    Fire,
    Silenced,
    DEFAULT
}
