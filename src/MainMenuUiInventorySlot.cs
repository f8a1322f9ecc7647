/*
 * Shows one equipment item in an inventory slot and lets the player buy more of it or go to the
 * weapon shop. SetItem stores the item and redraws the icon, name, gadget slots and plus button; a
 * null item or id 0 shows the configured empty state instead. Update runs every frame and
 * refreshes the rent countdown for primary weapons and armor and the stock count for medkits and
 * grenades. The plus button goes through OnCallBuyAdditional, an optional confirmation box,
 * BuyItems, the level check and BuyItemRequest, whose success callback redraws the slot. OnClick
 * opens the weapon shop filtered by this slot and the inventory's selected kit.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Базовый класс слота оружия в инвентаре.
/// </summary>
public class MainMenuUiInventorySlot : LegionBehaviour
{
    /// <summary>
    /// page для запроса локализованного имени оружия.
    /// </summary>
    private const string LOCALIZATION_WEAPON_NAME = "Weapons/WeaponName";

    /// <summary>
    /// Ссылка на MainMenuUiState.
    /// </summary>
    private MainMenuUiState _uiStateBehaviour;
    /// <summary>
    /// Ссылка на OnSendAllCurrentUiPanelEvents.
    /// </summary>
    private MainMenuUiBehaviour _uiBehaviour;
    /// <summary>
    /// Shows the buy confirmation and the required-level message.
    /// </summary>
    private MainMenuUiMessageBox _messageBox;

    /// <summary>
    /// Sends purchase requests; taken from the same GameObject in Awake.
    /// </summary>
    private MainMenuUiShopBehaviour _shopBehaviour;

    /// <summary>
    /// Изображение оружия.
    /// </summary>
    public Image _icon;

    /// <summary>
    /// Текст для отображения имени слота.
    /// </summary>
    public Text _slotNameText;

    /// <summary>
    /// Кнопка докупки предмета.
    /// </summary>
    public GameObject _addButton;


    /// <summary>
    /// Список слотов гаджетов оружия.
    /// </summary>
    [Header("Gadget slots")]
    public List<MainMenuUiGadgetSlot> _gadgetSlots;

    /// <summary>
    /// Предмет отображаемый в слоте.
    /// </summary>
    private IItem _currentItem;

    [SerializeField]
    private Text _timeLeft;

    [SerializeField]
    private Text _amountItems;

    /// <summary>
    /// Изображение слота по умолчанию.
    /// </summary>
    [SerializeField]
    Sprite _emptyImage;

    /// <summary>
    /// Имя слота по умолчанию.
    /// </summary>
    [SerializeField]
    string _emptySlotName;

    /// <summary>
    /// Идентификатор слота оружия.
    /// </summary>
    [SerializeField]
    private WeaponSlot _slot;

    /// <summary>
    /// Вызывается для инициализации.
    /// </summary>
    private void Awake()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _uiBehaviour = FindObjectOfType<MainMenuUiBehaviour>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _shopBehaviour = GetComponent<MainMenuUiShopBehaviour>();
    }


    /// <summary>
    /// Назначает слоту предмет для отображения.
    /// </summary>
    /// <param name="item">Предмет для отображения.</param>
    public void SetItem(IItem item)
    {
        // A null item is accepted and leads to the empty state.
        _currentItem = item;

        UpdateInterface();
    }

    /// <summary>
    /// Обновляет слоты гаджетов.
    /// </summary>
    /// <param name="weaponProfile">Оружие, данные о гаджетах которого отображает слот.</param>
    private void UpdateGadgets(WeaponProfile weaponProfile)
    {
        // Null entries in the list are skipped; a null weaponProfile is passed on to each gadget
        // slot, as SetEmptyInterface does.
        foreach (var gadgetSlot in _gadgetSlots)
        {
            if (gadgetSlot != null)
            {
                gadgetSlot.UpdateSlot(weaponProfile);
            }
        }
    }

    /// <summary>
    /// Обновляет интерфейс элемента.
    /// </summary>
    private void UpdateInterface()
    {
        // An id of 0 is treated the same as having no item.
        if (_currentItem == null || _currentItem.GetId() == 0)
        {
            SetEmptyInterface();
            return;
        }
        var slot = _currentItem.GetSlot();
        // Every slot except medkit, grenade, armor and helmet is looked up as a profile weapon, so
        // primary, secondary and melee items get the durability tint and gadget slots; a
        // durability of exactly 0 paints the icon red.
        if (!(slot == WeaponSlot.Medkit || slot == WeaponSlot.Throwable || slot == WeaponSlot.Armor || slot == WeaponSlot.Helmet))
        {
            var gun =
                CoreModel.Profile.GetWeapon(_currentItem.GetId());
            _icon.color = gun.Durability.Equals(0f) ? Color.red : Color.white;
            UpdateGadgets(gun);
        }

        // слот может оставаться без оружия (дополнительный ближний бой)
        _icon.sprite = _currentItem.GetShopIcon();
        // The name text is optional; only primary and secondary names are recoloured per weapon.
        if (_slotNameText != null)
        {
            _slotNameText.text = _currentItem.GetDisplayName();
            if (_currentItem.GetSlot() == WeaponSlot.Primary || _currentItem.GetSlot() == WeaponSlot.Secondary)
                _slotNameText.color = Utilities.GetWeaponColor(CoreModel, _currentItem.GetId());
        }

        UpdatePlusButton();
    }

    /// <summary>
    /// Обновляет кнопку плюс.
    /// </summary>
    private void UpdatePlusButton()
    {
        // Slots without a plus button skip the purchase check.
        if (_addButton == null)
            return;
        _addButton.SetActive(IsAvailablePurchase());
    }

    /// <summary>
    /// Доступна ли покупка.
    /// </summary>
    /// <returns></returns>
    private bool IsAvailablePurchase()
    {
        // The offer is looked up before the primary check. A primary weapon owned outright never
        // shows the button; otherwise an offer must exist with a price above 0, so a rented
        // primary whose offer costs 0 also gets false.
        var offer = GetSelectedItemOffer();
        if (_currentItem.GetSlot() == WeaponSlot.Primary)
        {
            var currentWeapon = CoreModel.Profile.GetWeapon(_currentItem.GetId());
            if (currentWeapon.IsRented == false)
            {
                // Нельзя докупать оружие, которое не в аренде
                return false;
            }
        }
        if (offer == null)
        {
            // Этот предмет нельзя купить
            return false;
        }
        return offer.Price > 0;
    }

    /// <summary>
    /// Получить цену купить.
    /// </summary>
    /// <returns></returns>
    private ShopOffer GetSelectedItemOffer()
    {
        var item = _currentItem;
        ShopOffer offer = null;
        // Slots not listed here leave offer null, which IsAvailablePurchase treats as not for
        // sale.
        switch (item.GetSlot())
        {
            case WeaponSlot.Primary:
            case WeaponSlot.Secondary:
            case WeaponSlot.Melee:
                var rentOffers = CoreModel.Shop.GetRentOffersForWeapon(_currentItem.GetId());
                var profile = CoreModel.Profile.GetWeapon(_currentItem.GetId());
                // For a rented weapon that has rent offers, the first rent offer in the list is
                // used.
                if (rentOffers.Count > 0 && profile.IsRented)
                {
                    // Докупить аренду можно только для арендованного оружия
                    offer = rentOffers[0];
                }
                else
                {
                    // Либо купить можно только как постоянный предмет
                    offer = CoreModel.Shop.GetWeaponOffer(item.GetId());
                }
                break;
            case WeaponSlot.Medkit:
                offer = CoreModel.Shop.GetItemOffer(item.GetId());
                break;
            case WeaponSlot.Armor:
                offer = CoreModel.Shop.GetArmorOffer(item.GetId());
                break;
            case WeaponSlot.Throwable:
                offer = CoreModel.Shop.GetGrenaderOffer(item.GetId());
                break;
            case WeaponSlot.Helmet:
                offer = CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId());
                break;
        }
        return offer;
    }

    /// <summary>
    /// Показывает предупреждение о покупке патронов для текущего оружия.
    /// или покупки аптечки.
    /// </summary>
    public void OnCallBuyAdditional()
    {
        // Buying is possible only for a present item that passes IsAvailablePurchase, the same
        // rule that shows the plus button.
        if (_currentItem == null)
            return;
        if (!IsAvailablePurchase())
            return;
        // When RequestBuy is off, the confirmation box is skipped and BuyItems runs at once.
        if (!CoreModel.GameSettings.RequestBuy) 
        {
            BuyItems();
            return;
        }
        var slot = _currentItem.GetSlot();
        // With confirmation on, only the primary, medkit, grenade and armor slots reach the
        // dialog; other slots return without buying.
        if (!(slot == WeaponSlot.Primary || slot == WeaponSlot.Medkit || 
            slot == WeaponSlot.Throwable || slot == WeaponSlot.Armor))
            return;
        var offer = GetSelectedItemOffer();
        var currencyView = ViewSettings.GetCurrencyView(offer.Currency);
        string requestMessage = string.Empty;
        string amountString = string.Empty;
        string currencyString = string.Empty;
        // amount starts as offer.ReferentItemId and keeps that value for grenades and medkits;
        // armor and primary overwrite it from RentMinutes.
        int amount = offer.ReferentItemId;
        if (slot == WeaponSlot.Throwable) {
            requestMessage =  ScriptLocalization.Get("GrenadesBuyRequest");
            amountString = amount.GetDeclension(ScriptLocalization.Get("grenade1"), ScriptLocalization.Get("grenade2"), ScriptLocalization.Get("grenade3"));
        } else if (slot == WeaponSlot.Medkit) {
            requestMessage = ScriptLocalization.Get("HealpatchBuyRequest");
            amountString = offer.ReferentItemId.GetDeclension(ScriptLocalization.Get("healpatch1"), ScriptLocalization.Get("healpatch2"), ScriptLocalization.Get("healpatch3"));
        } else if (slot == WeaponSlot.Armor) {
            requestMessage =  ScriptLocalization.Get("ArmorBuyRequest");
            amount = offer.RentMinutes * 24;
            amountString = amount.GetDeclension(ScriptLocalization.Get("hour1"), ScriptLocalization.Get("hour2"), ScriptLocalization.Get("hour3"));
            amountString += " <color=grey>" + _currentItem.GetDisplayName() + "</color>";
        } else if (slot == WeaponSlot.Primary) {
            requestMessage =  ScriptLocalization.Get("WeaponBuyRequest");
            // This is integer division by 60, so a 90-minute rent offer shows as 1 hour.
            amount = offer.RentMinutes / 60;
            amountString = amount.GetDeclension(ScriptLocalization.Get("hour1"), ScriptLocalization.Get("hour2"), ScriptLocalization.Get("hour3"));
            amountString += " <color=grey>" + _currentItem.GetDisplayName() + "</color>";
        }
        // Hard currency uses one fixed word, soft currency is declined by the price, and any other
        // currency leaves the word empty.
        if (offer.Currency == ShopCurrency.Hard)
        {
            currencyString = ScriptLocalization.Get("GoldDeclension");
        }
        else if (offer.Currency == ShopCurrency.Soft)
        {
            currencyString = offer.Price.GetDeclension(ScriptLocalization.Get("credits1"), ScriptLocalization.Get("credits2"), ScriptLocalization.Get("credits3"));
        }          
        // The text is DoYouWantToBuyMore, the amount in orange, the amount word, For, the
        // formatted price and the currency word, then YouHaveSimple with the player's balance in
        // that currency; both callbacks receive the state of the DontAskMore checkbox.
        _messageBox.ShowRequestBox(requestMessage,
            ScriptLocalization.Get("DoYouWantToBuyMore") + " <color=orange>" + amount +
            "</color> " + amountString + " " + ScriptLocalization.Get("For") + " " + offer.Price.ConvertToPriceString() + " " + currencyString + "? " + ScriptLocalization.Get("YouHaveSimple") + " " + GetPlayerMoneyForOffer(currencyView) + ")",
            false,  ScriptLocalization.Get("DontAskMore"), OnBuyOkay, OnBuyCanel, true);
    }
    /// <summary> Действие если согласен на покупку. </summary>
    private void OnBuyOkay(bool checkboxResult) {
        BuyItems();
        // A checked DontAskMore box turns RequestBuy off, so later purchases skip the dialog; the
        // setting is saved whether the player buys or cancels.
        CoreModel.GameSettings.RequestBuy = !checkboxResult;
        CoreModel.GameSettings.Save();
    }
    /// <summary> Действие если отказап от покупки. </summary>
    private void OnBuyCanel(bool checkboxResult) {
        // Cancelling buys nothing but still stores the checkbox choice.
        CoreModel.GameSettings.RequestBuy = !checkboxResult;
        CoreModel.GameSettings.Save();
    }

    /// <summary> Покупает патроны для текущего оружия. </summary>
    private void BuyItems() {
        var slot = _currentItem.GetSlot();
        // Only these four slots can be bought here; secondary, melee and helmet items do nothing.
        if (slot == WeaponSlot.Medkit || slot == WeaponSlot.Throwable || slot == WeaponSlot.Armor || slot == WeaponSlot.Primary) {
            ShopOffer offer = GetSelectedItemOffer();
            // Example: an item of level 12 with the profile at level 10 shows the required-level
            // message and sends no request.
            bool isHighLevel = _currentItem.GetLevel() > CoreModel.Profile.Level;
            if (isHighLevel)
            {
                _messageBox.ShowMessageBox(ScriptLocalization.Get("Required Level"),
                    ScriptLocalization.Get("Item") + " " + ScriptLocalization.Get("Required") +
                    " <color=white><size=40>" + _currentItem.GetLevel() + "</size></color> " +
                    ScriptLocalization.Get("PlayerLevel") + " " + ScriptLocalization.Get("YouHaveSimple") + " " + CoreModel.Profile.Level + " " + ScriptLocalization.Get("PleaseUpYourLevel"));
                return;
            }
            // On success the callback redraws the slot, which also refreshes the plus button.
            _shopBehaviour.BuyItemRequest(offer, OnBuyItemSucces);
        }
    }

    public void OnBuyItemSucces(ShopOffer offer)
    {
        UpdateInterface();
    }

    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GetPlayerMoneyForOffer(CurrencyView itemCurrencyView)
    {
        int money = 0;
        // The balance is read as an int; a currency that is not listed leaves 0, and the result is
        // converted to ObscuredInt on return.
        switch (itemCurrencyView._currency)
        {
            case CaltaTix.Legion.Dom.ShopCurrency.Hard:
                money = CoreModel.Profile.HardMoney;
                break;
            case CaltaTix.Legion.Dom.ShopCurrency.Pvp:
                money = CoreModel.Profile.PvpMoney;
                break;
            case CaltaTix.Legion.Dom.ShopCurrency.Soft:
                money = CoreModel.Profile.SoftMoney;
                break;
        }
        return money;
    }

    /// <summary>
    /// Устанавливает состояние объекта, как пустого.
    /// </summary>
    public void SetEmptyInterface()
    {
        // The empty state uses the inspector sprite, a localized _emptySlotName, a hidden plus
        // button and cleared gadget slots.
        _icon.sprite = _emptyImage;
        if (_slotNameText != null)
        {
            _slotNameText.text = ScriptLocalization.Get(_emptySlotName);
        }

        if (_addButton != null)
        {
            _addButton.gameObject.SetActive(false);
        }

        UpdateGadgets(null);
    }

    /// <summary>
    /// Обновляет оставшееся время аренды и количество предметов.
    /// </summary>
    private void Update()
    {
        // The countdown applies only to armor and primary items with a nonzero id; everything else
        // clears the timer text.
        if (_currentItem != null && _currentItem.GetId() != 0 &&
            (_currentItem.GetSlot() == WeaponSlot.Armor || _currentItem.GetSlot() == WeaponSlot.Primary))
        {
            var timeLeft = new TimeSpan();
            if (_currentItem.GetSlot() == WeaponSlot.Primary)
            {
                var weapon = CoreModel.Profile.GetWeapon(_currentItem.GetId());
                // A primary weapon owned outright shows no countdown.
                if (weapon.IsRented)
                {
                    timeLeft = weapon.ExpirationDate - ServerUtcTime.Now;
                }
                else
                {
                    _timeLeft.text = string.Empty;
                    return;
                }
            }
            else if (_currentItem.GetSlot() == WeaponSlot.Armor)
            {
                // Without equipped armor the timer stays blank, even though the slot still holds
                // an armor item.
                if (CoreModel.Profile.HasArmor())
                {
                    timeLeft = CoreModel.Profile.EquippedArmor.ExpirationDate - ServerUtcTime.Now;
                }
                else
                {
                    _timeLeft.text = string.Empty;
                    return;
                }
            }
            // Examples: 26 h 5 min 3 s shows 26:05:03, 4 min 7 s shows 04:07 and 9 s shows 09;
            // zero or negative time shows the localized RentExpired text.
            if (timeLeft.TotalHours >= 1)
                _timeLeft.text = string.Format("{0:###}:{1:00}:{2:00}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
            else if (timeLeft.Minutes > 0)
                _timeLeft.text = string.Format("{0:00}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
            else if (timeLeft.Seconds > 0)
                _timeLeft.text = string.Format("{0:00}", timeLeft.Seconds);
            else
            {
                _timeLeft.text = ScriptLocalization.Get("RentExpired");
            }
        }
        else if (_timeLeft != null) _timeLeft.text = string.Empty;

        // Medkit and grenade counts come from the profile entry for this id and slot; a count of 0
        // is shown in red.
        if (_currentItem != null && _currentItem.GetId() != 0 && (_currentItem.GetSlot() == WeaponSlot.Medkit || _currentItem.GetSlot() == WeaponSlot.Throwable))
        {
            var amount = CoreModel.Profile.GetItemProfile(_currentItem.GetId(), _currentItem.GetSlot()).Count;
            _amountItems.text = amount.ToString();
            _amountItems.color = amount > 0 ? Color.white : Color.red;
        }
        else 
        {
            if (_amountItems != null) 
            {
                _amountItems.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Вызывается для перехода в магазин.
    /// </summary>
    public void OnClick()
    {
        // The kit is read from the inventory before the state switches to the weapon shop.
        var kit = GetSelectedKit();
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponShop, true);
        // The shop panel is found by the id WeaponShop and gets the current item, this slot's
        // WeaponSlot and the kit index as filters before any item is selected in it.
        var shop = _uiBehaviour.GetPanelById("WeaponShop").Panel.GetComponent<MainMenuUiWeaponShopBehaviour>();

        if (shop == null)
        {
            throw new NullReferenceException("Shop is null");
        }

        shop.SetRequairedSelection(_currentItem);
        shop.SetSeletedSlotFilter(_slot);
        shop.SetSelectedCharacterClassFilter(kit);

        // A null item still sets the filters but selects nothing.
        if (_currentItem != null)
        {
            shop.SelectItem(_currentItem);
        }
    }

    private int GetSelectedKit() {
        // The inventory is found by a scene search on every call.
        var inventory = FindObjectOfType<MainMenuUiInventoryBehaviour>();
        var kit = inventory.GetSelectedKitProfile();
        return kit;
    }

    /// <summary>
    /// Получает текущий слот.
    /// </summary>
    /// <returns>Текущий слот.</returns>
    public WeaponSlot GetCurrentSlot()
    {
        return _slot;
    }
}
