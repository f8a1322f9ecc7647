/*
 * Builds the catalogue for static item templates. Init calls CreateItems, which wraps every
 * ItemTemplate in an ItemMedkit keyed by its id, whatever that template's slot.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using Object = UnityEngine.Object;

public class ItemIItemProvider : IItemProvider
{

    private StaticGameData _staticData;
    private ViewData _viewSettings;

    public ItemIItemProvider (StaticGameData data, Model model, ViewData viewSettings, WeaponSlot slot)
    {
        _staticData = data;
        _viewSettings = viewSettings;
        // Init runs after both fields are set because CreateItems reads them. There are no null
        // checks here, so data and its ItemTemplates must be non-null.
        Init (model, slot);
    }

    override protected Dictionary<int, IItem> CreateItems (WeaponSlot slot)
    {
        Dictionary<int, IItem> items = new Dictionary<int, IItem> ();
        foreach (ItemTemplate itemTemplate in _staticData.ItemTemplates.Values) {
            IItem itemWeapon = new ItemMedkit(itemTemplate, _model, _viewSettings);
            items.Add (itemWeapon.GetId (), itemWeapon);
        }
        return items;
    }
}
