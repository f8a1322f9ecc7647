/*
 * A main-menu message box window. SetupMessage fills the header, message and OK label and stores
 * the yes/no callbacks. The optional Setup methods fill the item title and image from a money
 * amount, an item, a chest or a reward, and SetupCheckbox adds a toggle with callbacks that take a
 * bool. OnCallOkay and OnCallClose run whichever callbacks are set, then hand closing to the
 * MainMenuUiMessageBox found in Start, and the Escape key and outside clicks also lead to
 * OnCallClose. SetupMessage hides the checkbox and clears its callbacks, so SetupCheckbox must be
 * called after it.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;

using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiMessageBoxWindow : LegionBehaviour
{
    #region Setup

    /// <summary>
    /// Looked up in Start and may stay null; OnCallOkay checks it before playing the accept sound.
    /// </summary>
    private PW_AudioSys _audioSystem;
    /// <summary>
    /// Required: Start throws without it, and DisableMenu calls it to close the window.
    /// </summary>
    private MainMenuUiMessageBox _messageBox;

    /// <summary>
    /// Only MessageChests makes OnCallMissClick close the window; other types ignore outside
    /// clicks.
    /// </summary>
    public MainMenuUiMessageBoxType MessageWindowType;

    public Text HeaderText;
    public Text MessageText;
    public Text OkButtonText;

    public Text ItemTitle;
    public Image ItemImage;

    /// <summary>
    /// Its active state also decides whether Escape closes the window in Update.
    /// </summary>
    public Button _exitButton;

    /// <summary>
    /// Run by OnCallOkay and then cleared together with the "no" callback, so it fires at most once
    /// per setup.
    /// </summary>
    public System.Action OnButtonMessageAction;
    public System.Action OnButtonMessageActionNo;

    /// <summary>
    /// These get the toggle state at the moment of the click, or false when no toggle is assigned.
    /// </summary>
    public System.Action<bool> OnButtonMessageActionWithCheckbox;
    public System.Action<bool> OnButtonMessageActionNoWithCheckbox;
    
    #endregion

    public Sprite GoldSprite;
    public Sprite SilverSprite;

    public AudioClip _acceptSound;

    /// <summary>
    /// Hidden by SetupMessage and shown by SetupCheckbox.
    /// </summary>
    [SerializeField] private GameObject _checkboxPanel;
    [SerializeField] private Toggle _checkbox;
    [SerializeField] private Text _checkboxLabel;

    public void Start()
    {
        _audioSystem = FindObjectOfType<PW_AudioSys>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();

        if (_messageBox == null)
        {
            // Stops the window from working without a controller; DisableMenu would otherwise fail
            // later.
            throw new System.NullReferenceException("message box controller is empty");
        }
    }

    /// <summary>
    /// Resets the window for a new message, so one window object can be reused for successive
    /// messages.
    /// </summary>
    public void SetupMessage(string header, string message, System.Action onButtonMessage, System.Action onButtonMessageNo, bool showExitButton, string buttonName)
    {
        if (_checkboxPanel != null)
        {
            _checkboxPanel.SetActive(false);
        }
        
        HeaderText.text = header;
        MessageText.text = message;

        if (_exitButton != null)
        {
            _exitButton.gameObject.SetActive(showExitButton);
        }

        // An empty buttonName keeps the label from the previous message.
        if (buttonName != string.Empty)
        {
            OkButtonText.text = buttonName;
        }

        // Replaces earlier callbacks; the checkbox ones are cleared with their hidden panel, so a
        // checkbox callback left from a previous window can't fire on this one.
        OnButtonMessageAction = onButtonMessage;
        OnButtonMessageActionNo = onButtonMessageNo;
        OnButtonMessageActionWithCheckbox = null;
        OnButtonMessageActionNoWithCheckbox = null;

        // Set Typewrite on message text
        var typewriteEffect = MessageText.GetComponent<UiTypewriteEffect>();

        // The typewriter effect is optional and restarts for each new message.
        if (typewriteEffect != null)
        {
            typewriteEffect.StartEffect();
        }
    }

    /// <summary>
    /// The icon comes from Utilities.GetCurrencyIconAsMoneyCount, which is given both the amount
    /// and the currency; for example, amount 500 shows the text "500". Each target is set only if
    /// it is assigned.
    /// </summary>
    public void SetupMoney(int amount, CaltaTix.Legion.Dom.ShopCurrency currency)
    {
        if (ItemTitle != null)
        {
            ItemTitle.text = amount.ToString();
        }

        if (ItemImage != null)
        {
            ItemImage.sprite = Utilities.GetCurrencyIconAsMoneyCount(amount, currency);
        }
    }

    /// <summary>
    /// Expects a non-null item: the display name and shop icon are read without a check.
    /// </summary>
    public void SetupItem(CaltaTix.Legion.Dom.IItem item)
    {
        if (ItemTitle != null)
        {
            ItemTitle.text = item.GetDisplayName();
        }

        if (ItemImage != null)
        {
            ItemImage.sprite = item.GetShopIcon();
        }
    }

    /// <summary>
    /// The chest Name is both the localization key and the sprite path suffix: Name "X" loads
    /// "Chest/X" from Resources, and a missing sprite gives a null image.
    /// </summary>
    public void SetupChest(CaltaTix.Legion.Dom.ChestTemplate item)
    {
        var title = I2.Loc.ScriptLocalization.Get(item.Name);
        var icon = Resources.Load<Sprite>("Chest/" + item.Name);

        if (ItemTitle != null)
        {
            ItemTitle.text = title;
        }

        if (ItemImage != null)
        {
            ItemImage.sprite = icon;
        }
    }

    /// <summary>
    /// Chooses a name and sprite by reward type, with reward.Value used as the id for every lookup.
    /// Unmatched types, or failed guards, leave an empty name and a null sprite, and these still
    /// overwrite the title and image below.
    /// </summary>
    public void SetupItem(CaltaTix.Legion.Dom.UserReward reward)
    {
        string itemName = string.Empty;
        Sprite itemSprite = null;

        switch (reward.RewardType)
        {
            case CaltaTix.Legion.Dom.UserRewardType.Premium:
                itemName = I2.Loc.ScriptLocalization.Get("PREMIUM");
                itemSprite = Resources.Load<Sprite>("Premium/PremiumIco");
                break;

            case CaltaTix.Legion.Dom.UserRewardType.Grenade:
            case CaltaTix.Legion.Dom.UserRewardType.UserWeapon:
            case CaltaTix.Legion.Dom.UserRewardType.RentWeapon:
                // If ViewSettings, CoreModel or StaticGameData is missing, the weapon stays
                // unnamed and without a sprite.
                if (ViewSettings != null && CoreModel != null && CoreModel.StaticGameData != null)
                {
                    var viewData = ViewSettings.GetWeaponViewDataById(reward.Value);
                    var weapon = CoreModel.StaticGameData.ContainWeapon(reward.Value) ? CoreModel.StaticGameData.GetWeapon(reward.Value) : null;

                    itemSprite = viewData.WeaponShopSprite;

                    CaltaTix.Legion.Dom.ShopOffer offer = null;

                    if (weapon != null && weapon.Category == WeaponCategory.Grenade)
                    {
                        offer = CoreModel.Shop.GetGrenaderOffer(weapon.Id);
                    }
                    else
                    {
                        CoreModel.Shop.TryGetWeaponOffer(reward.Value, out offer);
                    }

                    if (weapon != null)
                    {
                        // The key is built from the weapon name; for example, Name "AK" gives
                        // "Weapons/WeaponNameAK". Rent rewards append the localized "Rent" in red
                        // rich text.
                        itemName = I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + weapon.Name);

                        if (reward.RewardType == CaltaTix.Legion.Dom.UserRewardType.RentWeapon)
                        {
                            itemName += " <color=red>" + I2.Loc.ScriptLocalization.Get("Rent") + "</color>";
                        }
                    }
                }
                break;

            case CaltaTix.Legion.Dom.UserRewardType.Item:
                if (ViewSettings != null && CoreModel != null && CoreModel.StaticGameData != null)
                {
                    var viewData = ViewSettings.GetItemViewDataById(reward.Value);
                    var item = CoreModel.StaticGameData.ContainItem(reward.Value) ? CoreModel.StaticGameData.GetItem(reward.Value) : null;

                    if(item != null)
                    {
                        // Items use the same "Weapons/WeaponName" key prefix as weapons.
                        itemName = I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + item.Name);
                    }

                    if (viewData != null && viewData.ViewSettings != null)
                    {
                        itemSprite = viewData.ViewSettings.WeaponShopSprite;
                    }
                }
                break;

            case CaltaTix.Legion.Dom.UserRewardType.Armor:
                if (ViewSettings != null && CoreModel != null && CoreModel.StaticGameData != null)
                {
                    var viewData = ViewSettings.GetArmorViewDataById(reward.Value);
                    var item = CoreModel.StaticGameData.ContainArmor(reward.Value) ? CoreModel.StaticGameData.GetArmorTemplate(reward.Value) : null;

                    if (item != null)
                    {
                        // Armor names use the "Armor/" key prefix.
                        itemName = I2.Loc.ScriptLocalization.Get("Armor/" + item.Name);
                    }

                    if (viewData != null && viewData.ViewSettings != null)
                    {
                        itemSprite = viewData.ViewSettings.WeaponShopSprite;
                    }
                }
                break;
            case CaltaTix.Legion.Dom.UserRewardType.CustomizeItem:
                
                var viewDataCustmize = ViewSettings.GetPersonalViewDataById(reward.Value);
                var customizeItem = CoreModel.StaticGameData.GetPersonalItem(reward.Value);

                if (viewDataCustmize != null)
                {
                    // The name is shown only when view data exists, using the "Helmet/" key
                    // prefix.
                    itemName = I2.Loc.ScriptLocalization.Get("Helmet/" + customizeItem.Name);
                }

                if (viewDataCustmize != null && viewDataCustmize.ViewSettings != null)
                {
                    itemSprite = viewDataCustmize.ViewSettings.WeaponShopSprite;
                }

                break;

            case CaltaTix.Legion.Dom.UserRewardType.Chest:
                var chestTempl = CoreModel.StaticGameData.GetChest(reward.Value);

                itemName = I2.Loc.ScriptLocalization.Get(chestTempl.Name);
                // Uses the same "Chest/" + Name sprite path as SetupChest.
                itemSprite = Resources.Load<Sprite>("Chest/" + chestTempl.Name);

                break;
            default:
                break;
        }

        // Applied even when no lookup matched, so the previous item's title and image are always
        // replaced.
        if (ItemTitle != null)
        {
            ItemTitle.text = itemName;
        }

        if (ItemImage != null)
        {
            ItemImage.sprite = itemSprite;
        }
    }

    /// <summary>
    /// Must come after SetupMessage, which hides this panel and clears these callbacks. The panel,
    /// toggle and label are used without checks, so they must be assigned.
    /// </summary>
    public void SetupCheckbox(bool defaultValue, string label, System.Action<bool> onButtonMessage, System.Action<bool> onButtonMessageNo)
    {
        _checkboxPanel.SetActive(true);
        _checkbox.isOn = defaultValue;
        _checkboxLabel.text = label;
        OnButtonMessageActionWithCheckbox = onButtonMessage;
        OnButtonMessageActionNoWithCheckbox = onButtonMessageNo;
    }

    /// <summary>
    /// The plain and checkbox "no" callbacks are independent and both run if both are set. A plain
    /// pair is cleared only when its "no" callback exists, and the window always closes afterwards.
    /// </summary>
    public void OnCallClose()
    {
        if (OnButtonMessageActionNo != null)
        {
            OnButtonMessageActionNo();

            OnButtonMessageAction = null;
            OnButtonMessageActionNo = null;
        }

        if (OnButtonMessageActionNoWithCheckbox != null)
        {
            OnButtonMessageActionNoWithCheckbox(_checkbox != null ? _checkbox.isOn : false);

            OnButtonMessageActionNoWithCheckbox = null;
            OnButtonMessageActionWithCheckbox = null;
        }


        DisableMenu();
    }

    /// <summary>
    /// Mirrors OnCallClose for the "yes" side. Only this path plays the accept sound.
    /// </summary>
    public void OnCallOkay()
    {
        if (OnButtonMessageAction != null)
        {
            OnButtonMessageAction();

            OnButtonMessageAction = null;
            OnButtonMessageActionNo = null;
        }

        if (OnButtonMessageActionWithCheckbox != null)
        {
            OnButtonMessageActionWithCheckbox(_checkbox != null ? _checkbox.isOn : false);

            OnButtonMessageActionNoWithCheckbox = null;
            OnButtonMessageActionWithCheckbox = null;
        }

        if (_acceptSound != null && _audioSystem != null)
        {
            // Plays at the audio system's own transform.
            _audioSystem.Play(_acceptSound, _audioSystem.transform);
        }

        DisableMenu();
    }

    /// <summary>
    /// The window does not hide itself; the controller decides how it closes.
    /// </summary>
    public void DisableMenu()
    {
        this._messageBox.OnMessageBoxClose();
    }

    public void OnCallMissClick()
    {
        switch (MessageWindowType)
        {
            case MainMenuUiMessageBoxType.MessageChests:

                OnCallClose();

                break;
        }
    }

    /// <summary>
    /// Escape works as Close only while the exit button is shown, so a message set up with
    /// showExitButton false cannot be dismissed with Escape.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && _exitButton != null && _exitButton.gameObject.activeSelf)
        {
            OnCallClose();
        }
    }
}
