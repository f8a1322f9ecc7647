using System;
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// The player's profile as the server sends it with "UpdateProfile": money, level, owned
    /// weapons, items, armor and chests, kits and timers. Collections are keyed by their entry ids;
    /// weapons by weapon template id.
    /// </summary>
    [Serializable]
    public class PlayerProfile
    {
        private HashSet<AuthorizationService> _services;

        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "username")]
        public string Username { get; private set; }

        [JsonFieldName(Name = "level")]
        public int Level { get; set; }

        [JsonFieldName(Name = "exp")]
        public int Experience { get; set; }

        [JsonFieldName(Name = "exp_threshold")]
        public int ExperienceThreshold { get; set; }

        [JsonFieldName(Name = "soft")]
        public int SoftMoney { get; set; }

        [JsonFieldName(Name = "hard")]
        public int HardMoney { get; set; }

        [JsonFieldName(Name = "pvp")]
        public int PvpMoney { get; set; }

        [JsonFieldName(Name = "weapons")]
        public Dictionary<int, WeaponProfile> Weapons { get; private set; }

        [JsonFieldName(Name = "kits")]
        public List<Kit> KitList { get; set; }

        /// <summary>
        /// Ids of the kit offers bought on top of the default kits.
        /// </summary>
        [JsonFieldName(Name = "additional_kits")]
        public List<int> AdditionalKits { get; private set; }

        [JsonFieldName(Name = "armors")]
        public Dictionary<int, ArmorProfile> ArmorList { get; set; }

        [JsonFieldName(Name = "items")]
        public Dictionary<int, ItemProfile> ItemList { get; private set; }

        [JsonFieldName(Name = "customize_items")]
        public Dictionary<int, PersonalItemProfile> PersonalItems { get; private set; }

        /// <summary>
        /// Template id of the helmet worn; 0 or -1 when none.
        /// </summary>
        [JsonFieldName(Name = "helmet_id")]
        public int HelmetId { get; private set; }

        [JsonFieldName(Name = "chests")]
        public ChestGroup Chests { get; private set; }

        /// <summary>
        /// Unix time in seconds when the daily free chest can be opened.
        /// </summary>
        [JsonFieldName(Name = "free_chest_date")]
        public long FreeChestTime { get; private set; }

        [JsonFieldName(Name = "timers")]
        public Timers Timers { get; private set; }

        [JsonFieldName(Name = "statistics")]
        public StatisticsProfile Statistics { get; private set; }

        /// <summary>
        /// Unix time in seconds when premium ends.
        /// </summary>
        [JsonFieldName(Name = "premium_date")]
        public long PremiumDate { get; private set; }

        /// <summary>
        /// Unix time in seconds until which no rewarded advertising is offered.
        /// </summary>
        [JsonFieldName(Name = "advertising_date")]
        public long AdvertisingDate { get; private set; }

        [JsonFieldName(Name = "tutorial_step")]
        public int TutorialStep { get; private set; }

        [JsonFieldName(Name = "progress_marker")]
        public int ProgressMarker { get; set; }

        /// <summary>
        /// -1 when the player is in no clan.
        /// </summary>
        [JsonFieldName(Name = "clan_id")]
        public int ClanId { get; set; }

        /// <summary>
        /// Names of the linked sign-in services, as AuthorizationServiceUtils writes them.
        /// </summary>
        [JsonFieldName(Name = "services")]
        public List<string> LinkedServices { get; private set; }

        /// <summary>
        /// Active armor, set by UpdateEquippedArmor; null when none.
        /// </summary>
        public ArmorProfile EquippedArmor { get; private set; }

        /// <summary>
        /// The armor last found equipped; kept when it expires later.
        /// </summary>
        public ArmorProfile LastEquippedArmor { get; private set; }

        /// <summary>
        /// Seconds spent in battle rooms during this session.
        /// </summary>
        public int RoomSessionSeconds { get; private set; }

        public DateTime AdvertisingDateExpiredDate
        {
            get { return Utilities.UnixTimeStampToDateTime(AdvertisingDate); }
        }

        public bool IsTutorialComplete
        {
            get { return TutorialStep >= TutorialStepNumbers.OVER; }
        }

        public bool IsFreeChestReady
        {
            get { return ServerUtcTime.Seconds >= FreeChestTime; }
        }

        public bool HaveWeapon(int weaponId)
        {
            return Weapons.ContainsKey(weaponId);
        }

        public WeaponProfile GetWeapon(int weaponId)
        {
            if (Weapons.ContainsKey(weaponId)) return Weapons[weaponId];
            throw new InvalidOperationException(string.Format("No weapon with id={0} in profile.", weaponId));
        }

        public bool HaveKit(int index)
        {
            return index >= 0 && index < KitList.Count;
        }

        public Kit GetKitAt(int index)
        {
            return KitList[index];
        }

        public int GetKitWeapon(int kitIndex, WeaponSlot slot)
        {
            return GetKitAt(kitIndex).GetIdAt(slot);
        }

        public bool ItemIsEquiped(int itemId, int kitIndex, WeaponSlot slot)
        {
            return HaveKit(kitIndex) && GetKitAt(kitIndex).GetIdAt(slot) == itemId;
        }

        /// <summary>
        /// The inventory entry of an item template in a slot, or null when there is none.
        /// </summary>
        public ItemProfile GetItemProfile(int itemId, WeaponSlot slot)
        {
            foreach (var item in ItemList.Values)
            {
                if (item.ItemId == itemId && item.Slot == slot)
                {
                    return item;
                }
            }
            return null;
        }

        public bool HaveItem(int itemId, WeaponSlot slot)
        {
            var item = GetItemProfile(itemId, slot);
            return item != null && item.Count > 0;
        }

        public bool HaveItem(ItemTemplate template)
        {
            return HaveItem(template.Id, template.Slot);
        }

        /// <summary>
        /// Throwables are counted items; other weapons are owned weapons.
        /// </summary>
        public bool HaveItem(WeaponTemplate template)
        {
            if (template.Slot == WeaponSlot.Throwable)
            {
                return HaveItem(template.Id, WeaponSlot.Throwable);
            }
            return HaveWeapon(template.Id);
        }

        public bool HasArmor()
        {
            return EquippedArmor != null;
        }

        public bool HaveArmor(int armorId)
        {
            return ArmorList.ContainsKey(armorId);
        }

        public ArmorProfile GetArmor(int armorId)
        {
            if (ArmorList.ContainsKey(armorId)) return ArmorList[armorId];
            throw new InvalidOperationException(string.Format("No armor with id={0} in profile.", armorId));
        }

        /// <summary>
        /// Picks the first active, unexpired armor; call after the armor list changes.
        /// </summary>
        public void UpdateEquippedArmor()
        {
            EquippedArmor = null;
            foreach (var armor in ArmorList.Values)
            {
                if (armor.GetActive())
                {
                    EquippedArmor = armor;
                    LastEquippedArmor = armor;
                    break;
                }
            }
        }

        public bool HasEarlierEquippedArmor()
        {
            return LastEquippedArmor != null;
        }

        public bool HaveHead()
        {
            return HelmetId > 0;
        }

        /// <summary>
        /// Looks the item up by its inventory entry id (PersonalItems key).
        /// </summary>
        public bool HavePersonalCustomizeItem(int inventoryId, PersonalItemType type)
        {
            PersonalItemProfile item;
            return PersonalItems.TryGetValue(inventoryId, out item) && item.Type == type;
        }

        public bool HavePremium()
        {
            return PremiumDate > ServerUtcTime.Seconds;
        }

        public bool IsAnyPaymentsHave()
        {
            return Statistics.LastPayStamp > 0;
        }

        /// <summary>
        /// Money of the currency shown by the view against a price.
        /// </summary>
        public bool HaveMoney(ShopOffer offer, CurrencyView currencyView, int price)
        {
            switch (currencyView._currency)
            {
                case ShopCurrency.Hard:
                    return HardMoney >= price;
                case ShopCurrency.Pvp:
                    return PvpMoney >= price;
                case ShopCurrency.Soft:
                    return SoftMoney >= price;
            }
            return false;
        }

        /// <summary>
        /// The chest at a position of the limited or unlimited list; null for other types or when
        /// there is none.
        /// </summary>
        public ChestProfile GetChest(int index, ChestLimitedType limitedType)
        {
            List<ChestProfile> chests = null;
            if (limitedType == ChestLimitedType.Limited)
            {
                chests = Chests.Limited;
            }
            else if (limitedType == ChestLimitedType.Unlimited)
            {
                chests = Chests.Unlimited;
            }
            if (chests == null || index < 0 || index >= chests.Count)
            {
                return null;
            }
            return chests[index];
        }

        public int CurrentChestCount()
        {
            return CountChests(Chests.Limited) + CountChests(Chests.Unlimited);
        }

        private static int CountChests(List<ChestProfile> chests)
        {
            int count = 0;
            if (chests != null)
            {
                for (int i = 0; i < chests.Count; i++)
                {
                    count += chests[i].Count;
                }
            }
            return count;
        }

        public void IncrementRoomSession()
        {
            RoomSessionSeconds++;
        }

        /// <summary>
        /// Rebuilds the set of linked services from LinkedServices; call after changing the list.
        /// </summary>
        public void CreateServiceSet()
        {
            _services = new HashSet<AuthorizationService>();
            foreach (var name in LinkedServices)
            {
                _services.Add(AuthorizationServiceUtils.GetServise(name));
            }
        }

        public bool IsAuthorizedAt(AuthorizationService service)
        {
            if (_services == null)
            {
                CreateServiceSet();
            }
            return _services.Contains(service);
        }

        public bool IsFacebookLinked()
        {
            return IsAuthorizedAt(AuthorizationService.Facebook);
        }

        public bool IsPlayGamesLinked()
        {
            return IsAuthorizedAt(AuthorizationService.GooglePlay);
        }
    }
}
