namespace CaltaTix.Legion
{
    /// <summary>
    /// The quality levels in the order of QualitySettings' indices: index 0 is the best, so a
    /// lower value means better graphics.
    /// </summary>
    public enum GraphicsQualityLevel
    {
        Good,
        Average,
        Fast,
        Fastest
    }
}
