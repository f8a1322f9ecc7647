/*
 * Rebuilds the chest shop list every time the panel is enabled. Old rows are destroyed first. A
 * chest is kept only if it has an offer and at least one reward the player still lacks. One row is
 * cloned from a hidden template for each kept chest, in ascending price order. Each row then
 * handles its own purchase, and a row's free-gold button calls back into OnWantToAddGold with that
 * chest's offer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class ChestsShopUI : LegionBehaviour
{
    public CustomTabs _tabs;
    public Toggle _goldToggle;
    public RectTransform _chestScroll;
    [SerializeField]
    private ChestShopElementUI _chestItemTemplate;
    /// <summary>
    /// Rows created by GenerateChestItems are held here so the next rebuild can destroy them.
    /// </summary>
    private readonly List<ChestShopElementUI> _chestUiItems = new List<ChestShopElementUI>();

    void Start()
    {
        _chestItemTemplate.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        GenerateChestItems();
    }

    private void DestroyOldChests()
    {

        foreach (var chestShopElementUi in _chestUiItems)
        {
            Destroy(chestShopElementUi.gameObject);
        }
        // Clearing after the loop drops the destroyed rows, so the list holds only rows from the
        // latest rebuild.
        _chestUiItems.Clear();
    }

    private void GenerateChestItems()
    {
        _chestItemTemplate.gameObject.SetActive(false);
        DestroyOldChests();

        var chests = new List<ChestTemplate>();

        foreach (var chest in CoreModel.StaticGameData.ChestTemplates)
        {
            var offer = CoreModel.Shop.GetChestOffer(chest.Value.Id);
            if (offer == null)
            {
                continue;
            }
            // count starts at the number of rewards and drops by one for each reward already
            // owned. A weapon counts only when it is not rented, and other reward types never
            // lower it. Example: 3 rewards, with 2 weapons owned outright and 1 rented, leaves
            // count 1 and the chest is shown. A chest with no rewards starts at 0 and is hidden.
            var count = chest.Value.ItemTemplates.Count;
            foreach (var rewardTemplate in chest.Value.ItemTemplates)
            {
                switch (rewardTemplate.Type)
                {
                    case UserRewardType.UserWeapon:
                        {
                            if (CoreModel.Profile.HaveWeapon(rewardTemplate.Id) && !CoreModel.Profile.GetWeapon(rewardTemplate.Id).IsRented)
                            {
                                count--;
                            }
                        }
                        break;
                    case UserRewardType.CustomizeItem:
                        if (CoreModel.Profile.HavePersonalCustomizeItem(rewardTemplate.Id, PersonalItemType.CUSTOMIZE_ITEM))
                        {
                            count--;
                        }
                        break;
                }
            }
            if (count == 0)
            {
                continue;
            }
            chests.Add(chest.Value);
        }
       

        // Each offer is looked up again by id for the sort; OrderBy is stable, so chests with
        // equal prices keep their enumeration order.
        foreach (var chest in chests.OrderBy(x => CoreModel.Shop.GetChestOffer(x.Id).Price))
        {
            var offer = CoreModel.Shop.GetChestOffer(chest.Id);
            if (offer == null)
            {
                continue;
            }


                // The template is kept inactive, so every clone starts inactive and needs the
                // activation below.
                var g = Instantiate(_chestItemTemplate.gameObject, _chestScroll.transform.position, _chestScroll.transform.rotation) as GameObject;   //Создаём новый экземпляр объекта - оружия прокрутки
                g.transform.SetParent(_chestScroll.transform);       //Устанавливаем объект оружия прокрутки вложенным в элемент прокрутки
                g.transform.localScale = Vector3.one;               //Устанавливаем единичный масштаб для объекта экземпляра оружия прокрутки
                g.gameObject.SetActive(true);                       //Активируем объект экземпляра оружия прокрутки

                var scrollviewItem = g.GetComponent<ChestShopElementUI>();   //Получаем компонент элемента оружия прокрутки
                if (scrollviewItem == null) throw new NullReferenceException("No scrolview item!");              //ВЫбрасываем исключение, если элемент оружия прокрутки не найден

                scrollviewItem.Setup(offer, chest);     //Устанавливаем данные оружия прокрутки

                _chestUiItems.Add(scrollviewItem);               //Добавляем прокручиваемый элемент оружия прокрутки в коллекцию элементов прокрутки
        }
    }

    public void OnWantToAddGold(ShopOffer offer)
    {
        // A null offer opens the gold screen with a target price of 0; unlike the row's success
        // handler, this call expects a transfer manager to exist.
        int priceToBuy = 0;
        if (offer != null)
        {
            priceToBuy = offer.Price;
        }

        MainMenuUiTransferManager _transferManager = FindObjectOfType<MainMenuUiTransferManager>();
        _transferManager.TrasnferToBuyGold(priceToBuy, ShopCurrency.Hard);
    }
}
