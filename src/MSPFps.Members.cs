using UnityEngine;

public partial class MSPFps
{
    /// <summary>
    /// Spread cone angle of the current weapon, in degrees, as the balance tool models it. The
    /// recoil taken (1 - _accuracy) moves it from the first-shot dispersion towards the fire
    /// dispersion, fast over the first shots (1 - sqrt(_accuracy)). Gadgets scale it, and so does
    /// zooming (the zoom dispersion factor) and sprinting (the run dispersion factor, when set).
    /// A weapon that does not shoot has no spread.
    /// </summary>
    private float CalculateWeaponSpread()
    {
        if (_currentItemShooter == null)
        {
            return 0f;
        }
        CaltaTix.Legion.Dom.WeaponTemplate template = _currentItemShooter.Template;
        float recoilFactor = 1f - Mathf.Sqrt(Mathf.Clamp01(_accuracy));
        float angle = Mathf.Lerp((float)template.FirstShotDispersion, (float)template.FireDispersion, recoilFactor);
        angle *= _currentItemShooter.GetAccuracyGadgetsFactor();
        if (IsAiming)
        {
            angle *= template.ZoomDispersionFactor;
        }
        else if (IsRun && template.RunDispersionFactor > 0f)
        {
            angle *= template.RunDispersionFactor;
        }
        return angle;
    }
}
