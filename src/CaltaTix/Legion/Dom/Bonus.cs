/*
 * Reward amounts of one bonus source, mapped from the JSON keys exp, soft, hard and pvp.
 */
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class Bonus
    {
        [JsonFieldName(Name = "exp")]
        public int Experience { get; set; }

        [JsonFieldName(Name = "soft")]
        public int SoftMoney { get; set; }

        [JsonFieldName(Name = "hard")]
        public int HardMoney { get; set; }

        [JsonFieldName(Name = "pvp")]
        public int PvpMoney { get; set; }
    }
}
