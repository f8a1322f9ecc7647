/*
 * On wake, enables the effect object only when the particle setting is on.
 */
using CaltaTix.Legion;
using UnityEngine;

public class SfxOptimization: LegionBehaviour
{
    void Awake()
    {
        UpdateOptimization();
    }

    public virtual void UpdateOptimization()
    {
        gameObject.SetActive(CoreModel.GameSettings.UseParticles);
    } 
}
