using System;
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// A weapon kit: item ids indexed by WeaponSlot, 0 for an empty slot.
    /// </summary>
    [Serializable]
    public class Kit
    {
        [JsonFieldName(Name = "weapons")]
        public List<int> Weapons { get; private set; }

        public List<int> GetItems()
        {
            return Weapons;
        }

        public bool IsEmpty()
        {
            for (int i = 0; i < Weapons.Count; i++)
            {
                if (Weapons[i] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool ContainsSlot(WeaponSlot slot)
        {
            return GetIdAt(slot) != 0;
        }

        /// <summary>
        /// 0 when the slot is empty or beyond the kit.
        /// </summary>
        public int GetIdAt(WeaponSlot slot)
        {
            int index = (int)slot;
            return index >= 0 && index < Weapons.Count ? Weapons[index] : 0;
        }

        /// <summary>
        /// A copy of the kit with the slot set to the item, padded with empty slots; the kit itself
        /// changes only when the server sends the saved kits back.
        /// </summary>
        public List<int> ModifyKit(int itemId, WeaponSlot slot)
        {
            var items = new List<int>(Weapons);
            while (items.Count <= (int)slot)
            {
                items.Add(0);
            }
            items[(int)slot] = itemId;
            return items;
        }

        /// <summary>
        /// False when an owned weapon of the kit is broken (no durability left) or its rent has
        /// expired. Medkits are items, not weapons, and are skipped.
        /// </summary>
        public bool CanUseKitAt(Model model)
        {
            for (int i = 0; i < Weapons.Count; i++)
            {
                int id = Weapons[i];
                if (id == 0 || (WeaponSlot)i == WeaponSlot.Medkit || !model.Profile.HaveWeapon(id))
                {
                    continue;
                }
                var weapon = model.Profile.GetWeapon(id);
                if (weapon.Durability <= 0f || weapon.IsExpired)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
