/// <summary>
/// Serializable bundle of permission flags for firing, movement, grenades, zoom, aiming, weapon
/// change and reload; every flag defaults to true.
/// </summary>
[System.Serializable]
public class ControlSettings
{
#region Fields
    public bool CanFire = true;
    public bool CanMovement = true;
    public bool CanThrowGrenade = true;
    public bool CanZoomAiming = true;
    public bool CanAiming = true;
    public bool CanChangeWeapon = true;
    public bool CanReloadWeapon = true;
    #endregion
}
