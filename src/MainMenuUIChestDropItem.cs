/*
 * Fills one preview tile for a possible chest reward from a ChestItemTemplate: a localized name,
 * an icon, and background and text colours by rarity. Setup uses the same lookups as the reward
 * panel in MainMenuUIChestBonusBehaviour and stores the resulting status, which GetItemStatus
 * returns to callers.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIChestDropItem : LegionBehaviour
{
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Image _background;

    /// <summary>
    /// Status decided by the last Setup call; it is STANDART until then.
    /// </summary>
    private WeaponStatus _itemStatus;


    /// <summary>
    /// Each reward type sets the name, sprite and status; missing data leaves the name empty and
    /// the sprite null. Unlike the reward panel, this builds no amount or duration text.
    /// </summary>
    public void Setup(ChestItemTemplate template)
    {        
        string nameString = string.Empty;
        Sprite sprite = null;
        _itemStatus = WeaponStatus.STANDART;
        switch (template.Type)
        {
            case UserRewardType.Soft:
            case UserRewardType.Hard:
                {
                    bool hard = template.Type == UserRewardType.Hard;
                    nameString = (hard ? ScriptLocalization.Get("Gold", false) : ScriptLocalization.Get("CREDITS", false));
                    sprite = Utilities.GetCurrencyIconAsMoneyCount(template.Count, (ShopCurrency)(hard ? 1 : 0));
                    // For currencies, the status comes from a cast: soft gives status value 0 and
                    // hard gives value 2.
                    _itemStatus = (WeaponStatus)((!hard) ? 0 : 2);
                    break;
                }
            case UserRewardType.Premium:
                {
                    nameString = ScriptLocalization.Get("PREMIUM", false);
                    sprite = Resources.Load<Sprite>("Premium/PremiumIco");
                    _itemStatus = WeaponStatus.PREMIUM;
                    break;
                }
            case UserRewardType.Grenade:
            case UserRewardType.UserWeapon:
            case UserRewardType.RentWeapon:
                {
                    // Without view settings or static data, only the default status remains.
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        WeaponViewSettings viewData = ViewSettings.GetWeaponViewDataById(template.Id);
                        WeaponTemplate wepTemplate = (!CoreModel.StaticGameData.ContainWeapon(template.Id)) ? null : CoreModel.StaticGameData.GetWeapon(template.Id);
                        ShopOffer offer = null;
                        if (wepTemplate != null && wepTemplate.Category == WeaponCategory.Grenade)
                        {
                            offer = CoreModel.Shop.GetGrenaderOffer(wepTemplate.Id);
                        }
                        else
                        {
                            CoreModel.Shop.TryGetWeaponOffer(template.Id, out offer);
                        }
                        if (wepTemplate != null)
                        {
                            nameString = ScriptLocalization.Get("Weapons/WeaponName" + wepTemplate.Name);
                            if (template.Type == UserRewardType.RentWeapon)
                            {
                                // Rented weapons get a red "(Rent)" suffix after the localized
                                // name.
                                nameString = nameString + " <color=red>(" + ScriptLocalization.Get("Rent") + ")</color>";
                            }
                            _itemStatus = wepTemplate.Status;
                            // A LEGENDARY weapon keeps its status. Any other weapon becomes
                            // PREMIUM when sold for Hard currency. A missing offer is logged and
                            // the template status kept.
                            if (_itemStatus != WeaponStatus.LEGENDARY)
                            {
                                if (offer == null)
                                {
                                    Debug.LogError("no offer for weapon: " + wepTemplate.Name);
                                }
                                else if (offer.Currency == ShopCurrency.Hard)
                                {
                                    _itemStatus = WeaponStatus.PREMIUM;
                                }
                            }
                        }
                        if (viewData != null)
                        {
                            sprite = viewData.WeaponShopSprite;
                        }
                    }
                    break;
                }
            case UserRewardType.Item:
                {
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        ItemViewData viewData2 = ViewSettings.GetItemViewDataById(template.Id);
                        ItemTemplate itemTemplate = (!CoreModel.StaticGameData.ContainItem(template.Id)) ? null : CoreModel.StaticGameData.GetItem(template.Id);
                        if (itemTemplate != null)
                        {
                            nameString = ScriptLocalization.Get("Weapons/WeaponName" + itemTemplate.Name);
                        }
                        if (viewData2 != null && viewData2.ViewSettings != null)
                        {
                            sprite = viewData2.ViewSettings.WeaponShopSprite;
                        }
                    }
                    break;
                }
            case UserRewardType.Armor:
                {
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        ArmorViewData viewData3 = ViewSettings.GetArmorViewDataById(template.Id);
                        ArmorTemplate armorTemplate = (!CoreModel.StaticGameData.ContainArmor(template.Id)) ? null : CoreModel.StaticGameData.GetArmorTemplate(template.Id);
                        if (armorTemplate != null)
                        {
                            nameString = ScriptLocalization.Get("Armor/" + armorTemplate.Name);
                        }
                        if (viewData3 != null && viewData3.ViewSettings != null)
                        {
                            sprite = viewData3.ViewSettings.WeaponShopSprite;
                        }
                    }
                    break;
                }
            case UserRewardType.CustomizeItem:
                {
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        PersonalViewData viewData4 = ViewSettings.GetPersonalViewDataById(template.Id);
                        PersonCustomizeTemplate personTemplate = (!CoreModel.StaticGameData.PersonCustomizeTemplates.ContainsKey(template.Id)) ? null : CoreModel.StaticGameData.GetPersonalItem(template.Id);
                        if (viewData4 != null && personTemplate != null)
                        {
                            nameString = ScriptLocalization.Get("Helmet/" + personTemplate.Name);
                        }
                        if (viewData4 != null && viewData4.ViewSettings != null)
                        {
                            sprite = viewData4.ViewSettings.WeaponShopSprite;
                        }
                        // Customize items are always marked premium when view settings and static
                        // data exist.
                        _itemStatus = WeaponStatus.PREMIUM;
                    }
                    break;
                }
            case UserRewardType.Expirience:
                {
                    nameString = ScriptLocalization.Get("ExpiriencesBonusChest", false);
                    sprite = Resources.Load<Sprite>("Expiriences/" + 0);
                    break;
                }
        }
        // LEGENDARY gets a purple background with a pink name, and PREMIUM an orange tint on both.
        // Every other status gets a grey background with a white name.
        switch (_itemStatus)
        {
            case WeaponStatus.LEGENDARY:
                _background.color = new Color(0.8f, 0.4f, 0.8f, 1f);
                _name.color = new Color(1f, 0.6f, 1f);
                break;
            case WeaponStatus.PREMIUM:
                _background.color = new Color(1f, 0.8f, 0.4f);
                _name.color = new Color(1f, 0.8f, 0.4f);
                break;
            default:
                _background.color = new Color(0.6f, 0.6f, 0.6f, 1f);
                _name.color = Color.white;
                break;
        }
        _name.text = nameString;
        _icon.sprite = sprite;
    }

    /// <summary>
    /// Returns the status set by the most recent Setup call.
    /// </summary>
    public WeaponStatus GetItemStatus()
    {
        return _itemStatus;
    }
}
