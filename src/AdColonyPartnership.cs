using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AdColony network; zones are registered under lower-cased keys and looked up by ad type.
/// </summary>
public class AdColonyPartnership : AdPartnership
{
    [SerializeField, Header("Game ID's")]
    private string _iosGameId;
    [SerializeField]
    private string _androidGameId;

    private bool _initialized;

    [Header("Version of game")]
    [SerializeField]
    private string _version = "1.1";

    [Header("Zone ids")]
    public List<AdColonyVideoZone> _androidAdZonesList = new List<AdColonyVideoZone>();
    public List<AdColonyVideoZone> _iOsAdZonesList = new List<AdColonyVideoZone>();

    public Dictionary<string, AdColonyVideoZone> videoZones = new Dictionary<string, AdColonyVideoZone>();
    private bool _isReady = true;

    protected override void Initialization()
    {
        base.Initialization();

        string gameId = string.Empty;

            // Only the Android game id and zone list are used on every platform.
            gameId = _androidGameId;

            List<AdColonyVideoZone> zones = _androidAdZonesList;

            foreach(var temp in zones)
            {
                // Null entries in the serialized list are skipped.
                if (temp == null)
                    continue;

                AddZoneToManager(temp.zoneName, temp.zoneId, temp.zoneType, temp.adType);
            }

            // Configured after all zones are registered, because the id array is built from the
            // dictionary at this moment.
            AdColony.Configure(_version, gameId, GetVideoZoneIdsAsStringArray());

        AddOnVideoStartedMethod(OnVideoStarted);
        AddOnVideoFinishedMethod(OnVideoFinished);
        AddOnVideoFinishedWithInfoMethod(OnVideoFinishedWithInfo);
        AddOnV4VCResultMethod(OnV4VCResult);
        AddOnAdAvailabilityChangeMethod(OnAdAvailabilityChange);

        _initialized = true;
    }

    private void OnVideoStarted()
    {
    }

    private void OnVideoFinished(bool adWasShown)
    {
        Debug.Log("On Video Finished, and Ad was shown: " + adWasShown);

        // Any of the three finish callbacks may report a result; after the first one the stored
        // completion action is cleared, so later ones do nothing.
        OnAdsProcessed(adWasShown ? UnityEngine.Advertisements.ShowResult.Finished : UnityEngine.Advertisements.ShowResult.Failed);
    }

    private void OnVideoFinishedWithInfo(AdColonyAd ad)
    {
        Debug.Log("On Video Finished With Info, ad Played: " + ad.toString());

        if (ad.iapEnabled == true)
        {
            AdColony.NotifyIAPComplete("ProductID", "TransactionID", null, 0.0, 1);
        }

        OnAdsProcessed(ad.shown ? UnityEngine.Advertisements.ShowResult.Finished : UnityEngine.Advertisements.ShowResult.Failed);
    }

    private void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
        }
        else
        {
            Debug.LogWarning("V4VC FAILED!");
        }

        OnAdsProcessed(success ? UnityEngine.Advertisements.ShowResult.Finished : UnityEngine.Advertisements.ShowResult.Failed);
    }

    private void OnAdAvailabilityChange(bool available, string zoneId)
    {
        Debug.Log("Ad Availability Changed to available=" + available + " In zone: " + zoneId);

        // Several keys can share one zone id; every matching zone gets the new availability.
        foreach (KeyValuePair<string, AdColonyVideoZone> item in GetVideoZonesDictionary())
        {
            if (item.Value.zoneId == zoneId)
            {
                item.Value._isAvailable = available;
            }
        }
    }

    public string[] GetVideoZoneIdsAsStringArray()
    {
        Dictionary<string, AdColonyVideoZone> videoZoneDictionarySize = GetVideoZonesDictionary();

        //empty string array, with size of dictionary
        string[] videoZoneArray = new string[GetVideoZonesDictionary().Count];
        int count = 0;

        //fill in the string video zone array with video zone ids
        foreach (KeyValuePair<string, AdColonyVideoZone> item in videoZoneDictionarySize)
        {
            videoZoneArray[count] = item.Value.zoneId;
            count++;
        }
        return videoZoneArray;
    }

    public string GetVideoZoneKeyByAdType(AdType type = AdType.STANDART)
    {
        string returnedValue = null;

        foreach (var VARIABLE in videoZones)
        {
            if (VARIABLE.Value.adType == type)
            {
                returnedValue = VARIABLE.Key;
                break;
            }
        }

        return returnedValue;
    }

    public AdColonyVideoZone GetVideoZoneByAdType(AdType type = AdType.STANDART)
    {
        AdColonyVideoZone returnedValue = null;

        foreach (var VARIABLE in videoZones)
        {
            if (VARIABLE.Value.adType == type)
            {
                returnedValue = VARIABLE.Value;
                break;
            }
        }

        return returnedValue;
    }

    //Returns the AdColonyVideoZone object given the zoneKey 
    public AdColonyVideoZone GetVideoZoneObjectByKey(string key)
    {
        // Keys are stored lower-cased, so lookups are case-insensitive.
        key = key.ToLower();//key towards lower chars when fetched
        if (ContainsZoneKey(key))
        {
            return GetVideoZonesDictionary()[key];
        }
        else
        {
            return null;
        }
    }

    //Get the zone id string from the key.
    public string GetZoneIdByKey(string key)
    {
        key = key.ToLower();//key towards lower chars when fetched
        if (ContainsZoneKey(key))
        {
            return GetVideoZonesDictionary()[key].zoneId;
        }
        else
        {
            return string.Empty;
        }
    }

    //Check if a custom zone key has been specified in the manager.
    public bool ContainsZoneKey(string key)
    {
        key = key.ToLower();//key towards lower chars when fetched
        if (GetVideoZonesDictionary().ContainsKey(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //AdColony documentation suggests assigning custom 'keys' for your 'AdColonyVideoZone'(AKA Zone IDs).
    //The key will be used in the app to show any zone id.  This key is handy if things change and you don't want to
    //rename all your code usages.
    public void AddZoneToManager(string zoneKey, string zoneId, AdColonyVideoZoneType videoZoneType, AdType type)
    {
        zoneKey = zoneKey.ToLower();//key towards lower chars when added.
        // An existing key is only logged and keeps its old zone; the new id is not stored.
        if (ContainsZoneKey(zoneKey))
        {
            Debug.LogWarning("The ad manager overwrote the previous video zoneId: " + GetZoneIdByKey(zoneKey)
               + " for the video zone named " + zoneKey + " with the new video zoneId of: " + zoneId);
        }
        else
        {
            Debug.LogWarning("The ad manager has added the video zone named " + zoneKey + " with the video zoneId of: " + zoneId);

            AdColonyVideoZone zone = new AdColonyVideoZone();
            zone.zoneId = zoneId;
            zone.zoneType = videoZoneType;
            zone.adType = type;

            GetVideoZonesDictionary().Add(zoneKey, zone);
        }
    }

    //you will used this to get the video zone 'Dictionary' object, if you store the key as some local variable then you can use the 
    //'GetZoneIdByKey()' nethod to get the zone id string and process with native AdColony native code.
    public Dictionary<string, AdColonyVideoZone> GetVideoZonesDictionary()
    {
        return videoZones;
    }

    //this method will return true if a video was available and was shown.
    public bool ShowVideoAdByZoneKey(string zoneIdKey, bool offerV4VCBeforePlay = false, bool showPopUpAfter = false)
    {
        AdColonyVideoZone zone = GetVideoZoneObjectByKey(zoneIdKey);
        if (zone == null)
            throw new NullReferenceException("No zone id by key: " + zoneIdKey);

        string zoneId = GetZoneIdByKey(zoneIdKey);

        if (zone.zoneType == AdColonyVideoZoneType.Interstitial
           && AdColony.IsVideoAvailable(zoneId))
        {
            AdColony.ShowVideoAd(zoneId);
            return true;
        }
        else if (zone.zoneType == AdColonyVideoZoneType.V4VC
           && AdColony.IsV4VCAvailable(zoneId))
        {
            // Both V4VC branches return true, meaning only that the ad or offer was started.
            if (offerV4VCBeforePlay)
            {
                AdColony.OfferV4VC(showPopUpAfter, zoneId);
                return true;
            }
            else
            {
                AdColony.ShowV4VC(showPopUpAfter, zoneId);
            }
            return true;
        }
        else
        {
            Debug.Log("AdColony ---- The zone '" + zoneId + "' was requested to play, but it is NOT ready to play yet.");
        }
        // Nothing will be shown, so the waiting completion action is dropped and never called.
        ClearEvents();
        return false;
    }

    [ContextMenu("Use Ads")]
    public override bool ShowAds(AdType typeOfAd, Action<UnityEngine.Advertisements.ShowResult> onCompletedEvent)
    {
        base.ShowAds(typeOfAd, onCompletedEvent);

        // Uses the first zone registered for the requested typeOfAd.
        var zone = GetVideoZoneByAdType(typeOfAd);

        if(zone == null)
        {
            Debug.LogError("no zone in ad colony! " + typeOfAd.ToString());
            return false;
        }

        // Availability comes from OnAdAvailabilityChange and starts as true before any callback.
        if (!zone._isAvailable) 
            return false;

        Debug.Log("Show Ad colony ads: " + zone.zoneId);

        // Looks up the key by the same type so it points at the zone checked above.
        var returnedValue = ShowVideoAdByZoneKey(GetVideoZoneKeyByAdType(typeOfAd));
        return returnedValue;
    }

    public override bool IsInitialized()
    {
        return _initialized;
    }

    public override bool IsReady()
    {
        return _isReady;
    }

    //Below methods are used to add any callbacks that you wish for AdColony to notify you of.
    public static void AddOnVideoStartedMethod(AdColony.VideoStartedDelegate onVideoStarted)
    {
        //adding event listener methods: called once the video has started

        AdColony.OnVideoStarted += onVideoStarted;
    }

    public static void RemoveOnVideoStartedMethod(AdColony.VideoStartedDelegate onVideoStarted)
    {
        //removing the method callbacks
        AdColony.OnVideoStarted -= onVideoStarted;
    }

    /// The method should have the following signature:
    ///	public void methodName (bool adPlayed)
    ///
    public static void AddOnVideoFinishedMethod(AdColony.VideoFinishedDelegate onVideoFinished)
    {
        //adding event listener methods: called once the video finished playing.

        AdColony.OnVideoFinished += onVideoFinished;
    }

    public static void RemoveOnVideoFinishedMethod(AdColony.VideoFinishedDelegate onVideoFinished)
    {
        //removing the method callbacks
        AdColony.OnVideoFinished -= onVideoFinished;
    }

    /// The method should have the following signature:
    ///	public void methodName (AdColonyAd ad)
    ///
    public static void AddOnVideoFinishedWithInfoMethod(AdColony.VideoFinishedWithInfoDelegate onVideoFinishedWithInfo)
    {
        //adding event listener methods: called once the video finished playing providing an AdColony Ad object with info on the video.

        AdColony.OnVideoFinishedWithInfo += onVideoFinishedWithInfo;
    }

    public static void RemoveOnVideoFinishedWithInfoMethod(AdColony.VideoFinishedWithInfoDelegate onVideoFinishedWithInfo)
    {
        //removing the method callbacks
        AdColony.OnVideoFinishedWithInfo -= onVideoFinishedWithInfo;
    }

    public static void AddOnV4VCResultMethod(AdColony.V4VCResultDelegate onV4VCResult)
    {
        //adding event listener methods: called once the user returns from viewing the advertisement providing info on the virtual currency reward.

        AdColony.OnV4VCResult += onV4VCResult;
    }

    public static void RemoveOnV4VCResultMethod(AdColony.V4VCResultDelegate onV4VCResult)
    {
        //removing the method callbacks
        AdColony.OnV4VCResult -= onV4VCResult;
    }

    /// The method should have the following signature:
    ///	public void methodName (bool avilable, string zone_id)
    ///
    public static void AddOnAdAvailabilityChangeMethod(AdColony.AdAvailabilityChangeDelegate onAdAvailabilityChange)
    {
        AdColony.OnAdAvailabilityChange += onAdAvailabilityChange;
    }

    public static void RemoveOnAdAvailabilityChangeMethod(AdColony.AdAvailabilityChangeDelegate onAdAvailabilityChange)
    {
        //removing the method callbacks
        AdColony.OnAdAvailabilityChange -= onAdAvailabilityChange;
    }

}

[Serializable]
public class AdColonyVideoZone
{
    public string zoneName = string.Empty;
    public string zoneId = string.Empty;

    [Header("Zone ad type")]
    public AdColonyVideoZoneType zoneType = AdColonyVideoZoneType.Interstitial;

    [Header("Rewarded or standart")]
    public AdType adType = AdType.STANDART;
    public bool _isAvailable = true;
}
