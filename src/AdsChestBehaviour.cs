/*
 * Shows a countdown while the advert chest is reloading and runs the advert flow that unlocks it.
 * OnButtonPlayEvent asks Quark to start the advert chest, and Quark answers through the ShowAdvert
 * event subscribed in Awake. For the chest placement, the handler asks AdsMediationBehaviour for a
 * rewarded or standard ad. A fully watched rewarded video calls CoreModel.UnlockAdvertiseChest. On
 * success, that call finds the ADS chest template and sends the main menu to the chest-opening
 * screen.
 */
using System;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using I2.Loc;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class AdsChestBehaviour : LegionBehaviour
{
    public RectTransform _reloadRectTransform;
    public Text _reloadText;

    private void Awake()
    {
        CoreModel.Quark.ShowAdvert += OnAdsShowStarted;
    }
    

    private void Update()
    {
        var adsTimer = CoreModel.Profile.Timers.Chest.AdvertisingDateExpiredDate;

        var restTime = new System.TimeSpan();
        // Remaining reload time is the expiry moment minus server time; it is negative once the
        // expiry has passed.
        restTime = adsTimer - ServerUtcTime.Now;


        bool timerAvaiable = CoreModel.Profile.Timers.Chest.AdvertisingDateExpiredDate > ServerUtcTime.Now;
        _reloadRectTransform.gameObject.SetActive(timerAvaiable);
        if (timerAvaiable)
        {
            string result = string.Empty;
            // The format drops leading parts. For example, 1h 5m 3s gives "1:05:03", 4m 7s gives
            // "04:07" and 9s gives "09".
            if (restTime.TotalHours > 0 & restTime.Hours > 0)
            {
                result = string.Format("{0:###}:{1:00}:{2:00}", restTime.Hours, restTime.Minutes, restTime.Seconds);
            }
            else if (restTime.Minutes > 0)
            {
                result = string.Format("{0:00}:{1:00}", restTime.Minutes, restTime.Seconds);
            }
            else if (restTime.Seconds > 0)
            {
                result = string.Format("{0:00}", restTime.Seconds);
            }
            else
            {
                // Under a second remains here, so a placeholder is shown instead of "00".
                result = "---";
            }
            _reloadText.text = result;
        }
    }
    
    public void OnButtonPlayEvent()
    {
        CoreModel.Quark.AdvertChestStart();
    }

    private void OnAdsShowStarted(bool reward, int advertPlatform, bool disableable, int urlType)
    {
        // ShowAdvert is shared by every advert placement, so events for other placements are
        // ignored.
        if (urlType != (int)AdsType.Chest)
            return;
        AdsMediationBehaviour ads = FindObjectOfType<AdsMediationBehaviour>();
        bool isShown = false;
        // A rewarded ad gets OnVideoCompleted as its callback. Without a reward, a non-disableable
        // ad is still shown as the rewarded type but with no callback, and a disableable one uses
        // the standard type.
        if(reward)
            isShown = ads.ShowAds(AdType.REWARDED, OnVideoCompleted);
        else
        {
            if(!disableable)
                isShown = ads.ShowAds(AdType.REWARDED, null);
            else
                isShown = ads.ShowAds(AdType.STANDART, null);
        }
        // If mediation could not show anything, the player sees a localized error box instead.
        if (!isShown)
        {
            FindObjectOfType<MainMenuUiMessageBox>().ShowMessageBox(ScriptLocalization.Get("CantShowAdsErrorHeader"), ScriptLocalization.Get("CantShowAdsError"));
        }
    }

    private void OnVideoCompleted(ShowResult showResult)
    {
        // Only a finished video unlocks the chest; skipped or failed results do nothing.
        if (showResult == ShowResult.Finished)
        {
            CoreModel.UnlockAdvertiseChest(OnOpenEvent, OnOpenChestError);
        }
    }

    public void OnOpenEvent(string message)
    {
        MainMenuUiTransferManager transfer = FindObjectOfType<MainMenuUiTransferManager>();
        if (transfer == null)
            throw new NullReferenceException("no transfer");

        ChestTemplate adsChest = null;
        // The first template of type ADS found in the template dictionary is used.
        foreach (var chest in CoreModel.StaticGameData.ChestTemplates)
        {
            if (chest.Value.Type == ChestType.ADS)
            {
                adsChest = chest.Value;
                break;
            }
        }
        if(adsChest == null)
            throw new NullReferenceException("ads chest not found!");

        transfer.TrasnferToOpenChest(adsChest, MainMenuUiState.UserInterfaceState.Nothing, ChestLimitedType.Ads);
    }

    public void OnOpenChestError(int errorCode, string message)
    {
        Debug.LogError("Error"+ errorCode + " " + message);
    }
}
