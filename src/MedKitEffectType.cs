/// <summary>
/// Effect a medkit applies.
/// </summary>
public enum MedKitEffectType
{
    HEALING
}
