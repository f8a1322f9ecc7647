/*
 * Drives the chest advert button from the profile's chest advertising expiry date. While that date
 * is in the future, a countdown is shown instead of the advert button, and OnTryGetReward starts
 * the advert flow only once it has passed. Update recomputes the remaining time against server UTC
 * every frame. OnTryGetReward checks that some ad campaign is ready, shows a localized warning if
 * none is, and otherwise hands over to the transfer manager.
 */
using System;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiAdvertChestOffer : LegionBehaviour
{
    AdsMediationDelayTimer _delayTimer;
    MainMenuUiMessageBox _messageBox;
    public Text _timeText;

    public RectTransform AdvertTransform;
    public RectTransform TimerTransform;

    private void Awake()
    {
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
    }

    private void Update()
    {
        if (CoreModel == null || CoreModel.Profile == null)
        {
            return;
        }
        DateTime advertisingDate = CoreModel.Profile.Timers.Chest.AdvertisingDateExpiredDate;

        TimeSpan timeSpan = new TimeSpan();
        timeSpan = advertisingDate - ServerUtcTime.Now;
        bool isAdsAvailable = CoreModel.Profile.Timers.Chest.AdvertisingDateExpiredDate > ServerUtcTime.Now;
        TimerTransform.gameObject.SetActive(isAdsAvailable);
        AdvertTransform.gameObject.SetActive(!isAdsAvailable);
        if (isAdsAvailable)
        {

            string timeString = string.Empty;
            // Countdown format, e.g. 2 h 5 min 9 s gives "2:05:09", 4 min 7 s gives "04:07" and 7
            // s gives "07". Less than one second remaining falls through to "---".
            if (timeSpan.TotalHours > 0 && timeSpan.Hours > 0)
            {
                timeString = string.Format("{0:###}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Minutes > 0)
            {
                timeString = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Seconds > 0)
            {
                timeString = string.Format("{0:00}", timeSpan.Seconds);
            }
            else
            {
                timeString = "---";
            }

            _timeText.text = timeString;
        }
    }

    public void OnTryGetReward()
    {
        // Same expiry test as Update, repeated so that a click while the countdown runs does
        // nothing.
        bool isAdsAvailable = CoreModel.Profile.Timers.Chest.AdvertisingDateExpiredDate > ServerUtcTime.Now;
        if (isAdsAvailable)
        {
            return;
        }

        AdsMediationBehaviour adsBehaviour = FindObjectOfType<AdsMediationBehaviour>();
        bool isReady = adsBehaviour.IsAnyCampingReady();

        if (isReady == false)
        {
            _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Warning"), I2.Loc.ScriptLocalization.Get("AdsPartnershipIsNotReady"), MainMenuUiMessageBoxType.Message);
            return;
        }
        MainMenuUiTransferManager transferManager = FindObjectOfType<MainMenuUiTransferManager>();
        if (transferManager != null)
        {
            transferManager.TrasnferToShowAdsChest();
        }
    }
}
