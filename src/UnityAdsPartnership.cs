/*
 * Unity Ads provider. Initialization checks the Android game id, platform support and prior
 * initialization before calling Advertisement.Initialize. ShowAds keeps the callback through the
 * base class and shows the placement chosen by ad type. OnAdsProcessed is the result callback, so
 * the caller hears the outcome.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsPartnership : AdPartnership
{
    [SerializeField, Header("Game ID's")]
    private string _iosGameId;
    [SerializeField]
    private string _androidGameId;

    [SerializeField, Header("Zone ids")]
    private string _defaultZoneId;
    [SerializeField]
    private string _rewardedZoneId;

    [Header("Test mode")]
    [SerializeField]
    private bool _enableTestMode;

    protected override void Initialization()
    {
        base.Initialization();

        string gameId = null;

        gameId = _androidGameId;
        
        // Each guard logs and returns before Initialize is reached.
        if (string.IsNullOrEmpty(gameId))
        {
            Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
            return;
        }
        if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
            return;
        }
        if (Advertisement.isInitialized)
        {
            Debug.Log("Unity Ads is already initialized.");
            return;
        }

        bool testMode = _enableTestMode;
        // Outside the editor the inspector flag is ignored, so test mode is never requested there.
        if (!Application.isEditor) testMode = false;

        Advertisement.Initialize(gameId, testMode);
    }

    private string GetAdIdByType(AdType typeOfAd)
    {
        // Any type other than REWARDED, STANDART included, uses the default zone id.
        return typeOfAd == AdType.REWARDED ? _rewardedZoneId : _defaultZoneId;
    }

    [ContextMenu("Use Test Ads")]
    public void ShowTestAds()
    {
        // A null callback is allowed because OnAdsProcessed checks for null before invoking.
        ShowAds(AdType.STANDART, null);
    }

    public override bool ShowAds(AdType typeOfAd, Action<UnityEngine.Advertisements.ShowResult> onCompletedEvent)
    {
        base.ShowAds(typeOfAd, onCompletedEvent);

        Debug.Log("Show Ads : " + Advertisement.isInitialized);

        // When no ad is ready it returns false without invoking the stored callback, which stays
        // set until the next ShowAds replaces it.
        if (Advertisement.IsReady())
        {
            var options = new ShowOptions();
            options.resultCallback = OnAdsProcessed;

            Advertisement.Show(GetAdIdByType(typeOfAd), options);
            return true;
        }

        return false;
    }

    public override bool IsInitialized()
    {
        return Advertisement.isInitialized;
    }

    public override bool IsReady()
    {
        return Advertisement.IsReady();
    }

    public bool IsShowed()
    {
        return Advertisement.isShowing;
    }
}
