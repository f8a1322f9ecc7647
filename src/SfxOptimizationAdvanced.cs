/*
 * Ties the effect to graphics quality instead: the object stays active only when the current
 * level's flag is set in m_flags, and any level outside the four cases disables it.
 */
using CaltaTix.Legion;
using System;
using UnityEngine;

public class SfxOptimizationAdvanced : SfxOptimization
{
    /// <summary>
    /// Values are powers of two so levels combine in one mask; e.g. Good | Fast is 5, active at
    /// Good or Fast only.
    /// </summary>
    [Flags]
    public enum GraphicOptionsEnum
    {
        Good = 1,
        Average = 2,
        Fast = 4,
        Fastest = 8,
    }
    [Header("Advanced Option. Опции на которых будет работать данный эффект (выключенные будут отлючать эффект)")]
    [SerializeField]

    public GraphicOptionsEnum m_flags;

    /// <summary>
    /// Replaces the base check, so UseParticles is not read here.
    /// </summary>
    public override void UpdateOptimization()
    {
        GraphicsQualityLevel level = CoreModel.GameSettings.GraphicsLevel;
        bool activeValue = false;
        switch (level)
        {
            case GraphicsQualityLevel.Good:
                if ((m_flags & GraphicOptionsEnum.Good) == GraphicOptionsEnum.Good)
                    activeValue = true;
                break;
            case GraphicsQualityLevel.Average:
                if((m_flags & GraphicOptionsEnum.Average) == GraphicOptionsEnum.Average)
                    activeValue = true;
                break;
            case GraphicsQualityLevel.Fast:
                if ((m_flags & GraphicOptionsEnum.Fast) == GraphicOptionsEnum.Fast)
                    activeValue = true;
                break;
            case GraphicsQualityLevel.Fastest:
                if ((m_flags & GraphicOptionsEnum.Fastest) == GraphicOptionsEnum.Fastest)
                    activeValue = true;
                break;
            default:
                break;
        }
        gameObject.SetActive(activeValue);
    }
}
