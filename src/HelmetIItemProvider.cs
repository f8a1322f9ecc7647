/*
 * Builds the helmet catalogue. The constructor stores the static and view data, checks the static
 * data, and calls Init. Init's CreateItems wraps each PersonCustomizeTemplate of type ARMOR_ITEM
 * in an ItemHelmet keyed by its id; templates of any other customize type are skipped.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using Object = UnityEngine.Object;

public class HelmetIItemProvider : IItemProvider {

    private StaticGameData _staticData;
    private ViewData _viewSettings;

    public HelmetIItemProvider (StaticGameData data, Model model, ViewData viewSettings, WeaponSlot slot)
    {
        _staticData = data;
        _viewSettings = viewSettings;

        if (_staticData == null) {
            throw new ArgumentNullException ("Static data is null");
        }

        if (_staticData.ArmorTemplates == null) {
            throw new ArgumentNullException ("Armor templates is null");
        }
        Init (model, slot);
    }

    override protected Dictionary<int, IItem> CreateItems (WeaponSlot slot)
    {
        Dictionary<int, IItem> items = new Dictionary<int, IItem> ();

        foreach (PersonCustomizeTemplate template in _staticData.PersonCustomizeTemplates.Values)
        {
            if (template.CustomizeType != PersonalItemType.ARMOR_ITEM) {
                continue;
            }
            IItem itemArmor = new ItemHelmet(template, _model, _viewSettings);
            // Add throws if two kept templates share an id.
            items.Add(itemArmor.GetId(), itemArmor);
        }
        return items;
    }
}
