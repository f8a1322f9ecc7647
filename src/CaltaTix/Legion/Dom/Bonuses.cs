/*
 * Groups one Bonus per source: premium, time booster, weapon and base. These are public fields,
 * not properties.
 */
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class Bonuses
    {
        [JsonFieldName(Name = "premium")]
        public Bonus Premium;

        [JsonFieldName(Name = "time_booster")]
        public Bonus TimeBooster;

        [JsonFieldName(Name = "weapon")]
        public Bonus Weapon;

        [JsonFieldName(Name = "base")]
        public Bonus Base;
    }
}
