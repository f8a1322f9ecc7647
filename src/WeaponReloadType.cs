/// <summary>
/// How a weapon reloads. The first-person controller refills a WholeClip magazine in one pass and
/// the third-person doll plays one Simply reload for it: both names stand for the same value.
/// ShotgunAmmoAddReload adds one round per pass until the magazine is full. The value is sent to
/// other players as a byte.
/// </summary>
public enum WeaponReloadType : byte
{
    WholeClip = 0,
    Simply = WholeClip,
    ShotgunAmmoAddReload = 1
}
