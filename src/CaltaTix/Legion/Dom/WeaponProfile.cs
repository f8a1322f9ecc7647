/*
 * Holds one owned weapon: owner, equipped and bought gadgets, bought camouflages and the chosen
 * camouflage, kills, durability and an optional rental expiry. Gadget lookups turn the equipped
 * ids into templates through StaticGameData, which the caller must pass in. Rental state follows
 * from ExpirationDateSeconds and is compared against ServerUtcTime.Now.
 */
using System;
using CaltaTix.Legion.Network;
using CaltaTix.Legion.Quark;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class WeaponProfile
    {
        public WeaponProfile()
        {
        }

        [JsonFieldName(Name = "id")]
        public int Id { get; set; }

        [JsonFieldName(Name = "user_id")]
        public int OwnerId { get; set; }

        /// <summary>
        /// Gadget ids currently fitted on the weapon; Gatgets below holds every gadget bought for
        /// it.
        /// </summary>
        [JsonFieldName(Name = "equipped_gadgets")]
        public System.Collections.Generic.List<int> EquippedGatgets { get; set; }

        [JsonFieldName(Name = "bought_gadgets")]
        public System.Collections.Generic.List<int> Gatgets { get; set; }

        [JsonFieldName(Name = "bought_camouflage")]
        public System.Collections.Generic.List<int> Camouflages { get; set; }

        [JsonFieldName(Name = "camouflage_id")]
        public int Camouflage { get; set; }

        [JsonFieldName(Name = "kill_count")]
        public int KillCount { get; set; }

        [JsonFieldName(Name = "durability")]
        public float Durability { get; set; }

        /// <summary>
        /// 0 if infinity
        /// </summary>
        [JsonFieldName("expiration_date")]
        public long ExpirationDateSeconds { get; private set; }

        public string OriginalOwnerName { get; set; }

        /// <summary>
        /// Charges the missing share of durability times the offer price, rounded up: with
        /// Durability 0.25 and Price 100, (1 - 0.25) * 100 = 75; with Durability 0.333, 66.7
        /// becomes 67. Durability 1 gives 0.
        /// </summary>
        public int GetRepairAmountPrice(ShopOffer shopOffer)
        {
            return Mathf.CeilToInt((1 - Durability) * shopOffer.Price);
        }

        /// <summary>
        /// Throwing form of TryGetGadget for callers who expect the slot to be filled.
        /// </summary>
        public GadgetTemplate GetGadget(GadgetSlot slot, StaticGameData gameData)
        {
            GadgetTemplate gadget;
            if (TryGetGadget(slot, gameData, out gadget))
            {
                return gadget;
            }
            throw new InvalidOperationException("No gadget found in slot " + slot);
        }

        /// <summary>
        /// Resolves each equipped id through gameData.GetGadget, which throws on an id not found
        /// among the templates, and returns the first gadget whose Slot matches. Slots after the
        /// first match are not inspected.
        /// </summary>
        public bool TryGetGadget(GadgetSlot slot, StaticGameData gameData, out GadgetTemplate gadget)
        {
            for (int i = 0; i < EquippedGatgets.Count; i++)
            {
                var g = gameData.GetGadget(EquippedGatgets[i]);
                if (g.Slot == slot)
                {
                    gadget = g;
                    return true;
                }
            }
            gadget = null;
            return false;
        }

        public bool HaveGadget(int itemId)
        {
            return Gatgets.Contains(itemId);
        }

        public bool HaveCamouflage(int itemId)
        {
            return Camouflages.Contains(itemId);
        }

        public DateTime ExpirationDate
        {
            get { return Utilities.UnixTimeStampToDateTime(ExpirationDateSeconds); }
        }

        /// <summary>
        /// A weapon that isn't rented never expires; a rented one counts as expired strictly after
        /// its expiry time.
        /// </summary>
        public bool IsExpired
        {
            get { return IsRented && ServerUtcTime.Now > ExpirationDate; }
        }

        public bool IsRented
        {
            // 0 marks a weapon with no expiry, so any positive stamp means rented.
            get { return ExpirationDateSeconds > 0; }
        }
    }
}
