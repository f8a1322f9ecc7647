/*
 * Shows the booster timer: while active it counts down to expiry, and while inactive it counts
 * down to restore with the bonus groups dimmed. When restored it shows the active look without a
 * timer. Start waits for data loading before filling the experience and credit percentages from
 * the Booster reward. The reset button looks up the energy reset offer, asks for confirmation with
 * its price, and sends the purchase.
 */
using System;
using System.Collections;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;

using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiBonusPanel : LegionBehaviour
{
    [SerializeField]
    private GameObject _activeBonusObject;

    [SerializeField]
    private GameObject _inactiveBonusObject;

    [SerializeField]
    private GameObject _activeTimerGroup;

    [SerializeField]
    private Text _activeTimerText;

    [SerializeField]
    private Text _inactiveTimerText;

    [SerializeField]
    private Text _expBonusText;

    [SerializeField]
    private Text _creditsBonusText;

    /// <summary>
    /// Alpha applied to both bonus groups while the booster is active or restored; the inspector
    /// limits it to 0 to 1.
    /// </summary>
    [Range(0, 1f)]
    [SerializeField]
    private float _alphaActive = 1.0f;

    /// <summary>
    /// Alpha applied to both bonus groups while the booster is waiting to restore.
    /// </summary>
    [Range(0, 1f)]
    [SerializeField]
    private float _alphaInactive = 0.4f;

    [SerializeField]
    private CanvasGroup _expBonusGroup;

    [SerializeField]
    private CanvasGroup _creditsBonusGroup;

    /// <summary>
    /// Filled by TryGetSpecialItemOffer in OnResetButton and read when the user confirms in
    /// OnMessageClickOkay.
    /// </summary>
    private ShopOffer _offer;
    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiShopBehaviour _shopBehaviour;

    void Awake()
    {
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _shopBehaviour = FindObjectOfType<MainMenuUiShopBehaviour>();
    }

    /// <summary>
    /// As a coroutine, Start checks once per frame until data loading finishes, then reads the
    /// Booster reward once; later reward changes are not shown.
    /// </summary>
    IEnumerator Start()
    {
        while (!CoreModel.IsDataLoadComplete)
            yield return null;

        var rewardBooster = CoreModel.GetRewardOfType(RewardType.Booster);

        _expBonusText.text = "+ " + rewardBooster.Experience + "%";
        _creditsBonusText.text = "+ " + rewardBooster.SoftMoney + "%";
    }

    void Update()
    {
        if (!CoreModel.IsDataLoadComplete) return;

        var booster = CoreModel.Profile.Timers.TimeBooster;

        _activeBonusObject.SetActive(booster.IsActive);
        _inactiveBonusObject.SetActive(!booster.IsActive);

        if (booster.IsActive)
        {
            var diff = booster.ExpirationDate - ServerUtcTime.Now;
            // Shows Hours, not total hours, with zero-padded minutes and seconds, e.g. 1 h 5 min 9
            // s shows "1:05:09". Whole days are left out.
            _activeTimerText.text = diff.Hours + ":" + diff.Minutes.ToString("d2") + ":" + diff.Seconds.ToString("d2");
            _activeTimerGroup.SetActive(true);

            _expBonusGroup.alpha = _alphaActive;
            _creditsBonusGroup.alpha = _alphaActive;
        }
        else
        {
            // Restored means the booster can be used again, so the timer group is hidden and the
            // active object shown even though IsActive is false. That overrides the two SetActive
            // calls above.
            if (!booster.IsRestored)
            {
                var diff = booster.RestoreDate - ServerUtcTime.Now;
                _inactiveTimerText.text = diff.Hours + ":" + diff.Minutes.ToString("d2") + ":" + diff.Seconds.ToString("d2");

                _expBonusGroup.alpha = _alphaInactive;
                _creditsBonusGroup.alpha = _alphaInactive;
            }
            else
            {


                _expBonusGroup.alpha = _alphaActive;
                _creditsBonusGroup.alpha = _alphaActive;

                _activeTimerGroup.SetActive(false);

                _activeBonusObject.SetActive(true);
                _inactiveBonusObject.SetActive(false);
            }
        }
    }

    public void OnResetButton()
    {
        // No dialog opens when the shop has no EnergyReset offer. The price fills the localized
        // format string's placeholder.
        if (CoreModel.Shop.TryGetSpecialItemOffer(OtherOfferType.EnergyReset, out _offer))
        {
            var MessageText = string.Format(I2.Loc.ScriptLocalization.Get("ActivateBonusNowRequest"), _offer.Price);
            _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("ActivateBonusNowTitle"), MessageText, MainMenuUiMessageBoxType.MessageChoose, OnMessageClickOkay);
        }
    }

    private void OnMessageClickOkay()
    {
        _shopBehaviour.BuyItemRequest(_offer);
    }
}
