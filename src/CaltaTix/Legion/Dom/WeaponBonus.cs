/*
 * Holds a weapon bonus: experience and soft money amounts, each tagged with its JSON key.
 */
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class WeaponBonus
    {
        public WeaponBonus()
        {
        }

        [JsonFieldName(Name = "exp")]
        public int Expiriences { get; private set; }

        [JsonFieldName(Name = "soft")]
        public int Soft { get; private set; }
    }
}
