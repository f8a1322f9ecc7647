/// <summary>
/// Where WeaponCustomizationSaveController keeps a weapon's customization.
/// </summary>
public enum WeaponCustomizationSaveType
{
    Localy,
    Server
}
