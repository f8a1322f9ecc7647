/*
 * Builds the armor catalogue for an IItemProvider. The constructor checks the static game data,
 * stores the view data, then calls Init, which calls CreateItems to wrap every armor template in
 * an ItemArmor keyed by its id.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using Object = UnityEngine.Object;

public class ArmorIItemProvider : IItemProvider {

    private StaticGameData _staticData;
    private ViewData _viewSettings;

    public ArmorIItemProvider (StaticGameData data, Model model, ViewData viewSettings, WeaponSlot slot)
    {
        _staticData = data;
        _viewSettings = viewSettings;

        // Both checks run before Init because CreateItems reads ArmorTemplates, and a null would
        // otherwise fail inside its loop.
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

        foreach (ArmorTemplate armorTemplate in _staticData.ArmorTemplates.Values)
        {
            IItem itemArmor = new ItemArmor(armorTemplate, _model, _viewSettings);
            // Dictionary.Add throws if two armor templates share an id.
            items.Add(itemArmor.GetId(), itemArmor);
        }
        return items;
    }
}
