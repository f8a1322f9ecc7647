/*
 * Holds one reward's experience, soft, hard and PvP money amounts, plus bonuses, and lets two
 * rewards be added or subtracted field by field. Setting Type also loads a sprite from Resources,
 * so Icon follows the type unless it is assigned afterwards.
 */
using UnityEngine;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class Reward
    {
        private RewardType _type;

        public Reward()
        {
        }

        [JsonFieldName(Name = "key")]
        public RewardType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                // The path is "RewardIco/Reward" followed by the enum value's ToString text;
                // Resources.Load gives null when no sprite sits at that path.
                Icon = Resources.Load<Sprite>("RewardIco/Reward" + _type);
            }
        }

        [JsonFieldName(Name = "exp")]
        public int Experience { get; set; }

        [JsonFieldName(Name = "soft")]
        public int SoftMoney { get; set; }

        [JsonFieldName(Name = "hard")]
        public int HardMoney { get; set; }

        [JsonFieldName(Name = "pvp")]
        public int PvpMoney { get; set; }

        [JsonFieldName(Name = "bonuses")]
        public Bonuses Bonuses { get; set; }

        public Sprite Icon { get; set; }

        /// <summary>
        /// Only the four counters are combined; Type, Icon and Bonuses come from the left operand,
        /// so a + b and b + a can differ. The initializer sets Type first, which loads an icon, and
        /// then Icon = a.Icon replaces it.
        /// </summary>
        public static Reward operator +(Reward a, Reward b)
        {
            return new Reward
            {
                Type = a.Type,
                Experience = a.Experience + b.Experience,
                HardMoney = a.HardMoney + b.HardMoney,
                PvpMoney = a.PvpMoney + b.PvpMoney,
                SoftMoney = a.SoftMoney + b.SoftMoney,
                Icon = a.Icon,
                Bonuses = a.Bonuses
            };
        }

        /// <summary>
        /// Same shape as +, so results can go negative: 5 soft minus 8 soft gives -3.
        /// </summary>
        public static Reward operator -(Reward a, Reward b)
        {
            return new Reward
            {
                Type = a.Type,
                Experience = a.Experience - b.Experience,
                HardMoney = a.HardMoney - b.HardMoney,
                PvpMoney = a.PvpMoney - b.PvpMoney,
                SoftMoney = a.SoftMoney - b.SoftMoney,
                Icon = a.Icon,
                Bonuses = a.Bonuses
            };
        }
    }
}
