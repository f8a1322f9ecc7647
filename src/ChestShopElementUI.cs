/*
 * Represents one chest row in the chest shop: Setup fills its name, icon and a single price group
 * from an offer and a chest template. Buying then runs as a chain of callbacks. Pressing the chest
 * asks the message box to confirm, and the confirmation sends a purchase request through the shop
 * behaviour taken from the chests shop object. On success the menu moves to the open-chest screen.
 * Setup must run before any button press, because the buy path reads the stored offer and
 * template.
 */
using System;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ChestShopElementUI : LegionBehaviour
{
    private ShopOffer _offer;
    private ChestTemplate _template;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private RectTransform _softGroup;
    [SerializeField]
    private RectTransform _goldGroup;
    [SerializeField]
    private Text _softText;
    [SerializeField]
    private Text _goldText;
    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiShopBehaviour _shopBehaviour;

    /// <summary>
    /// Both helpers are looked up once, so a ChestsShopUI object carrying a MainMenuUiShopBehaviour
    /// must already be in the scene when this row wakes.
    /// </summary>
    private void Awake()
    {
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _shopBehaviour = FindObjectOfType<ChestsShopUI>().GetComponent<MainMenuUiShopBehaviour>();
    }

    public void Setup(ShopOffer offer, ChestTemplate template)
    {
        _nameText.text = ScriptLocalization.Get(template.Name);
        _icon.sprite = Resources.Load<Sprite>("Chest/" + template.Name);
        _offer = offer;
        _template = template;
        // Both price groups are hidden first, so calling Setup again never leaves an old price
        // visible; a currency other than Soft or Hard keeps both hidden.
        _softGroup.gameObject.SetActive(false);
        _goldGroup.gameObject.SetActive(false);
        switch (offer.Currency)
        {
            case ShopCurrency.Soft:
                _softText.text = offer.Price.ToString(System.Globalization.CultureInfo.InvariantCulture);
                _softGroup.gameObject.SetActive(true);
                break;
            case ShopCurrency.Hard:
                _goldText.text = offer.Price.ToString(System.Globalization.CultureInfo.InvariantCulture);
                _goldGroup.gameObject.SetActive(true);
                break;
        }
    }

    public void OnChestOpen()
    {
        // Without a prior Setup call there is nothing to buy, so the press stops here before any
        // dialog opens.
        if (_offer == null)
        {
            throw new NullReferenceException("No offer");
        }
        Debug.Log("Try buy");
        BuyChest(this);
    }

    public void OnChooseGetGoldFreeButton()
    {
        FindObjectOfType<ChestsShopUI>().OnWantToAddGold(_offer);
    }

    public void BuyChest(ChestShopElementUI chest)
    {
        _messageBox.ShowMessageChest(_template, _offer,OnAcceptBuyRequest);
    }

    private void OnAcceptBuyRequest()
    {
        _shopBehaviour.BuyItemRequest(_offer, OnBuyItemSucces);
    }

    public void OnBuyItemSucces(ShopOffer offer)
    {
        // The transfer manager is looked up at success time, and the transfer is skipped when none
        // exists.
        MainMenuUiTransferManager _transferManager = FindObjectOfType<MainMenuUiTransferManager>();
        if (_transferManager != null)
            _transferManager.TrasnferToOpenChest(_template, MainMenuUiState.UserInterfaceState.PremiumMenu, ChestLimitedType.Limited);
    }

    public ChestTemplate GetChestTemplate()
    {
        return _template;
    }
}
