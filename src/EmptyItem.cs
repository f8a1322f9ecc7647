/*
 * Null-object IItem that stands for an empty helmet or armor slot. Its two shared instances,
 * DefaultHelmet and DefaultArmor, differ only in slot; both have id 0 and the name "no_item". It
 * reports itself as owned and as the default, at level 1, with localized "NoItem" texts, no icon,
 * no templates and zero stats, so code that takes an IItem can handle an empty slot like any other
 * item.
 */
using CaltaTix.Legion.Dom;

public class EmptyItem : IItem
{
    /// <summary>
    /// The object initializers can set the private fields because they run inside the class; every
    /// caller shares these two instances.
    /// </summary>
    public static EmptyItem DefaultHelmet = new EmptyItem {
        Id = 0,
        Name = "no_item",
        Slot = WeaponSlot.Helmet

    };

    public static EmptyItem DefaultArmor = new EmptyItem {
        Id = 0,
        Name = "no_item",
        Slot = WeaponSlot.Armor

    };

    int Id;
    string Name = "no_item";
    WeaponSlot Slot;

    public ItemTemplate GetItemTemplate()
    {
        return null;
    }

    public Bonus GetBonus()
    {
        return null;
    }

    public SellType GetSellType()
    {
        return SellType.Shop;
    }

    public int GetId()
    {
        return Id;
    }

    public string GetName()
    {
        return Name;
    }

    public int GetInventoryId()
    {
        return 0;
    }

    public string GetDisplayName()
    {
        return I2.Loc.ScriptLocalization.Get("NoItem");
    }

    public string GetDisplayDescription()
    {
        return I2.Loc.ScriptLocalization.Get("NoItemDescription");
    }

    public string GetDisplayDescriptionLong()
    {
        return I2.Loc.ScriptLocalization.Get("NoItemDescriptionLong");
    }

    /// <summary>
    /// Always reports the item as owned.
    /// </summary>
    public bool HaveItem()
    {
        return true;
    }

    public UnityEngine.Sprite GetShopIcon()
    {
        return null;
    }

    public WeaponSlot GetSlot()
    {
        return Slot;
    }

    public WeaponStatus GetStatus()
    {
        return WeaponStatus.STANDART;
    }

    public WeaponTemplate GetWeaponTemplate()
    {
        return null;
    }

    public float GetRating()
    {
        return 0;
    }

    public float GetPower()
    {
        return 0;
    }

    public float GetAccuracy()
    {
        return 0;
    }

    public float GetDisplayRating()
    {
        return 0;
    }

    public float GetDisplayPower()
    {
        return 0;
    }

    public float GetDisplayAccuracy()
    {
        return 0;
    }

    /// <summary>
    /// Returns level 1 rather than 0, unlike the zero stats.
    /// </summary>
    public int GetLevel()
    {
        return 1;
    }

    public float GetRateOfFire()
    {
        return 0;
    }

    public float GetDisplayRateOfFire()
    {
        return 0;
    }

    public bool IsBreakable()
    {
        return false;
    }

    public bool IsOnlyInEditor()
    {
        return false;
    }

    public bool IsDefault()
    {
        return true;
    }

    public int GetInvetoryOrderPriority()
    {
        return 0;
    }
}
