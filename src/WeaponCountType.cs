/// <summary>
/// Number of barrels a weapon fires from. DOUBLE weapons alternate between barrel 0 and 1.
/// </summary>
public enum WeaponCountType
{
    SINGLE,
    DOUBLE
}
