using CaltaTix.Legion.Dom;
using UnityEngine;

/// <summary>
/// Random parts of a shot.
/// </summary>
public static class WeaponActionProfile
{
    /// <summary>
    /// Where in its spread cone a shot goes: 0 is the centre, 1 the edge. The weapon's dispersion
    /// probability function is the exponent: above 1 it draws shots towards the centre, as the
    /// balance tool's hit chance assumes.
    /// </summary>
    public static float GetRandomDispersionModifier(WeaponTemplate template)
    {
        float modifier = Random.value;
        float exponent = template.DispersionProbabilityFunction;
        return exponent > 0f ? Mathf.Pow(modifier, exponent) : modifier;
    }
}
