/*
 * Runs a shop purchase from the main menu. BuyItemRequest checks the balance in the offer's
 * currency, then marks a transaction as running, stores the caller's callbacks and asks CoreModel
 * to buy. The outcome comes back later through CoreModel's DataUpdated event, taken as success, or
 * its ExchangeError event, taken as failure. Both paths end in OnTransactionEnd, which hides the
 * loading box, fires the stored callback and audio, and clears the per-transaction state. When
 * money is short, a localized message box shows the price and balance. In the main menu state it
 * also offers a jump to the currency tab through MainMenuUiTransferManager.
 */
using UnityEngine;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion;
using CodeStage.AntiCheat.ObscuredTypes;
using CaltaTix.Legion.Quark;
using I2.Loc;
using System;
using CaltaTix.Legion.UI;
using DG.Tweening;
using UnityEngine.UI;

public class MainMenuUiShopBehaviour : LegionBehaviour
{
    public AudioClip OnTransactionStartAudioClip;
    public AudioClip OnTransactionSuccesAudioClip;
    public AudioClip OnTransactionFailedAudioClip;

    /// <summary>
    /// Found by FindObjectOfType in Awake; ShowNoEnoughtMoneyNotification reads its current state
    /// to decide which buttons the message box gets.
    /// </summary>
    LegionStateMachine _legionStateMashine;
    MainMenuUiLoadingBoxBehaviour _loadingBox;
    MainMenuUiMessageBox _messageBox;
    ShopOffer _currentOffer;
    CurrencyView _currencyView;
    /// <summary>
    /// True only between a Buy request and the first DataUpdated or ExchangeError after it, so data
    /// updates or errors outside a purchase are not reported as purchase results.
    /// </summary>
    bool _transactionProcessLaunched = false;
    /// <summary>
    /// Callbacks for the running transaction only; each successful request replaces them and
    /// ClearEvents drops them once the transaction ends.
    /// </summary>
    Action<ShopOffer> OnTransactionSucces;
    Action OnTransactionFailed;

    private void Awake()
    {
        _loadingBox = FindObjectOfType<MainMenuUiLoadingBoxBehaviour>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _legionStateMashine = FindObjectOfType<LegionStateMachine>();

        // Both handlers are removed again in OnDestroy so the model stops calling into a destroyed
        // behaviour.
        CoreModel.DataUpdated += OnDataUpdated;
        CoreModel.ExchangeError += HandleError;
    }

    public void BuyItemRequest(ShopOffer offer, Action<ShopOffer> onSuccesEvent = null, Action onFailedEvent = null)
    {
        if (offer == null)
        {
            Debug.LogError("Offer is empty, please send correct offer");
            return;
        }
        // The offer and its currency view are stored before the balance check because the shortage
        // message and TransferToBuyMoney read them; on that path they stay set after the method
        // returns.
        _currencyView = ViewSettings.GetCurrencyView(offer.Currency);
        _currentOffer = offer;
        if (!HaveMoney(_currentOffer, _currencyView))
        {
            ShowNoEnoughtMoneyNotification();
            return;
        }
        // The flag and callbacks are in place before CoreModel.Buy, so a result event raised
        // during or after the call finds them ready.
        _transactionProcessLaunched = true;
        OnTransactionSucces = onSuccesEvent;
        OnTransactionFailed = onFailedEvent;
        CoreModel.Buy(_currentOffer.Id);
        if (PW_AudioSys.instance != null)
        {
            PW_AudioSys.instance.Play(OnTransactionStartAudioClip, transform);
        }
    }

    /// <summary>
    /// Any data update while a transaction is running is treated as that transaction's success.
    /// </summary>
    void OnDataUpdated()
    {
        if (_transactionProcessLaunched)
        {
            OnTransactionEnd();
        }
    }

    void OnTransactionEnd(bool success = true)
    {
        _loadingBox.StateLoading(false);

        if (success)
        {
            TransactionSuccesEvent();
        }
        else
        {
            TransactionFailedEvent();
        }

        // Clearing happens after the callbacks run, so the success callback still receives the
        // offer before _currentOffer is set to null.
        ClearEvents();
        _transactionProcessLaunched = false;
    }

    void TransactionFailedEvent()
    {
        if (OnTransactionFailed != null)
        {
            OnTransactionFailed();
        }
        // The failed clip is played only when it is set.
        if (OnTransactionFailedAudioClip != null)
            PW_AudioSys.instance.Play(OnTransactionFailedAudioClip, transform);
    }

    void TransactionSuccesEvent()
    {
        if (OnTransactionSucces != null)
        {
            OnTransactionSucces(_currentOffer);
        }
        if (OnTransactionSuccesAudioClip != null)
            PW_AudioSys.instance.Play(OnTransactionSuccesAudioClip, transform);
    }

    void ClearEvents()
    {
        _currentOffer = null;
        OnTransactionSucces = null;
        OnTransactionFailed = null;
    }

    //handle error from profile data changes fail
    void HandleError(QuarkError error, string message)
    {
        // Errors that arrive while no transaction is running are ignored here.
        if (_transactionProcessLaunched)
        {
            Debug.LogError("err " + error);
            OnTransactionEnd(false);
        }
    }
    
    /// <summary>
    /// Returns 0 for a currency outside Hard, Pvp and Soft.
    /// </summary>
    public ObscuredInt GetPlayerMoneyForOffer(CurrencyView itemCurrencyView)
    {
        ObscuredInt result = 0;
        switch (itemCurrencyView._currency)
        {
            case ShopCurrency.Hard:
                result = CoreModel.Profile.HardMoney;
                break;

            case ShopCurrency.Pvp:
                result = CoreModel.Profile.PvpMoney;
                break;

            case ShopCurrency.Soft:
                result = CoreModel.Profile.SoftMoney;
                break;
        }

        return result;
    }

    /// <summary>
    /// Compares the matching profile balance with the price, e.g. Soft price 100 with SoftMoney 80
    /// gives false. An unlisted currency also gives false, which blocks the purchase.
    /// </summary>
    public bool HaveMoney(ShopOffer offer, CurrencyView itemCurrencyView)
    {
        ObscuredBool haveMoney = false;

        switch (itemCurrencyView._currency)
        {
            case ShopCurrency.Hard:
                haveMoney = CoreModel.Profile.HardMoney >= offer.Price;
                break;

            case ShopCurrency.Pvp:
                haveMoney = CoreModel.Profile.PvpMoney >= offer.Price;
                break;

            case ShopCurrency.Soft:
                haveMoney = CoreModel.Profile.SoftMoney >= offer.Price;
                break;
        }

        return haveMoney;
    }

    void ShowNoEnoughtMoneyNotification()
    {
        string itemType;
        // Maps the offer's category to a localized label for the message; categories not listed
        // also fall back to "Item".
        switch (CoreModel.Shop.GetCategory(_currentOffer.Id))
        {
            case ShopCategory.Premium:
                itemType = ScriptLocalization.Get("Premium");
                break;
            case ShopCategory.ChestOpening:
                itemType = ScriptLocalization.Get("Unlock");
                break;
            case ShopCategory.Repair:
                itemType = ScriptLocalization.Get("RepairingMessage");
                break;
            case ShopCategory.Weapon:
            case ShopCategory.Grenade:
            case ShopCategory.Item:
            case ShopCategory.Gadget:
            case ShopCategory.Camouflage:
            case ShopCategory.PersonalCustomization:
            case ShopCategory.Armor:
            case ShopCategory.Chest:
            case ShopCategory.Special:
                itemType = ScriptLocalization.Get("Item");
                break;
            case ShopCategory.Rent:
                itemType = ScriptLocalization.Get("Rent");
                break;
            case ShopCategory.Kit:
                itemType = ScriptLocalization.Get("Kit");
                break;
            default:
                itemType = ScriptLocalization.Get("Item");
                break;
        }

        // Outside the MAINMENU state the box only has an Accept button and no callback, so the
        // player is not sent to the shop from another state.
        bool launchedFromMainMenu = _legionStateMashine.GetCurrentState() == LegionState.MAINMENU;

        MainMenuUiMessageBoxType boxType = launchedFromMainMenu ? MainMenuUiMessageBoxType.AcceptCancel : MainMenuUiMessageBoxType.Accept;

        // Hard and Pvp share the orange-priced message and the gold transfer; every other currency
        // gets the soft-money text and the soft transfer.
        switch (_currencyView._currency)
        {
            case ShopCurrency.Hard:
            case ShopCurrency.Pvp:
                _messageBox.ShowMessageBox(ScriptLocalization.Get("NoEnoughtMoney"),
                    itemType + " " + ScriptLocalization.Get("Required") + " <color=orange><size=40>" + _currentOffer.Price.ConvertToPriceString() + "</size></color> " + ScriptLocalization.Get("You have") + " " + GetPlayerMoneyForOffer(_currencyView) + ScriptLocalization.Get("DoYouWantFreeGold"),
                    boxType,
                    launchedFromMainMenu ? (Action)OnChooseGetGoldFreeButton : null);
                break;

            default:
                _messageBox.ShowMessageBox(ScriptLocalization.Get("NoEnoughtMoney"),
                    itemType + " " + ScriptLocalization.Get("Required") + " <color=white><size=40>" + _currentOffer.Price.ConvertToPriceString() + "</size></color> " + ScriptLocalization.Get("YouHaveSoft") + " " + GetPlayerMoneyForOffer(_currencyView) + "). " + ScriptLocalization.Get("PleaseBuyMoney"),
                    boxType,
                    launchedFromMainMenu ? (Action)OnChooseGetSoftFreeButton : null);
                break;
        }
    }

    public void OnChooseGetGoldFreeButton()
    {
        TransferToBuyMoney(ShopCurrency.Hard);
    }

    public void OnChooseGetSoftFreeButton()
    {
        TransferToBuyMoney(ShopCurrency.Soft);
    }

    void TransferToBuyMoney(ShopCurrency shopCurrency)
    {
        // Uses 0 when no offer is stored, which makes TrasnferToBuyGold open the tab without
        // highlighting an offer.
        int price = _currentOffer != null ? _currentOffer.Price : 0;
        FindObjectOfType<MainMenuUiTransferManager>().TrasnferToBuyGold(price, shopCurrency);
    }

    void OnDestroy()
    {
        CoreModel.DataUpdated -= OnDataUpdated;
        CoreModel.ExchangeError -= HandleError;
    }
}
