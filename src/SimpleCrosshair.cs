using UnityEngine;

/// <summary>
/// Crosshair of the local player. The player sets what it shows: visibility, the preset of the
/// current weapon, the spread, the status colour and the red cross over a target. Hit marks the
/// time of the last hit for the hit marker.
/// </summary>
public class SimpleCrosshair : MonoBehaviour
{
    /// <summary>
    /// Crosshair shape set per weapon in its view settings; none draws no crosshair.
    /// </summary>
    public enum preset
    {
        none
    }

    public enum CrosshairStatus
    {
        Normal,
        NoAmmo,
        NoDistance
    }

    public bool showCrosshair = true;
    public preset crosshairPreset = preset.none;

    private float _hitTime;

    /// <summary>
    /// Current spread angle of the weapon, in degrees; it sets the gap between the lines.
    /// </summary>
    public float WeaponSpreadFactor { get; set; }

    public CrosshairStatus Status { get; set; }

    /// <summary>
    /// True while the aim point is over a target.
    /// </summary>
    public bool RedCross { get; set; }

    public void Hit()
    {
        _hitTime = Time.time;
    }
}
