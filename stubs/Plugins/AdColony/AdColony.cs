// Stand-in for the AdColony SDK: AdColony, where every zone has an ad and each ad shown plays to its end at once.
//
// Test hook: AdColony.StandInAdAvailable (default true). Only a test sets it false: then no zone
// has an ad (IsVideoAvailable and IsV4VCAvailable answer false).
using UnityEngine;

public class AdColony
{
    public delegate void VideoStartedDelegate();

    public delegate void VideoFinishedDelegate(bool adWasShown);

    public delegate void VideoFinishedWithInfoDelegate(AdColonyAd ad);

    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public delegate void AdAvailabilityChangeDelegate(bool available, string zoneId);

    public static VideoStartedDelegate OnVideoStarted;

    public static VideoFinishedDelegate OnVideoFinished;

    public static VideoFinishedWithInfoDelegate OnVideoFinishedWithInfo;

    public static V4VCResultDelegate OnV4VCResult;

    public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

    /// <summary>Whether the zones have an ad; only tests set it (see the file's top).</summary>
    public static bool StandInAdAvailable = true;

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        return StandInAdAvailable;
    }

    public static bool IsV4VCAvailable(string zoneId)
    {
        return StandInAdAvailable;
    }

    /// <summary>
    /// Plays the ad: OnVideoStarted, then OnVideoFinished(true) and OnVideoFinishedWithInfo.
    /// </summary>
    public static void ShowVideoAd(string zoneId)
    {
        Debug.Log("[AdColony] ad shown: " + zoneId);
        Play(zoneId);
    }

    /// <summary>
    /// Plays the rewarded ad straight away (no pop-up here): OnVideoStarted, OnVideoFinished(true),
    /// OnVideoFinishedWithInfo, then OnV4VCResult(true) with no currency name and amount 0.
    /// </summary>
    public static void ShowV4VC(bool popupResult, string zoneId)
    {
        Debug.Log("[AdColony] rewarded ad shown: " + zoneId);
        Play(zoneId);
        if (OnV4VCResult != null)
        {
            OnV4VCResult(true, string.Empty, 0);
        }
    }

    /// <summary>
    /// The offer is taken at once, so this is ShowV4VC.
    /// </summary>
    public static void OfferV4VC(bool popupResult, string zoneId)
    {
        ShowV4VC(popupResult, zoneId);
    }

    public static void NotifyIAPComplete(string productId, string transactionId, string currencyCode, double price, int quantity)
    {
    }

    private static void Play(string zoneId)
    {
        if (OnVideoStarted != null)
        {
            OnVideoStarted();
        }
        if (OnVideoFinished != null)
        {
            OnVideoFinished(true);
        }
        if (OnVideoFinishedWithInfo != null)
        {
            OnVideoFinishedWithInfo(new AdColonyAd(zoneId, true, false));
        }
    }
}
