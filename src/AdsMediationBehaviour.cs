using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Mediates between the ad networks (the AdPartnership components on this object and its
/// children): an advert is shown by the first enabled network that is ready.
/// </summary>
public class AdsMediationBehaviour : MonoBehaviour
{
    private AdPartnership[] Campings
    {
        get { return GetComponentsInChildren<AdPartnership>(true); }
    }

    public bool IsAnyCampingReady()
    {
        foreach (AdPartnership camping in Campings)
        {
            if (camping.IsEnabled() && camping.IsReady())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false when no network could show the advert; onCompletedEvent is then never called.
    /// </summary>
    public bool ShowAds(AdType type, Action<ShowResult> onCompletedEvent)
    {
        foreach (AdPartnership camping in Campings)
        {
            if (camping.IsEnabled() && camping.IsReady() && camping.ShowAds(type, onCompletedEvent))
            {
                return true;
            }
        }
        return false;
    }
}
