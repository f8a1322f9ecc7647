/*
 * Drives the gold-for-advert button from the profile's advertising expiry date, showing a
 * countdown while that date lies in the future and the advert button once it has passed. When
 * enabled, it starts a coroutine that waits until the model data has loaded and then writes the
 * hard-money amount of the first Advertising reward as "+N". OnTryGetReward repeats the expiry
 * check and warns when no ad campaign is ready. Otherwise it starts the delay timer if Awake found
 * one and asks the gold panel to grant the reward.
 */
using System;
using System.Collections;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiAdvertOffer : LegionBehaviour
{
    AdsMediationDelayTimer _delayTimer;
    MainMenuUiMessageBox _messageBox;
    public Text _destText;
    public Text _timeText;

    public RectTransform AdvertTransform;
    public RectTransform TimerTransform;

    private void Awake()
    {
        _delayTimer = FindObjectOfType<AdsMediationDelayTimer>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
    }

    private void OnEnable()
    {
        this.StartCoroutine(SetupRewardText());
    }

    // Update is called once per frame
    void Update()
    {
        // Reads CoreModel.Profile every frame, so nothing is updated until the data has loaded.
        if (!CoreModel.IsDataLoadComplete)
        {
            return;
        }
        TimeSpan timeSpan = new TimeSpan();
        timeSpan = CoreModel.Profile.AdvertisingDateExpiredDate - ServerUtcTime.Now;
        bool isAdsAvailable = CoreModel.Profile.AdvertisingDateExpiredDate > ServerUtcTime.Now;

        string timeString = string.Empty;
        // Same format as the chest offer, e.g. 1 h 0 min 30 s gives "1:00:30". The localized
        // expired text is written whenever no whole second remains, but it is visible only in the
        // last fraction of a second, because the timer is hidden once the date has passed.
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
            timeString = I2.Loc.ScriptLocalization.Get("RentExpired");
        }
        AdvertTransform.gameObject.SetActive(!isAdsAvailable);
        TimerTransform.gameObject.SetActive(isAdsAvailable);
        _timeText.text = timeString;
    }

    IEnumerator SetupRewardText()
    {
        // Polls once per frame and logs each time. If no Advertising reward exists, the text is
        // left unchanged.
        while (!CoreModel.IsDataLoadComplete)
        {
            Debug.Log("not loaded");
            yield return null;
        }
        Reward reward = CoreModel.RemoteRewards.FirstOrDefault(reward1 => reward1.Type == RewardType.Advertising);
        if (reward == null)
        {
            yield break;
        }
        _destText.text = "+" + reward.HardMoney;
    }

    // ReSharper disable once UnusedMember.Global
    public void OnTryGetReward()
    {
        bool isAdsAvailable = CoreModel.Profile.AdvertisingDateExpiredDate > ServerUtcTime.Now;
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
        MainMenuUIGetGoldFromAdsPanel adsGold = FindObjectOfType<MainMenuUIGetGoldFromAdsPanel>();
        if (adsGold != null)
        {
            if (_delayTimer != null)
            {
                _delayTimer.StartTimer();
            }
            adsGold.GetGold();
        }
    }
}
