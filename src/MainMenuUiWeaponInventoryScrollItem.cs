/*
 * Scroll list entry for one equipment kit slot that shows the kit number and the first weapon's
 * shop sprite. A click selects the kit in the inventory scroll view or, when the kit is blocked,
 * offers to buy it through a confirm message box. A successful purchase regenerates the whole
 * inventory list so that the new kit appears.
 */
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class MainMenuUiWeaponInventoryScrollItem : MainMenuUiScrollViewItem
{
    public Image _weaponImage;

    private int _kitProfile;
    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiShopBehaviour _shopBehaviour;
    private MainMenuUiState _uiStateBehaviour;
    private MainMenuUiInventoryScrollView _customizationBehaviour;

    public Sprite _defaultSprite;

    public int KitProfile
    {
        get
        {
            return _kitProfile;
        }

        set
        {
            _kitProfile = value;

            UpdateIcons();
        }
    }

    public ShopOffer ShopOffer { get; set; }

    private bool _isDisabled;

    /// <summary>
    /// Setting the flag also toggles the first child Button's interactable state. Without a Button,
    /// only the flag changes.
    /// </summary>
    public bool IsDisabled
    {
        get
        {
            return _isDisabled;
        }

        set
        {
            _isDisabled = value;

            var button = GetComponentInChildren<Button>();
            if (button == null)
            {
                return;
            }
            button.interactable = !_isDisabled;
        }
    }

    /// <summary>
    /// Scene lookups are cached here, while the shop behaviour must sit on this same GameObject.
    /// </summary>
    private void Awake()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _shopBehaviour = GetComponent<MainMenuUiShopBehaviour>();
        _customizationBehaviour = FindObjectOfType<MainMenuUiInventoryScrollView>();
    }

    private void UpdateIcons()
    {
        // Kit indices are zero-based, so kit 0 is labelled 1 in orange rich text.
        _text.text = (ScriptLocalization.Get("Kit", false) + " <color=orange>" + (_kitProfile + 1) + "</color>");

        Sprite sprite = null;
        if (CoreModel.Profile.HaveKit(_kitProfile))
        {
            var kit = CoreModel.Profile.GetKitAt(_kitProfile);
            // Only the first item is used, because the loop always exits after it. If static data
            // lacks that weapon, no sprite is set.
            foreach (var weapon in kit.GetItems())
            {
                if (!CoreModel.StaticGameData.ContainWeapon(weapon))
                {
                    break;
                }

                sprite = ViewSettings.GetWeaponViewDataById(weapon).WeaponShopSprite;
                break;
            }
        }

        _weaponImage.sprite = sprite;

        // The image is hidden when the kit is missing or has no usable first weapon.
        _weaponImage.gameObject.SetActive(sprite != null);
    }

    void FixedUpdate()
    {
        if (IsDisabled)
        {
            _text.color = Color.gray;
            _lock.color = Color.gray;
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        // A blocked kit must have a ShopOffer, since its Price is read for the prompt. Choosing
        // okay runs OnMessageClickOkay, which sends the purchase request.
        if (IsBlocked)
        {
            _messageBox.ShowMessageBox(
                ScriptLocalization.Get("Warning", false),
                ScriptLocalization.Get("BuyNewKitDesct", false) + " <color=orange>" + Utilities.ConvertToPriceString(ShopOffer.Price) + "</color> " +
                ScriptLocalization.Get("GoldDeclension", false) + "?", MainMenuUiMessageBoxType.MessageChoose, OnMessageClickOkay, true);
        }
        else
        {
            if (_customizationBehaviour == null)
            {
                _customizationBehaviour = FindObjectOfType<MainMenuUiInventoryScrollView>();

            }
            _customizationBehaviour.SelectScrollViewitem(this);

        }
    }

    private void OnMessageClickOkay()
    {
        _shopBehaviour.BuyItemRequest(ShopOffer, OnBuySucces, null);
    }

    public void OnChooseGetGoldFreeButton()
    {
        var tansferManager = FindObjectOfType<MainMenuUiTransferManager>();
        // Without an offer, the transfer asks for 0 gold in Hard currency.
        var neededGold = 0;
        if (ShopOffer != null)
        {
            neededGold = ShopOffer.Price;
        }
        tansferManager.TrasnferToBuyGold(neededGold, ShopCurrency.Hard);
    }

    /// <summary>
    /// Rebuilds the inventory list after the purchase, and throws when no inventory scroll view
    /// exists.
    /// </summary>
    private void OnBuySucces(ShopOffer shopOffer)
    {
        var scrollView = FindObjectOfType<MainMenuUiInventoryScrollView>();

        if (scrollView == null)
        {
            throw new System.NullReferenceException("No scrollview item!");
        }
        scrollView.GenerateScrollView();
    }
}
