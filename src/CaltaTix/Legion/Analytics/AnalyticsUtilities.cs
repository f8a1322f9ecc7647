/*
 * Names the item a shop offer sells, for analytics. The offer's category comes from the model's
 * shop, then the offer's ItemId is looked up in the static data table matching that category. When
 * no table applies, or no item pack matches, the name is the category and item id joined by an
 * underscore.
 */
using System.Linq;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion.Analytics
{
    /// <summary>
    /// Names the thing an offer sells, for analytics events, from the model's shop and static data.
    /// </summary>
    public static class AnalyticsUtilities
    {
        public static string GetItemNameByShopOffer(ShopOffer offer, Model model)
        {
            StaticGameData data = model.StaticGameData;
            ShopCategory category = model.Shop.GetCategory(offer.Id);
            switch (category)
            {
                // Weapon, grenade, repair and rent offers all name an entry of the weapon table.
                case ShopCategory.Weapon:
                case ShopCategory.Grenade:
                case ShopCategory.Repair:
                case ShopCategory.Rent:
                    return data.GetWeapon(offer.ItemId).Name;
                case ShopCategory.Item:
                    return data.GetItem(offer.ItemId).Name;
                case ShopCategory.Gadget:
                    return data.GetGadget(offer.ItemId).Name;
                case ShopCategory.Camouflage:
                    return data.GetCamouflage(offer.ItemId).Name;
                case ShopCategory.PersonalCustomization:
                    return data.GetPersonalItem(offer.ItemId).Name;
                case ShopCategory.Armor:
                    return data.GetArmorTemplate(offer.ItemId).Name;
                case ShopCategory.Chest:
                case ShopCategory.ChestOpening:
                    return data.GetChest(offer.ItemId).Name;
                case ShopCategory.ItemPack:
                    // Item packs are a list searched by key, so a missing pack gives no name and
                    // the fallback is used.
                    ItemPack pack = data.ItemPacks.FirstOrDefault(p => p.Key == offer.ItemId);
                    return pack != null ? pack.Name : category + "_" + offer.ItemId;
                default:
                    // For example, category Chat with ItemId 7 gives "Chat_7", since the enum
                    // prints its member name.
                    return category + "_" + offer.ItemId;
            }
        }
    }
}
