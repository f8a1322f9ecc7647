/*
 * Displays one calendar day. Assigning Reward immediately fills the icon, caption text and caption
 * colour from the reward's type, using ViewSettings, CoreModel and localization. Assigning
 * Highlight recolours the background, and OnEnable reapplies that colour whenever the row is
 * re-enabled. MarkAsChecked only reveals the check mark. The UI fields must be wired before Reward
 * is set, because the setter uses them at once.
 */
using UnityEngine;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine.UI;
using System.Globalization;

public class MainMenuUiDailyBonusScrollItem : LegionBehaviour
{
    UserReward _reward;
    /// <summary>
    /// The setter triggers the full visual refresh, so Reward must be assigned after the row is
    /// instantiated and active. The calendar panel assigns it before setting the day text.
    /// </summary>
    public UserReward Reward
    {
        get
        {
            return _reward;
        }
        set
        {
            _reward = value;
            OnRewardLoaded();
        }
    }

    public Image _background;
    public Image _itemImage;
    public Text _dayText;
    public Text _itemName;
    public Text _itemCount;
    public GameObject _checkedGameObject;

    Animator _animator;

    DailyRewardHighlighType _higlight;
    public DailyRewardHighlighType Highlight
    {
        get
        {
            return _higlight;
        }
        set
        {
            _higlight = value;
            OnHighlightChanged();
        }
    }

    void OnEnable()
    {
        OnHighlightChanged();
    }

    /// <summary>
    /// The first switch picks the icon and a status that drives the caption colour. The second
    /// switch builds the count text. A final branch decides whether the caption shows a name, a
    /// rental string or "x count".
    /// </summary>
    void OnRewardLoaded()
    {
        string prefixString = string.Empty;
        string postfix = string.Empty;
        string specPostfix = string.Empty;
        bool itemIcon = false;
        // STANDART is kept for any type the first switch does not change, which gives a white
        // caption.
        WeaponStatus itemSatus = WeaponStatus.STANDART;
        Sprite iconSprite = null;

        switch (Reward.RewardType)
        {
            case UserRewardType.Soft:
                CurrencyView softCurrencyView = ViewSettings.GetCurrencyView(ShopCurrency.Soft);
                iconSprite = softCurrencyView._rewardIcon;
                break;
            case UserRewardType.Hard:
                CurrencyView hardCurrencyView = ViewSettings.GetCurrencyView(ShopCurrency.Hard);
                iconSprite = hardCurrencyView._rewardIcon;
                itemSatus = WeaponStatus.PREMIUM;
                break;
            case UserRewardType.Item:
                ItemViewData itemViewData = ViewSettings.GetItemViewDataById(Reward.Value);
                iconSprite = itemViewData.ViewSettings.WeaponShopSprite;
                break;
            case UserRewardType.Armor:
                ArmorViewData armorViewData = ViewSettings.GetArmorViewDataById(Reward.Value);
                iconSprite = armorViewData.ViewSettings.WeaponShopSprite;
                break;
            case UserRewardType.Premium:
                itemIcon = true;
                iconSprite = Resources.Load<Sprite>("Premium/PremiumIco");
                itemSatus = WeaponStatus.PREMIUM;
                break;
            case UserRewardType.Expirience:
                itemIcon = true;
                iconSprite = Resources.Load<Sprite>("Expiriences/" + 0);
                break;
            case UserRewardType.Grenade:
            case UserRewardType.UserWeapon:
            case UserRewardType.RentWeapon:
                itemIcon = true;
                // Weapon icons are resolved only when ViewSettings, CoreModel and its static data
                // all exist. Otherwise the icon stays null and the status stays STANDART.
                if(ViewSettings != null && CoreModel != null && CoreModel.StaticGameData != null)
                {
                    var viewData = ViewSettings.GetWeaponViewDataById(Reward.Value);
                    WeaponTemplate weaponTemplate = CoreModel.StaticGameData.ContainWeapon(Reward.Value) ? CoreModel.StaticGameData.GetWeapon(Reward.Value) : null;
                    iconSprite = viewData.WeaponShopSprite;

                    ShopOffer offer = null;
                    // Grenades look up their offer by template id. Other weapons try the general
                    // weapon offer, which can leave offer null.
                    if (weaponTemplate != null && weaponTemplate.Category == WeaponCategory.Grenade)
                    {
                        offer = CoreModel.Shop.GetGrenaderOffer(weaponTemplate.Id);
                    }
                    else
                    {
                        CoreModel.Shop.TryGetWeaponOffer(Reward.Value, out offer);
                    }

                    if (weaponTemplate != null)
                    {
                        specPostfix = I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + weaponTemplate.Name);
                        if (Reward.RewardType == UserRewardType.RentWeapon)
                        {
                            specPostfix = specPostfix + "\n <color=red>(" + I2.Loc.ScriptLocalization.Get("Rent") + ")</color>";
                        }

                        // The status starts from the template. Non-legendary weapons bought with
                        // hard currency are then shown as PREMIUM: a STANDART rifle whose offer
                        // costs Hard currency gets the premium colour.
                        itemSatus = weaponTemplate.Status;
                        if (itemSatus != WeaponStatus.LEGENDARY)
                        {
                            if (offer == null)
                            {
                                Debug.LogError("no offer for weapon: " + weaponTemplate.Name);
                            }else if (offer.Currency == ShopCurrency.Hard)
                            {
                                itemSatus = WeaponStatus.PREMIUM;
                            }
                        }
                    }
                }

             
                break;
            case UserRewardType.CustomizeItem:
                var personalViewData = ViewSettings.GetPersonalViewDataById(Reward.Value);
                var personalTemplate = CoreModel.StaticGameData.GetPersonalItem(Reward.Value);
                if (personalViewData != null)
                {
                    // The localized name is built from the template name, and personalTemplate is
                    // read here whenever the view data exists.
                    specPostfix = I2.Loc.ScriptLocalization.Get("Helmet/" + personalTemplate.Name);
                }

                if (personalViewData != null && personalViewData.ViewSettings != null)
                {
                    iconSprite = personalViewData.ViewSettings.WeaponShopSprite;
                }

                itemSatus = WeaponStatus.PREMIUM;
                break;
            case UserRewardType.Chest:
                var chest = CoreModel.StaticGameData.GetChest(Reward.Value);
                specPostfix = I2.Loc.ScriptLocalization.Get(chest.Name);
                iconSprite = Resources.Load<Sprite>("Chest/"+chest.Name);

                // Only GOLD chests get the premium colour; BATTLE and FREE stay standard.
                switch (chest.Type)
                {
                    case ChestType.BATTLE:
                        itemSatus = WeaponStatus.STANDART;
                        break;
                    case ChestType.GOLD:
                        itemSatus = WeaponStatus.PREMIUM;
                        break;
                    case ChestType.FREE:
                        itemSatus = WeaponStatus.STANDART;
                        break;
                }
                break;
        }

        _itemImage.sprite = iconSprite;

        _itemName.gameObject.SetActive(false);

        string countString = string.Empty;
        // Soft and Hard amounts come from Value, cast to int and formatted invariantly. Premium
        // time uses Value and armor time uses Count, both passed to MinutsToShortTimeString. Every
        // other type shows "x" followed by Count.
        switch (Reward.RewardType)
        {
            case UserRewardType.Soft:
            case UserRewardType.Hard:
                int value = (int)Reward.Value;
                countString = value.ToString(CultureInfo.InvariantCulture);
                break;
            case UserRewardType.Premium:
                countString = Utilities.MinutsToShortTimeString(Reward.Value, true);
                break;
            case UserRewardType.Armor:
                countString = Utilities.MinutsToShortTimeString(Reward.Count,true);
                break;
            default:
                prefixString = "<size=18><color=white>x</color></size>";
                countString = Reward.Count.ToString();
                break;
        }

        // Weapons, customize items and chests show their localized name instead of a count.
        // Grenades fall to the last branch and show the x-count text.
        if(Reward.RewardType == UserRewardType.UserWeapon ||
            Reward.RewardType == UserRewardType.CustomizeItem ||
            Reward.RewardType == UserRewardType.Chest)
        {
            _itemCount.text = specPostfix;
        }else if(Reward.RewardType == UserRewardType.RentWeapon)
        {
            _itemCount.text = UiResources.GetRewardPresentationString(Reward, CoreModel, ViewSettings);
        }
        else
        {
            _itemCount.text = prefixString + "<size=24><color=orange>" + countString.ToString() + "</color></size> " + postfix;
        }

        // LEGENDARY and PREMIUM each get their own caption tint; every other status is white.
        switch (itemSatus)
        {
            case WeaponStatus.LEGENDARY:
                _itemCount.color = new Color(1f, 0.6f, 1f);
                break;
            case WeaponStatus.PREMIUM:
                _itemCount.color = new Color(1f, 0.8f, 0.4f);
                break;
            default:
                _itemCount.color = Color.white;
                break;
        }
    }

    // Update Higlight only
    public void OnHighlightChanged()
    {
        Color targetColor = _background.color;
        switch (_higlight)
        {
            case DailyRewardHighlighType.HOLIDAY:
                targetColor = Color.cyan / 2;
                break;
            case DailyRewardHighlighType.HIGHLIGHT:
                targetColor = new Color(1f, 0.68f, 0f);

                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }

                if (_animator != null)
                {
                    _animator.SetBool("Highlight", true);
                }

                break;
        }

        _background.color = targetColor;
    }

    public void MarkAsChecked()
    {
        _checkedGameObject.gameObject.SetActive(true);
    }
}
