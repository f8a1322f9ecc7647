/*
 * Builds the kit picker for the inventory screen and links it to MainMenuUiInventoryBehaviour on
 * the same GameObject. GenerateScrollView adds one selectable item for each kit in the profile,
 * then one blocked item for each shop kit offer not yet in AdditionalKits, numbering KitProfile
 * across both groups. Choosing an item passes its KitProfile to the inventory's SelectKit, which
 * reloads the slots and the preview. UpdateSelectedItem works the other way and highlights the
 * item that matches the inventory's selected kit. The inventory's UpdateSlots calls
 * GenerateScrollView before SelectKit, so the items exist before the highlight is set.
 */
using System;
using System.Linq;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class MainMenuUiInventoryScrollView : MainMenuUiScrollViewBehaviour
{
    /// <summary>
    /// Ссылка на MainMenuUiInventoryBehaviour.
    /// </summary>
    private MainMenuUiInventoryBehaviour _uiInventoryBehaviour;

    /// <summary>
    /// Ссылка на выбранный предмет прокручиваемого меню.
    /// </summary>
    protected MainMenuUiScrollViewItem _selectedWeaponCharacterScrollItem;

    /// <summary>
    /// Ссылка на инвентарь, компонент из того же объекта.
    /// </summary>
    private MainMenuUiInventoryBehaviour UiInventoryBehaviour
    {
        get
        {
            // The component is cached after the first GetComponent; without an inventory component
            // it stays null, and UpdateSelectedItem then throws.
            if (_uiInventoryBehaviour == null)
            {
                _uiInventoryBehaviour = gameObject.GetComponent<MainMenuUiInventoryBehaviour>();
            }

            return _uiInventoryBehaviour;
        }
    }

    /// <summary>
    /// Ссылка на выбранный предмет прокручиваемого меню.
    /// </summary>
    public MainMenuUiScrollViewItem SelectedWeaponCharacterScrollItem
    {
        get { return _selectedWeaponCharacterScrollItem; }

        set
        {
            _selectedWeaponCharacterScrollItem = value;
            // Assigning the property selects a kit: the change handler calls SelectKit, which
            // triggers a full slot reload.
            OnScrollViewChangeItem(_selectedWeaponCharacterScrollItem);
        }
    }

    /// <summary>
    /// Вызывается при выборе пункта прокручиваемого меню.
    /// </summary>
    /// <param name="selectedItem">Выбранный пункт прокручиваемого меню.</param>
    protected override void OnScrollViewChangeItem(MainMenuUiScrollViewItem selectedItem) {
        base.OnScrollViewChangeItem(selectedItem);
        // The item must carry MainMenuUiWeaponInventoryScrollItem; its KitProfile index is the kit
        // handed to the inventory.
        UiInventoryBehaviour.SelectKit(selectedItem.GetComponent<MainMenuUiWeaponInventoryScrollItem>().KitProfile);
    }

    /// <summary>
    /// Выбирает элемент прокручиваемого меню.
    /// </summary>
    /// <param name="item">Выбранный элемент.</param>
    /// <param name="deselectAll">Снять выделение со всех остальных.</param>
    public void ScrollViewSelectItem(MainMenuUiWeaponInventoryScrollItem item, bool deselectAll = true)
    {
        if (deselectAll)
        {
            DeselectScrollViewItems();
        }

        foreach (var scrollViewItem in _scrollViewItems)
        {
            // The cast expects every entry of _scrollViewItems to be a
            // MainMenuUiWeaponInventoryScrollItem; any other type throws here.
            var currentItem = (MainMenuUiWeaponInventoryScrollItem)scrollViewItem;

            if (item == currentItem)
            {
                SelectedWeaponShopScrollItem = scrollViewItem;
                return;
            }
        }
    }

    /// <summary>
    /// Снимает выделение со всех элементов прокручиваемого меню.
    /// </summary>
    protected void DeselectScrollViewItems()
    {
        foreach (var scrollViewItem in _scrollViewItems)
        {
            scrollViewItem.IsSelected = false;
        }
    }

    /// <summary>
    /// Генерирует прокручиваемое меню.
    /// </summary>
    public override void GenerateScrollView() {
        base.GenerateScrollView();

        var index = 0;
        foreach (var kit in CoreModel.Profile.KitList) {
            // The template is cloned at the scroll view's position; the scale is reset after
            // SetParent because reparenting keeps the world scale.
            GameObject newItem = Instantiate(_scrollViewItem.gameObject, _scrollView.transform.position, _scrollView.transform.rotation);
            newItem.transform.SetParent(_scrollView.transform);
            newItem.transform.localScale = Vector3.one;
            newItem.gameObject.SetActive(true);

            var scrollViewItem = newItem.GetComponent<MainMenuUiWeaponInventoryScrollItem>();

            if (scrollViewItem == null)
            {
                throw new NullReferenceException("No scrolview item!");
            }

            scrollViewItem.KitProfile = index;
            scrollViewItem.IsBlocked = false;

            _scrollViewItems.Add(scrollViewItem);
            index++;
        }
        // index continues from the owned kits while priceId restarts at 1. Example: 3 owned kits
        // and offers with Id 5, 7, 9, where 7 is in AdditionalKits, give offer 5 index 3 and offer
        // 9 index 4.
        var priceId = 1;
        foreach (var offer in CoreModel.Shop.Kit.Values.OrderBy((offer) => { return offer.Id; })) {
            if (CoreModel.Profile.AdditionalKits.Contains(offer.Id))
                continue;
            GameObject newItem = Instantiate(_scrollViewItem.gameObject, _scrollView.transform.position, _scrollView.transform.rotation);
            newItem.transform.SetParent(_scrollView.transform);
            newItem.transform.localScale = Vector3.one;
            newItem.gameObject.SetActive(true);

            var scrollViewItem = newItem.GetComponent<MainMenuUiWeaponInventoryScrollItem>();

            if (scrollViewItem == null)
            {
                throw new NullReferenceException("No scrolview item!");
            }

            scrollViewItem.KitProfile = index;
            scrollViewItem.ShopOffer = offer;
            scrollViewItem.IsBlocked = true;
            // Only the first unbought offer, priceId 1, stays enabled; in the example offer 9 is
            // disabled.
            scrollViewItem.IsDisabled = priceId > 1; // первый не изза чего блокировать не нужно
            _scrollViewItems.Add(scrollViewItem);
            index++;
            priceId++;
        }
        UpdateSelectedItem();
    }

    /// <summary>
    /// Вызывается если был выбран другой комплект.
    /// </summary>
    public void UpdateSelectedItem() {
        // Every item is deselected first; each item whose KitProfile equals the inventory's kit is
        // then marked, and the last such item becomes the stored selection.
        DeselectScrollViewItems();

        if (UiInventoryBehaviour == null)
        {
            throw new NullReferenceException("Inventory is null");
        }

        foreach (var scrollViewItem in _scrollViewItems) {
            var component = scrollViewItem.GetComponent<MainMenuUiWeaponInventoryScrollItem>();
            if (component == null)
                continue;
            if (component.KitProfile == UiInventoryBehaviour.GetSelectedKitProfile()) {
                component.IsSelected = true;
                // The field is set rather than the property, so restoring the highlight causes no
                // SelectKit call and no slot reload.
                _selectedWeaponCharacterScrollItem = component;
            }
        }
    }
}
