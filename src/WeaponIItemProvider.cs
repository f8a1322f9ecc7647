/*
 * Supplies the weapon items for one slot. The constructor checks that static data and its weapon
 * templates exist, then passes the model and slot to Init. CreateItems wraps every template in an
 * ItemWeapon and keeps those for the given slot, keyed by item id.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;

public class WeaponIItemProvider : IItemProvider{
    private StaticGameData _staticData;
    private ViewData _viewSettings;

    public WeaponIItemProvider(StaticGameData data, Model model, ViewData viewSettings,WeaponSlot slot){
            _staticData = data;
            _viewSettings = viewSettings;
            if(_staticData == null){
                    throw new ArgumentNullException("Static data is null");
            }
            if(_staticData.WeaponTemplates == null){
                    throw new ArgumentNullException("Weapon templates is null");
            }

            Init(model,slot);
    }

    protected override Dictionary<int, IItem> CreateItems(WeaponSlot slot){
            var result = new Dictionary<int, IItem>();

            foreach(var weaponTemplate in _staticData.WeaponTemplates.Values){
                    // An ItemWeapon is built for each template, including those the slot check
                    // then drops.
                    var iItem = new ItemWeapon(weaponTemplate,_model,_viewSettings);
                    if(weaponTemplate.Slot == slot){
                            // Dictionary.Add throws if two templates for this slot give the same
                            // id.
                            result.Add(iItem.GetId(),iItem);
                    }
            }
            
            return result;
    }
}
