/*
 * Holds the shop catalog as one dictionary of offers per category, each keyed by offer id, and
 * answers lookups over them. Most lookups scan one category's values in order for an offer whose
 * ItemId matches, sometimes also checking ReferentItemId, and return the first hit or null. The
 * Try variants run the same scan and report success as a bool. GetCategory works the other way,
 * from an offer id to the dictionary holding it. Only ItemPacks is null-checked before use, so
 * every other dictionary must be filled before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class Shop
    {
        public Shop()
        {
        }

        /// <summary>
        /// Keys are offer ids, as GetCategory shows; the item an offer sells is in
        /// ShopOffer.ItemId, not in the key.
        /// </summary>
        [JsonFieldName(Name = "weapon")]
        public Dictionary<int, ShopOffer> Weapons { get; private set; }

        [JsonFieldName(Name = "grenade")]
        public Dictionary<int, ShopOffer> Grenades { get; private set; }

        [JsonFieldName(Name = "item")]
        public Dictionary<int, ShopOffer> Items { get; private set; }

        [JsonFieldName(Name = "gadget")]
        public Dictionary<int, ShopOffer> Gatgets { get; private set; }

        [JsonFieldName(Name = "camouflage")]
        public Dictionary<int, ShopOffer> Camouflages { get; private set; }

        [JsonFieldName(Name = "premium")]
        public Dictionary<int, ShopOffer> Premium { get; private set; }

        [JsonFieldName(Name = "kit")]
        public Dictionary<int, ShopOffer> Kit { get; private set; }

        [JsonFieldName(Name = "customize_item")]
        public Dictionary<int, ShopOffer> PersonCustomize { get; private set; }

        [JsonFieldName(Name = "armor")]
        public Dictionary<int, ShopOffer> Armors { get; private set; }

        [JsonFieldName(Name = "chest")]
        public Dictionary<int, ShopOffer> Chests { get; private set; }

        [JsonFieldName(Name = "chest_open")]
        public Dictionary<int, ShopOffer> ChestsOpen { get; private set; }

        [JsonFieldName(Name = "repair")]
        public Dictionary<int, ShopOffer> Repair { get; private set; }

        /// <summary>
        /// A weapon can have several rent offers, one per rental length; see GetRentOffersForWeapon
        /// and ShopOffer.RentMinutes.
        /// </summary>
        [JsonFieldName(Name = "weapon_rent")]
        public Dictionary<int, ShopOffer> Rent { get; private set; }

        /// <summary>
        /// Entries are picked by OfferType, which reinterprets ItemId, rather than by item id.
        /// </summary>
        [JsonFieldName(Name = "other")]
        public Dictionary<int, ShopOffer> SpecialItems { get; private set; }

        [JsonFieldName(Name = "item_pack", IsOptional = true)]
        public Dictionary<int, ShopOffer> ItemPacks { get; private set; }

        /// <summary>
        /// Matches on ItemId across every repair offer, so it returns true exactly when
        /// GetRepairOffer would return non-null. The Count check only skips an empty scan.
        /// </summary>
        public bool CanRepairWeapon(int weaponId)
        {
            return Repair.Count > 0 && Repair.Values.Any(offer => offer.ItemId == weaponId);
        }

        public ShopOffer GetRepairOffer(int weaponId)
        {
            // Passing -1 as the referent means ReferentItemId is ignored and the first offer with
            // this ItemId wins.
            return GetOfferIn(weaponId, -1, Repair.Values);
        }

        public ShopOffer GetWeaponOffer(int weaponId)
        {
            return GetOfferIn(weaponId, -1, Weapons.Values);
        }

        public ShopOffer GetChestOffer(int chestId)
        {
            return GetOfferIn(chestId, -1, Chests.Values);
        }

        public ShopOffer GetOpenChestOffer(int chestId)
        {
            return GetOfferIn(chestId, -1, ChestsOpen.Values);
        }

        public ShopOffer GetItemOffer(int itemId)
        {
            return GetOfferIn(itemId, -1, Items.Values);
        }

        public ShopOffer GetItemPackOffer(int itemId)
        {
            // ItemPacks is optional in the JSON and may be null when absent; then there is no
            // offer.
            if (ItemPacks == null)
            {
                return null;
            }
            return GetOfferIn(itemId, -1, ItemPacks.Values);
        }

        public ShopOffer GetGrenaderOffer(int grenadeId)
        {
            return GetOfferIn(grenadeId, -1, Grenades.Values);
        }

        public ShopOffer GetPersonalCustomizeOffer(int itemId)
        {
            return GetOfferIn(itemId, -1, PersonCustomize.Values);
        }

        public ShopOffer GetArmorOffer(int armorId)
        {
            return GetOfferIn(armorId, -1, Armors.Values);
        }

        /// <summary>
        /// Gadget offers are tied to a weapon, so both ids must match. A weaponId of -1 would match
        /// any weapon.
        /// </summary>
        public ShopOffer GetGategetOffer(int gatetId, int weaponId)
        {
            return GetOfferIn(gatetId, weaponId, Gatgets.Values);
        }

        public ShopOffer GetCamouflageOffer(int gatetId, int weaponId)
        {
            return GetOfferIn(gatetId, weaponId, Camouflages.Values);
        }

        /// <summary>
        /// Linear scan that returns the first offer whose ItemId equals itemId and, unless
        /// referentId is -1, whose ReferentItemId equals referentId; null when none match. With
        /// duplicates, the dictionary's enumeration order decides which one is returned.
        /// </summary>
        private ShopOffer GetOfferIn(int itemId, int referentId, IEnumerable<ShopOffer> offers)
        {
            ShopOffer offer = null;
            foreach (var o in offers)
            {
                if (o.ItemId == itemId)
                {
                    if (referentId == -1 || o.ReferentItemId == referentId)
                    {
                        offer = o;
                        break;
                    }
                }
            }
            return offer;
        }

        public bool TryGetWeaponOffer(int itemId, out ShopOffer offer)
        {
            return TryGetOfferIn(itemId, -1, Weapons.Values, out offer);
        }

        public bool TryGetGadgetOffer(int itemId, int weaponId, out ShopOffer offer)
        {
            return TryGetOfferIn(itemId, weaponId, Gatgets.Values, out offer);
        }

        /// <summary>
        /// Returns the first special offer whose OfferType equals offerType; since OfferType is
        /// ItemId cast to the enum, this is a match on ItemId.
        /// </summary>
        public bool TryGetSpecialItemOffer(OtherOfferType offerType, out ShopOffer offer)
        {
            foreach (var specialItem in SpecialItems)
            {
                var info = specialItem.Value;
                if (info.OfferType == offerType)
                {
                    offer = info;
                    return true;
                }
            }
            offer = null;
            return false;
        }

        private bool TryGetOfferIn(int itemId, int referentItemId, IEnumerable<ShopOffer> offers, out ShopOffer offer)
        {
            offer = GetOfferIn(itemId, referentItemId, offers);
            return offer != null;
        }

        /// <summary>
        /// Collects every rent offer for the weapon, not just the first; the result is an empty
        /// list, never null, when there are none. The capacity of 4 only presizes the list.
        /// </summary>
        public List<ShopOffer> GetRentOffersForWeapon(int weaponId)
        {
            var offers = new List<ShopOffer>(4);

            foreach (var item in Rent.Values)
            {
                if (item.ItemId == weaponId)
                {
                    offers.Add(item);
                }
            }

            return offers;
        }

        /// <summary>
        /// Checks the dictionaries in a fixed order and returns the first that contains the id, so
        /// if an id appears in two categories the earlier check wins. ItemPacks is checked last and
        /// only when present.
        /// </summary>
        public ShopCategory GetCategory(int offerId)
        {
            if (Weapons.ContainsKey(offerId))
            {
                return ShopCategory.Weapon;
            }
            if (Grenades.ContainsKey(offerId))
            {
                return ShopCategory.Grenade;
            }
            if (Items.ContainsKey(offerId))
            {
                return ShopCategory.Item;
            }
            if (Gatgets.ContainsKey(offerId))
            {
                return ShopCategory.Gadget;
            }
            if (Camouflages.ContainsKey(offerId))
            {
                return ShopCategory.Camouflage;
            }
            if (Premium.ContainsKey(offerId))
            {
                return ShopCategory.Premium;
            }
            if (Kit.ContainsKey(offerId))
            {
                return ShopCategory.Kit;
            }
            if (PersonCustomize.ContainsKey(offerId))
            {
                return ShopCategory.PersonalCustomization;
            }
            if (Armors.ContainsKey(offerId))
            {
                return ShopCategory.Armor;
            }
            if (Repair.ContainsKey(offerId))
            {
                return ShopCategory.Repair;
            }
            if (Rent.ContainsKey(offerId))
            {
                return ShopCategory.Rent;
            }
            if (Chests.ContainsKey(offerId))
            {
                return ShopCategory.Chest;
            }
            if (ChestsOpen.ContainsKey(offerId))
            {
                return ShopCategory.ChestOpening;
            }
            if (SpecialItems.ContainsKey(offerId))
            {
                return ShopCategory.Special;
            }
            if (ItemPacks != null && ItemPacks.ContainsKey(offerId))
            {
                return ShopCategory.ItemPack;
            }

            // Reached only when no dictionary holds the id.
            throw new InvalidOperationException("Offer is not presented in any dictionary. Do you missing any dictionary while check?");
        }
    }

    /// <summary>
    /// One purchasable offer: its price and currency, the item it sells, an optional second id, and
    /// an optional discount.
    /// </summary>
    public class ShopOffer
    {
        /// <summary>
        /// Sets only price and currency; every id stays 0.
        /// </summary>
        public ShopOffer(int price, ShopCurrency currency)
        {
            Price = price;
            Currency = currency;
        }

        public ShopOffer()
        {
        }

        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "price")]
        public int Price { get; private set; }

        [JsonFieldName(Name = "item_id")]
        public int ItemId { get; private set; } // Weapon id, grenade id, item id

        /// <summary>
        /// For rent offers this same value is the rental length; see RentMinutes.
        /// </summary>
        [JsonFieldName(Name = "second_item_id")]
        public int ReferentItemId { get; private set; } // Weapon id gadgets or camouflages

        [JsonFieldName(Name = "required_id")]
        public int RequiredId { get; private set; }

        [JsonFieldName(Name = "price_type")]
        public ShopCurrency Currency { get; private set; }

        [JsonFieldName(Name = "discount", IsOptional = true)]
        public float Discount { get; private set; }

        public int PriceWithoutDiscount
        {
            get
            {
                // Rebuilds the pre-discount price by adding Discount percent of Price: with Price
                // 80 and Discount 25, 80 + 80 * 25 / 100 = 100. The sum is computed in float and
                // cast to int, which drops any fraction, and a Discount of 0 gives Price back.
                return (int)(Price + Price * Discount / 100);
            }
        }

        public int RentMinutes
        {
            // Rent offers reuse the second item id field for their duration in minutes.
            get { return ReferentItemId; }
        }

        public OtherOfferType OfferType
        {
            // Special offers store their kind in ItemId; this cast reads it as OtherOfferType with
            // no range check.
            get { return (OtherOfferType)ItemId; }
        }
    }
}
