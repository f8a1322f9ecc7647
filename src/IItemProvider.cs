/*
 * Base for item catalogues. Init stores the model, asks the subclass's CreateItems for items keyed
 * by id, and caches their values as an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using Object = UnityEngine.Object;

public abstract class IItemProvider
{

    protected Model _model;
    private Dictionary<int, IItem> _itemDictionary;

    protected IItemProvider()
    {

    }

    public IItem[] Items
    {
        get;
        private set;
    }

    /// <summary>
    /// Subclasses call this at the end of their constructors, after setting the fields that
    /// CreateItems reads; until then, Items and GetItem have no data.
    /// </summary>
    public void Init (Model model, WeaponSlot slot)
    {
        _model = model;
        _itemDictionary = CreateItems (slot);
        Items = _itemDictionary.Values.ToArray();
    }

    protected abstract Dictionary<int, IItem> CreateItems(WeaponSlot slot);

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public IItem GetItem (int id)
    {
        if (_itemDictionary.ContainsKey(id)) {
            return _itemDictionary[id];
        }
        return null;
    }
}
