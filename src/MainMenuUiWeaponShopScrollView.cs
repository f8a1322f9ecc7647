using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop list for the slot currently selected in MainMenuUiWeaponShopBehaviour; builds rows, tracks
/// the selected row and marks equipped items.
/// </summary>
public class MainMenuUiWeaponShopScrollView : MainMenuUiScrollViewBehaviour
{
    #region Fields
    //-----Компоненты-----
    private IItemProvider _provider;
    private MainMenuUiWeaponShopBehaviour _shopBehaviour;

    private MainMenuUiWeaponShopBehaviour ShopBehaviour
    {
        get
        {
            if (_shopBehaviour == null)
            {
                _shopBehaviour = gameObject.GetComponent<MainMenuUiWeaponShopBehaviour>(); //Получаем контроллер поведения магазина оружия
            }
            return _shopBehaviour;
        }
    }
    
    private WeaponCustomizationController _weaponCustomization;

    private WeaponCustomizationController WeaponCustomization
    {
        get
        {
            if (_weaponCustomization == null)
            {
                _weaponCustomization = FindObjectOfType<WeaponCustomizationController>();
            }
            return _weaponCustomization;
        }
    }
    #endregion
    #region Core methods
    protected override void OnScrollViewChangeItem(MainMenuUiScrollViewItem selectedItem)
    {
        base.OnScrollViewChangeItem(selectedItem); //Вызываем обработчик изменения элемента прокрутки без изменений
        WeaponCustomization.SetWeaponCustomization(selectedItem.GetComponent<MainMenuUiWeaponShopScrollItem>().Item);     //Устанавливаем кастомизацию оружия
    }

    public void ScrollViewSelectItem(MainMenuUiWeaponShopScrollItem item, bool deselectAll = true)  //Выбрать элемент прокрутки для отображения
    {
        if (deselectAll)                                                //Если требуется снять метку выборки со всех элементов отображения
        {
            DeselectScrollViewItems();                                  //Снимаем метку выборки со всех элементов отображения
        }

        int i = 0;                                                      //Объявляем проходной счетчик
        foreach (var scrollViewItemsEntry in _scrollViewItems)          //Бежим по всем элементам отображения
        {
            var scrollItem = (MainMenuUiWeaponShopScrollItem)scrollViewItemsEntry;
            // A row is recorded as selected only when it is the given item and its slot matches
            // the currently selected slot; otherwise nothing is recorded.
            if (item == scrollItem && item.Item.GetSlot() == ShopBehaviour.GetSelectedWeaponSlot()) //Если данный элемент отображения соответствует рассматриваемому элементу, и срез оружия по нему соответствует текущему срезу
            {
                SelectedWeaponShopScrollItem = scrollViewItemsEntry;        //Устанавливаем текущий элемент как выбранный в отображении
                _indexSelectedWeaponShopScrollItem = i;                     //Устанавливаем текущий индекс элемента отображения как индекс выбранного элемента отображения
                break;
            }

            i++;                                                    //Инкрементируем счетчик            
        }        
    }
    
    public void UpdateScrollToSelected()    //Обновить текущий элемент как выбранный элемент прокрутки
    {
        // Index 0 of 10 gives 0 and position 1 (top); index 5 gives 0.5. An empty list divides by
        // zero and yields NaN.
        float dist = (float)_indexSelectedWeaponShopScrollItem / (float)_scrollViewItems.Count;             //Получаем соотношение доли индекса выбранного оружия прокрутки к числу элементов оружия в прокрутке
        _scrollRect.verticalNormalizedPosition = 1f - dist;         //Устанавливаем позицию прокрутки в соответствии с расчетной
    }

    protected void DeselectScrollViewItems()    //Снять метку выборки со всех элементов прокрутки
    {
        foreach (var scrollViewItem in _scrollViewItems)    //Бежим по всем элементам прокрутки
        {
            scrollViewItem.IsSelected = false;              //Снимаем метку выделения
        }
    }
    #endregion
    #region Utils
    /// <summary>
    /// Returns null for slots with no matching shop lookup; callers treat null as "not on sale".
    /// </summary>
    public ShopOffer GetOffet(IItem item)   //Получить предложение оружия по умолчанию
    {
        switch (item.GetSlot())     //В зависимости от среза оружия заданного элемента отображения
        {
            case WeaponSlot.Primary:    //В случае основного оружия
            case WeaponSlot.Secondary:  //В случае дополнительного оружия
            case WeaponSlot.Melee:      //В случае оружия ближнего боя
                return CoreModel.Shop.GetWeaponOffer(item.GetId());  //Возвращаем предложение при покупке оружия из магазина по идентификатору оружия элемента отображения
            case WeaponSlot.Throwable:  //В случае оружия метания
                return CoreModel.Shop.GetGrenaderOffer(item.GetId());    //Возвращаем предложение при покупке оружия из магазина по идентификатору оружия элемента отображения
            case WeaponSlot.Medkit:     //В случае расходного предмета
                return CoreModel.Shop.GetItemOffer(item.GetId());    //Возвращаем предложение при покупке оружия из магазина по идентификатору оружия элемента отображения
            case WeaponSlot.Armor:      //В случае брони
                return CoreModel.Shop.GetArmorOffer(item.GetId());    //Возвращаем предложение при покупке оружия из магазина по идентификатору оружия элемента отображения
            case WeaponSlot.Helmet:        //В случае от кастомизации внешности
                return CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId());    //Возвращаем предложение при покупке оружия из магазина по идентификатору оружия элемента отображения
            default:                    //В случае любого другого среза оружия
                return null;            //Возвращаем нулевое значение
        }
    }
    #endregion


    public override void GenerateScrollView()   //Создать список прокрутки по умолчанию
    {
        base.GenerateScrollView();

        // Everything below queries CoreModel.Shop, so a missing shop fails fast here.
        if (CoreModel.Shop == null) throw new System.NullReferenceException("Shop value is null");
        var currentSlot = ShopBehaviour.GetSelectedWeaponSlot();
        // Check which slots shall be supported
        switch (currentSlot)
        {
            case WeaponSlot.Throwable:
                // Throwable, Primary, Secondary and Melee share the weapon provider; any other
                // slot than the listed ones throws.
                _provider = new WeaponIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings,currentSlot);
                break;
            case WeaponSlot.Medkit:
                _provider = new ItemIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings, currentSlot);
                break;
            case WeaponSlot.Armor:
                _provider = new ArmorIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings, currentSlot);
                break;
            case WeaponSlot.Primary: 
                _provider = new WeaponIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings, currentSlot);
                break;
            case WeaponSlot.Secondary:  
                _provider = new WeaponIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings, currentSlot);
                break;
            case WeaponSlot.Melee:
                _provider = new WeaponIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings, currentSlot);
                break;
            case WeaponSlot.Helmet:
                _provider = new HelmetIItemProvider(CoreModel.StaticGameData, CoreModel, ViewSettings, currentSlot);
                break;
            default:
                throw new System.InvalidOperationException("Slot not supported: " + ShopBehaviour.GetSelectedWeaponSlot());
        }

        var items = _provider.Items;
        // Order: highest level first, then inventory priority, then currency, then price, all
        // descending.
        var itemsSorted = items
            .OrderByDescending(item => item.GetLevel())
            .ThenByDescending(item => item.GetInvetoryOrderPriority())
            .ThenByDescending(item =>
            {
                if (currentSlot == WeaponSlot.Helmet)
                {
                    // Helmets without an offer sort as Soft currency and price 0.
                    return CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId()) != null ? CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId()).Currency : ShopCurrency.Soft;
                }
                if (currentSlot == WeaponSlot.Armor)
                {
                    // Armor assumes every armor item has an offer; a missing one throws inside the
                    // sort.
                    return CoreModel.Shop.GetArmorOffer(item.GetId()).Currency;
                }
                if (item.GetWeaponTemplate() != null &&
                    item.GetWeaponTemplate().Category == WeaponCategory.Grenade)
                {
                    var offer = CoreModel.Shop.GetGrenaderOffer(item.GetId());
                    if (offer != null)
                    {
                        return offer.Currency;
                    }
                }
                // Grenades with no grenade offer fall through to the regular weapon offer lookup.
                return CoreModel.Shop.GetWeaponOffer(item.GetId()) != null ? CoreModel.Shop.GetWeaponOffer(item.GetId()).Currency : ShopCurrency.Soft;
            })
            .ThenByDescending(item =>
            {
                if (currentSlot == WeaponSlot.Helmet)
                {
                    return CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId()) != null ? CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId()).Price : 0;
                }
                if (currentSlot == WeaponSlot.Armor)
                {
                    return CoreModel.Shop.GetArmorOffer(item.GetId()).Price;
                }
                if (item.GetWeaponTemplate() != null &&
                    item.GetWeaponTemplate().Category == WeaponCategory.Grenade)
                {
                    var offer = CoreModel.Shop.GetGrenaderOffer(item.GetId());
                    if (offer != null)
                    {
                        return offer.Price;
                    }
                }
                return CoreModel.Shop.GetWeaponOffer(item.GetId()) != null ? CoreModel.Shop.GetWeaponOffer(item.GetId()).Price : 0;
            }).ToList();



        if (currentSlot == WeaponSlot.Helmet)        //Добавляем дополнительный изначальный элемент в зависимости от среза вида оружия в список элементов вида, если выбранный срез - от кастомизации внешности
        {
            // Default helmet and armor entries are appended after sorting so they always end the
            // list.
            itemsSorted.Insert(itemsSorted.Count, EmptyItem.DefaultHelmet);
        }

        if (currentSlot == WeaponSlot.Armor)        //Добавляем дополнительный изначальный элемент в зависимости от среза вида оружия в список элементов вида, если выбранный срез - брони
        {
            itemsSorted.Insert(itemsSorted.Count, EmptyItem.DefaultArmor);
        }

        foreach (var item in itemsSorted)   //Бежим по всем элементам оружия
        {
            var weaponId = item.GetId();     //Получаем идентификатор оружия для элемента отображения
            var offer = GetOffet(item);  //Получаем предложение при покупке оружия из магазина по идентификатору оружия
            bool have;


            if (currentSlot == WeaponSlot.Helmet)    //Если срез - от кастомизации внешности
            {
                have = CoreModel.Profile.HavePersonalCustomizeItem(item.GetInventoryId(), PersonalItemType.CUSTOMIZE_ITEM);     //Определяем наличие индивидуального настраиваемого элемента в профиле
            }
            else if (currentSlot == WeaponSlot.Armor)   //Если срез - брони
            {
                have = CoreModel.Profile.HaveArmor(weaponId); // weaponId - itemId (weapon == armor)
            }
            else
            {
                have = CoreModel.Profile.HaveWeapon(weaponId);       //Определяем наличие оружия в профиле по идентификатору оружия
            }

            bool show = true;

            // Default entries count as owned and are always shown even without an offer.
            if (item == EmptyItem.DefaultHelmet || item == EmptyItem.DefaultArmor)  //Если элемент - дополнительный изначальный для элементов от кастомизации внешности
            {
                have = true;                                            //Отмечаем наличие элемента

            }
            else
            {
                // Items not on sale are listed only if the player already owns them.
                if (offer == null)                              //В случае, если предложение при покупке оружия из магазина по идентификатору оружия - нулевое значение
                {
                    show = have;                                //Устанавливаем метку отображения по наличию оружия в профиле
                }
            }

            if (!show)                 //Если отсутствует метка отображения
            {
                continue;             //Переходим к следующей итерации цикла, пропуская все последующие инструкции
            }

            var weaponSlot = ShopBehaviour.GetSelectedWeaponSlot();       //Получаем срез отображения вида для выбранного в виде магазине оружия

            // Rows whose own slot differs from the selected slot are skipped even if the provider
            // returned them.
            if (item.GetSlot() != weaponSlot) //Если срез отображения вида для тренировки не равен срезу вида элемента
            {
                continue;               //Переходим к следующей итерации цикла, пропуская всё последующее
            }

            // Editor-only items are hidden in builds but shown in the editor, where the row labels
            // them "Disabled".
            if (!Application.isEditor && item.IsOnlyInEditor())    //Если элемент доступен только в окружении разработчика
            {
                continue;               //Переходим к следующей итерации цикла, пропуская всё последующее
            }

            var g = Instantiate(_scrollViewItem.gameObject, _scrollView.transform.position, _scrollView.transform.rotation) as GameObject;   //Создаём новый экземпляр объекта - оружия прокрутки
            g.transform.SetParent(_scrollView.transform);       //Устанавливаем объект оружия прокрутки вложенным в элемент прокрутки
            g.transform.localScale = Vector3.one;               //Устанавливаем единичный масштаб для объекта экземпляра оружия прокрутки
            g.gameObject.SetActive(true);                       //Активируем объект экземпляра оружия прокрутки

            var scrollviewItem = g.GetComponent<MainMenuUiWeaponShopScrollItem>();   //Получаем компонент элемента оружия прокрутки
            if (scrollviewItem == null) throw new System.NullReferenceException("No scrolview item!");              //ВЫбрасываем исключение, если элемент оружия прокрутки не найден
            
            int level = item.GetLevel();
            // SetData runs before IsUnknown and IsBlocked are assigned, so the row's flags are set
            // after its text and icon.
            scrollviewItem.SetData(item, offer);     //Устанавливаем данные оружия прокрутки
            // Unknown requires both a level above the player's and not owning the item.
            scrollviewItem.IsUnknown = (level > CoreModel.Profile.Level && !have);
            scrollviewItem.IsBlocked = !have;

            CurrencyView currencyView = null;
            if (offer != null)
            {
                currencyView = ViewSettings.GetCurrencyView(offer.Currency);
            }

            scrollviewItem.Status = item.GetStatus();
            if (scrollviewItem.Status == WeaponStatus.NONE)
            {
                // An item without its own status becomes LEGENDARY when it has no offer or is sold
                // for Hard currency, except for the default helmet and armor.
                scrollviewItem.Status = (currencyView == null || currencyView._currency == ShopCurrency.Hard) && item != EmptyItem.DefaultHelmet && item != EmptyItem.DefaultArmor ? WeaponStatus.LEGENDARY : scrollviewItem.Status; //Устанавливаем статус виджета в созависимости от выбранного вида оружия
            }

            scrollviewItem.RankIcon.sprite = Utilities.GetRankIco(level);
            scrollviewItem.RankText.text = level.ToString();           //Отображаем текущий уровень в качестве ранга

            _scrollViewItems.Add(scrollviewItem);               //Добавляем прокручиваемый элемент оружия прокрутки в коллекцию элементов прокрутки
        }
        // Selection and equipped marks must be refreshed after all rows exist, since both loop
        // over _scrollViewItems.
        UpdateSelectedItem();   //Обновляем текущий выбранный элемент
        UpdateEqipedItems();
    }

    public void UpdateEqipedItems() //Обновить выделение выбранного элемента
    {
        var weaponSlot = ShopBehaviour.GetSelectedWeaponSlot();     //Получаем срез вида оружия
        var kitId = ShopBehaviour.GetSelectedKitTemplateFilter();   //Получаем выбранный фильтр шаблонов кит
        foreach (var scrollViewitem in _scrollViewItems)  //Бежим по всем элементам прокрутки
        {
            var item = scrollViewitem.GetComponent<MainMenuUiWeaponShopScrollItem>();       //Получаем компонент элемента прокрутки
            if (!item) continue;   //Переходим к следующей итерации цикла, если не удалось получить компонент элемента прокрутки

            var kit = CoreModel.Profile.GetKitAt(kitId);
            // Equipped only when the selected kit holds this slot and the profile reports this
            // item equipped there.
            item.IsEquiped = kit.ContainsSlot(weaponSlot) && CoreModel.Profile.ItemIsEquiped(item.Item.GetId(), kitId, weaponSlot);   //Устанавливаем метку выделения оружия в качестве оснащённого, если игровой профиль указывает отметку оснащения оружием на оружие из набора киьа по заданному среза оружия и выбранному фильтру шаблонов наборов кит кит
        }
    }

    private void MarkUsedItem()    //Отметить использованные элементы
    {
        var selectedTemplateid = ShopBehaviour.GetSelectedKitTemplateFilter();   //Получаем выбранный на текущий момент фильтр шаблонов наборов кит
        var actualSelectId = selectedTemplateid;                                 

        foreach (var scrollViewitem in _scrollViewItems)    //Бежим по всем элементам прокрутки
        {
            var item = scrollViewitem.GetComponent<MainMenuUiWeaponShopScrollItem>();       //Получаем компонент элемента прокрутки
            if (!item) continue;               //Переходим к следующей итерации цикла, если не удалось получить компонент элемента прокрутки
       }
    }

    public void UpdateSelectedItem()    //Обновить текущий выбранный элемент
    {
        DeselectScrollViewItems();                          //Снимаем метки выделенности для всех элементов прокрутки
        foreach (var scrollViewitem in _scrollViewItems)    //Бежим по всем элементам прокрутки
        {
            var item = scrollViewitem.GetComponent<MainMenuUiWeaponShopScrollItem>();       //Получаем компонент элемента прокрутки
            // Matching is by item reference, so only the row holding the very same item as the
            // preview becomes selected.
            if (item != null && item.Item == WeaponCustomization.CurrentItem)                 //Если компонент элемента прокрутки был успешно получен, а срез оружия для текущего элемента прокрутки равен срезу оружия текущей профильной кастомизации оружия
            {
                item.IsSelected = true;                         //Отмечаем элемент прокрутки как выделенный
                _selectedWeaponShopScrollItem = item;           //Устанавливаем его в качестве текущего выбранного элемента прокрутки
            }
        }
    }
}
