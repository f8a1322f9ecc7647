/*
 * Drives one chest slot in the menu. Each frame, Update picks a branch by the slot's limited type
 * (advert, daily or ordinary) and computes a ChestStatus. Assigning Status re-runs
 * OnChestStatusChanged only when the value changes; that method swaps the overlay groups, the
 * animator's Ready flag and the icon. SetupChest must run before Update, because every branch
 * reads _myRoadMap. A click either starts the advert prompt or hands the item to
 * MainMenuUIChestBonusBehaviour to open it, and TrySkipOpenTime hands it over to unlock the timer.
 */
using System;
using CaltaTix.Legion;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class ChestUiItem : LegionBehaviour
{
    public Text _chestNameText;
    public Text _chestCountText;
    public Image _chestIcon;

    public Animator _animator;
    public CanvasGroup _openingGroup;
    public Text _chestOpenTimer;
    public Text _chestOpenCost;
    public Image _chestOpenCostImage;
    public CanvasGroup _disabledGroup;

    public ChestRoadMap _myRoadMap;
    public int _index;
    private ChestStatus _status;
    public List<ChestRoadMap> _insideRoadmaps = new List<ChestRoadMap>();

    public ChestStatus Status
    {
        get { return _status; }
        set
        {
            // Setting the same status again does nothing, so the per-frame assignment does not
            // reload the icon each frame.
            if (_status != value)
            {
                _status = value;
                OnChestStatusChanged();
            }
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        if(_myRoadMap._limitedType == ChestLimitedType.Ads)
        {
            UpdateAdsChest();
        }
        else if(_myRoadMap._limitedType == ChestLimitedType.Daily)
        {
            UpdateTimeChest();
        }
        else
        {
            UpdateSimpleChest();
        }
    }

    private void UpdateAdsChest()
    {
        ChestStatus status = ChestStatus.DISABLED;
        // The advert chest is ready when the profile's chest timer is active. Otherwise the slot
        // shows the time left until AdvertisingAvailableDate.
        bool readyTime = CoreModel.Profile.Timers.Chest.Active;

        if (readyTime)
        {
            _chestCountText.text = "<size=14>X</size><color=orange>" + 1 + "</color>";
            status = ChestStatus.READY;
        }
        else
        {
            var openingTime = GetOpeningTime();
            _chestCountText.text = Utilities.TimeStampToTimeString(openingTime);
            status = ChestStatus.DISABLED;
        }
        Status = status;
    }

    private void UpdateTimeChest()
    {
        ChestStatus status = ChestStatus.DISABLED;
        // The daily chest is ready once server time reaches FreeChestTime. For example, with
        // FreeChestTime 1000, it is ready at second 1000.
        bool readyTime = ServerUtcTime.Seconds >= CoreModel.Profile.FreeChestTime;
        
         if(readyTime)
        {
            _chestCountText.text = "<size=14>X</size><color=orange>" + 1 + "</color>";
            status = ChestStatus.READY;
        }
        else
        {
            var openingTime = GetOpeningTime();
            _chestCountText.text = Utilities.TimeStampToTimeString(openingTime);
            status = ChestStatus.DISABLED;
        }
        Status = status;
    }

    private void UpdateSimpleChest()
    {
        ChestStatus status = ChestStatus.DISABLED;
        _chestCountText.text = "<size=14>X</size><color=orange>" + _insideRoadmaps.Count + "</color>";

        // The profile entry is looked up again every frame. A missing entry or a count of zero
        // leaves the slot DISABLED.
        _myRoadMap._profile = CoreModel.Profile.GetChest(_myRoadMap._index, _myRoadMap._limitedType);
        if (_myRoadMap._profile == null || _myRoadMap._profile.Count <= 0)
        {
            status = ChestStatus.DISABLED;
        }
        else
        {
            long beginTime = _myRoadMap._profile.BeginOpeningTimestamp;
            int count = _myRoadMap._profile.Count;
            bool enabledStatus = (beginTime == 0 || !IsOpeningInProgress()) && count > 0;
            // BeginOpeningTimestamp works as the moment opening ends. With a stamp of 0 the slot
            // is ENABLED. With now+60 it shows OPENPROGRESS and a 60-second timer. With now-1 or
            // -1 it is READY. When the stamp equals the current second, neither check is true, so
            // the slot is ENABLED for that second.
            if (beginTime != 0 && IsOpenedComplete())
            {
                status = ChestStatus.READY;
            }
            else if (enabledStatus)
            {
                status = ChestStatus.ENABLED;
            }
            else
            {
                string timerString = string.Empty;
                // If the clock passes the end between the checks above and this one, the status
                // stays DISABLED for this frame.
                if (IsOpeningInProgress())
                {
                    var openingTime = GetOpeningTime();
                    status = ChestStatus.OPENPROGRESS;
                    timerString = Utilities.TimeStampToTimeString(openingTime);
                }
                // A single leading ':' is dropped from the formatted time.
                if (timerString.Length > 0 && timerString[0] == ':')
                    timerString = timerString.Remove(0, 1);
                _chestOpenTimer.text = timerString;
            }
        }
        Status = status;
    }

    public void OnAcceptShowAdsChest()
    {
        MainMenuUiTransferManager mainMenuTransfer = FindObjectOfType<MainMenuUiTransferManager>();
        if (mainMenuTransfer != null)
        {
            mainMenuTransfer.TrasnferToShowAdsChest();
        }
    }

    public void OnClick()
    {
        // A disabled advert chest shows a warning while its reload timer runs. Otherwise it offers
        // a choice whose accept button runs OnAcceptShowAdsChest.
        if (_myRoadMap != null && _myRoadMap._limitedType == ChestLimitedType.Ads)
        {
            if (Status == ChestStatus.DISABLED)
            {
                bool readyTime = CoreModel.Profile.Timers.Chest.AdvertisingDateExpiredDate > ServerUtcTime.Now;
                if (readyTime)
                {
                    FindObjectOfType<MainMenuUiMessageBox>().ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("AdvertisingChestReloading"));
                }
                else
                {
                    FindObjectOfType<MainMenuUiMessageBox>().ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("OpenAdvertisingChest"), MainMenuUiMessageBoxType.MessageChoose, OnAcceptShowAdsChest);
                }
                return;
            }
        }

        // Other disabled slots ignore clicks; every other status goes to OpenTheChest.
        if (Status == ChestStatus.DISABLED)
            return;

        MainMenuUIChestBonusBehaviour chestBonusBehaviour = FindObjectOfType<MainMenuUIChestBonusBehaviour>();
        chestBonusBehaviour.OpenTheChest(this);
    }

    public void TrySkipOpenTime()
    {
        MainMenuUIChestBonusBehaviour chestBonusBehaviour = FindObjectOfType<MainMenuUIChestBonusBehaviour>();
        chestBonusBehaviour.UnlockChestTime(this);
    }

    private void OnChestStatusChanged()
    {
        // Both overlays are hidden first so only the one for the new status is shown again;
        // NOTINITIALIZED and DISABLED share the disabled overlay.
        _disabledGroup.gameObject.SetActive(false);
        _openingGroup.gameObject.SetActive(false);

        bool animateReady = false;
        switch (Status)
        {
            case ChestStatus.NOTINITIALIZED:
            case ChestStatus.DISABLED:
                _disabledGroup.gameObject.SetActive(true);
                break;
            case ChestStatus.ENABLED:
                break;
            case ChestStatus.READY:
                animateReady = true;
                break;
            case ChestStatus.OPENPROGRESS:
                _openingGroup.gameObject.SetActive(true);
                break;
        }

        _animator.SetBool("Ready", animateReady);

        ReloadChestIconAsState();
    }

    private void ReloadChestIconAsState()
    {
        string chestName = "Chest/" + _myRoadMap.ChestName;
        switch (Status)
        {
            case ChestStatus.NOTINITIALIZED:
            case ChestStatus.DISABLED:
                break;
            case ChestStatus.ENABLED:
                break;
            case ChestStatus.READY:
                // Appending the int turns "Chest/Name" into "Chest/Name1" for the ready icon.
                chestName += 1;
                break;
            case ChestStatus.OPENPROGRESS:
                break;
        }
        _chestIcon.sprite = Resources.Load<Sprite>(chestName);
    }

    public void SetupChest(ChestRoadMap roadmap)
    {
        _myRoadMap = roadmap;
        _index = roadmap._index;
        _chestNameText.text = ScriptLocalization.Get(roadmap.ChestName);

        ShopOffer offer = _myRoadMap._unlockTimerOffer;
        // Cost icon, text and colour are set only when the roadmap has an unlock offer.
        if (offer != null)
        {
            CurrencyView unlockCurrency = ViewSettings.GetCurrencyView(offer.Currency);
            _chestOpenCostImage.sprite = unlockCurrency._icon;
            _chestOpenCost.text = roadmap._unlockTimerOffer.Price.ToString(CultureInfo.InvariantCulture);
            _chestOpenCost.color = unlockCurrency._color;
        }
        ReloadChestIconAsState();
    }

    /// <summary>
    /// Returns the target time converted from a Unix stamp minus server time; the result is
    /// negative once the target has passed.
    /// </summary>
    private TimeSpan GetOpeningTime()
    {
        if (_myRoadMap._limitedType == ChestLimitedType.Ads)
        {
            TimeSpan ts = CoreModel.Profile.Timers.Chest.AdvertisingAvailableDate.UnixTimeStampToDateTime() - ServerUtcTime.Now;
            return ts;
        }
        else if (_myRoadMap._limitedType == ChestLimitedType.Daily)
        {
            TimeSpan ts = CoreModel.Profile.FreeChestTime.UnixTimeStampToDateTime() - ServerUtcTime.Now;
            return ts;
        }
        else
        {
            TimeSpan ts = _myRoadMap._profile.BeginOpeningTimestamp.UnixTimeStampToDateTime() - ServerUtcTime.Now;
            return ts;
        }
    }

    public bool IsOpeningInProgress()
    {
        // Daily and advert chests never count as opening and always count as complete.
        if (_myRoadMap._limitedType == ChestLimitedType.Daily || _myRoadMap._limitedType == ChestLimitedType.Ads)
        {
            return false;
        }
        // In progress means the end stamp is positive and still in the future.
        return ServerUtcTime.Seconds < _myRoadMap._profile.BeginOpeningTimestamp && _myRoadMap._profile.BeginOpeningTimestamp > 0;
    }

    private bool IsOpenedComplete()
    {
        if (_myRoadMap._limitedType == ChestLimitedType.Daily || _myRoadMap._limitedType == ChestLimitedType.Ads)
        {
            return true;
        }
        // Complete means server time is past the end stamp, or the stamp is -1.
        return ServerUtcTime.Seconds > _myRoadMap._profile.BeginOpeningTimestamp || _myRoadMap._profile.BeginOpeningTimestamp == -1;
    }
}
