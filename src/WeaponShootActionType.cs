/// <summary>
/// What follows each shot. BOLT_ACTION weapons cycle the bolt after every shot.
/// </summary>
public enum WeaponShootActionType
{
    DEFAULT,
    BOLT_ACTION
}
