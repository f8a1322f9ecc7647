using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of a main menu scroll list. Subclasses fill _scrollViewItems with copies of the row
/// template under the list's content; this class clears the list, keeps the selected row and its
/// index, and tells the subclass through OnScrollViewChangeItem when a row gets selected.
/// </summary>
public class MainMenuUiScrollViewBehaviour : LegionBehaviour
{
    /// <summary>
    /// The row template; it stays hidden, its copies are shown.
    /// </summary>
    [SerializeField] protected MainMenuUiScrollViewItem _scrollViewItem;

    /// <summary>
    /// The content object that holds the rows.
    /// </summary>
    [SerializeField] protected GameObject _scrollView;

    [SerializeField] protected ScrollRect _scrollRect;

    public List<MainMenuUiScrollViewItem> _scrollViewItems = new List<MainMenuUiScrollViewItem>();

    protected MainMenuUiScrollViewItem _selectedWeaponShopScrollItem;
    protected int _indexSelectedWeaponShopScrollItem;

    /// <summary>
    /// Setting a row marks it selected and calls OnScrollViewChangeItem; writing
    /// _selectedWeaponShopScrollItem instead only records it.
    /// </summary>
    public MainMenuUiScrollViewItem SelectedWeaponShopScrollItem
    {
        get { return _selectedWeaponShopScrollItem; }
        set
        {
            _selectedWeaponShopScrollItem = value;
            if (value != null)
            {
                value.IsSelected = true;
                OnScrollViewChangeItem(value);
            }
        }
    }

    /// <summary>
    /// Destroys the rows of the last build and forgets the selection; overrides call this first
    /// and then add their rows.
    /// </summary>
    public virtual void GenerateScrollView()
    {
        _scrollViewItem.gameObject.SetActive(false);
        foreach (MainMenuUiScrollViewItem item in _scrollViewItems)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        _scrollViewItems.Clear();
        _selectedWeaponShopScrollItem = null;
        _indexSelectedWeaponShopScrollItem = 0;
    }

    /// <summary>
    /// A click on a row: it becomes the only selected row. Null is ignored.
    /// </summary>
    public void SelectScrollViewitem(MainMenuUiScrollViewItem item)
    {
        if (item == null)
        {
            return;
        }
        foreach (MainMenuUiScrollViewItem scrollViewItem in _scrollViewItems)
        {
            scrollViewItem.IsSelected = false;
        }
        SelectedWeaponShopScrollItem = item;
    }

    /// <summary>
    /// Selects the first row when no row is selected.
    /// </summary>
    public void SelectFirstScrollViewIteIfEmpty()
    {
        if (_selectedWeaponShopScrollItem == null && _scrollViewItems.Count > 0)
        {
            SelectScrollViewitem(_scrollViewItems[0]);
        }
    }

    /// <summary>
    /// Records the index of the newly selected row.
    /// </summary>
    protected virtual void OnScrollViewChangeItem(MainMenuUiScrollViewItem selectedItem)
    {
        int index = _scrollViewItems.IndexOf(selectedItem);
        if (index >= 0)
        {
            _indexSelectedWeaponShopScrollItem = index;
        }
    }
}
