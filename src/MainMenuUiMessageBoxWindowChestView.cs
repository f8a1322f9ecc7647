/*
 * A chest detail view. Setup stores the chest and its shop offer, then fills the header, icon,
 * maximum reward count, drop-chance label and price. It then rebuilds one drop-item row per chest
 * item template under the scroll area. Last, it writes a summary of the distinct item statuses
 * found in those rows. GenerateItemList must run before SearchAndSaveItemTypes, because the
 * summary reads the rows it creates.
 */
using System.Collections.Generic;

using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;

using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiMessageBoxWindowChestView : LegionBehaviour
{
    public Text _headerText;
    public Text _headerCountText;
    public Image _chestIcon;
    public Text _messageItemTypesText;
    public Text _messageChangeDropTypeText;
    public Text _priceText;
    public Image _currencyImage;
    public RectTransform _chestScroll;
    public MainMenuUIChestDropItem _chestItemTemplate;

    /// <summary>
    /// Set in Setup and read by GenerateItemList for its item templates.
    /// </summary>
    private ChestTemplate _chest;
    private ShopOffer _offer;

    /// <summary>
    /// The rows made by the last rebuild; they are destroyed and the list is emptied on each
    /// rebuild, so repeated Setup calls do not stack rows.
    /// </summary>
    private readonly List<MainMenuUIChestDropItem> _chestUiItems = new List<MainMenuUIChestDropItem>();

    public void Setup(ChestTemplate template, ShopOffer offer)
    {
        _chest = template;
        _offer = offer;

        _headerText.text = I2.Loc.ScriptLocalization.Get(template.Name);
        _chestIcon.sprite = Resources.Load<Sprite>("Chest/" + template.Name);
        // For example, OpenCountMax 5 appends "<size=40><color=orange> 5</color></size>" to the
        // localized label.
        _headerCountText.text = I2.Loc.ScriptLocalization.Get("ChestRewardCounts") + "<size=40><color=orange> " + template.OpenCountMax + "</color></size>";

        var dropType = string.Empty;

        // Best is shown uncoloured, the other rates are wrapped in a colour tag, and an unmatched
        // rate leaves the text empty.
        switch (template.DropRate)
        {
            case DropRate.Best:
                dropType = I2.Loc.ScriptLocalization.Get("ChestDropChanceBest");
                break;
            case DropRate.High:
                dropType = "<color=magenta>" + I2.Loc.ScriptLocalization.Get("ChestDropChanceHigh") + "</color>";
                break;
            case DropRate.Medium:
                dropType = "<color=orange>" + I2.Loc.ScriptLocalization.Get("ChestDropChanceMedium") + "</color>";
                break;
            case DropRate.Low:
                dropType = "<color=grey>" + I2.Loc.ScriptLocalization.Get("ChestDropChanceLow") + "</color>";
                break;
            default:
                break;
        }

        _messageChangeDropTypeText.text = dropType;

        // The currency view supplies both the icon and the price text colour.
        var currencyView = ViewSettings.GetCurrencyView(_offer.Currency);
        
        _currencyImage.sprite = currencyView._icon;
        _priceText.color = currencyView._color;
        _priceText.text = Utilities.ConvertToPriceString(offer.Price);

        GenerateItemList();
        SearchAndSaveItemTypes();
    }

    private void DestroyOldChests()
    {
        foreach (var uiItem in _chestUiItems)
        {
            Destroy(uiItem.gameObject);
        }

        // Destroy takes effect at the end of the frame, but the list is emptied right away, so new
        // rows are added to an empty list.
        _chestUiItems.Clear();
    }

    private void GenerateItemList()
    {
        // Hides the template so that only the active clones appear as rows.
        _chestItemTemplate.gameObject.SetActive(false);

        DestroyOldChests();

        foreach (ChestItemTemplate item in _chest.ItemTemplates)
        {
            GameObject itemRaw = (GameObject)Instantiate(_chestItemTemplate.gameObject, _chestScroll.transform.position, _chestScroll.transform.rotation);

            itemRaw.transform.SetParent(_chestScroll.transform);
            // Resets the scale because SetParent keeps the world scale by default, which can leave
            // the clone scaled wrongly under the scroll area.
            itemRaw.transform.localScale = Vector3.one;
            itemRaw.gameObject.SetActive(true);

            var uiItem = itemRaw.GetComponent<MainMenuUIChestDropItem>();

            if (uiItem == null)
            {
                // Throws if the template prefab lacks a MainMenuUIChestDropItem component.
                throw new System.NullReferenceException("No scrolview item!");
            }

            uiItem.Setup(item);

            _chestUiItems.Add(uiItem);
        }
    }

    /// <summary>
    /// Collects each status once, in the order first seen, then joins them into one line.
    /// </summary>
    private void SearchAndSaveItemTypes()
    {
        var statuses = new List<WeaponStatus>();

        foreach(var item in _chestUiItems)
        {
            if(item == null)
            {
                continue;
            }

            var itemStatus = item.GetItemStatus();

            var isContains = true;

            foreach(var status in statuses)
            {
                if(status == itemStatus)
                {
                    isContains = false;
                }
            }

            if (isContains)
            {
                statuses.Add(itemStatus);
            }
        }

        var messageString = string.Empty;

        for (int i = 0; i < statuses.Count; i++)
        {
            var status = statuses[i];

            // The first entry gets no separator and later entries get ", ". The entry at index 3
            // also gets none. Trace: [LEGENDARY, PREMIUM] builds "L" and then "L, P".
            messageString += (i == 3 ? string.Empty : statuses.Count > 1 ? string.IsNullOrEmpty(messageString) ? string.Empty : ", " : string.Empty) + GetStringByItemStatus(status);
        }

        _messageItemTypesText.text = messageString;
    }

    /// <summary>
    /// A status not listed here returns an empty string, so it adds nothing to the summary.
    /// </summary>
    private string GetStringByItemStatus(WeaponStatus status)
    {
        var stringStatus = string.Empty;

        switch (status)
        {
            case WeaponStatus.LEGENDARY:
                stringStatus = "<color=magenta>" + I2.Loc.ScriptLocalization.Get("LEGENDARYSTATUS") + "</color>";
                break;
            case WeaponStatus.PREMIUM:
                stringStatus = "<color=orange>" + I2.Loc.ScriptLocalization.Get("PREMIUM") + "</color>";
                break;
            case WeaponStatus.STANDART:
                stringStatus = "<color=grey>" + I2.Loc.ScriptLocalization.Get("StandartStatusItem") + "</color>";

                break;
        }

        return stringStatus;
    }
}
