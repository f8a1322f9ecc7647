/*
 * After each scene load, gathers every SfxOptimization in the scene into a list, unloads unused
 * assets and forces a garbage collection. GetChachedOptimizations hands out that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class LegionResourcesCollector : MonoBehaviour
{
    private List<SfxOptimization> _optimizations = new List<SfxOptimization>();

    private void ChacheOptimizations()
    {
        if (_optimizations == null)
        {
            _optimizations = new List<SfxOptimization>();
        }
        else
        {
            _optimizations.Clear();
        }
        // A new list replaces the cleared one, so a list obtained before this load ends up empty
        // rather than refreshed.
        _optimizations = FindObjectsOfType<SfxOptimization>().ToList();
    }

    void OnLevelWasLoaded(int level)
    {
        ChacheOptimizations();

        Resources.UnloadUnusedAssets();

        GC.Collect();
    }

    public List<SfxOptimization> GetChachedOptimizations()
    {
        return _optimizations;
    }
}
