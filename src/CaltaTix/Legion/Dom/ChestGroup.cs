/*
 * Holds the chest lists read from JSON: profiles under "unlimited" and "limited", each kept as a
 * separate list.
 */
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class ChestGroup
    {
        [JsonFieldName(Name = "unlimited")]
        public List<ChestProfile> Unlimited { get; private set; }

        [JsonFieldName(Name = "limited")]
        public List<ChestProfile> Limited { get; private set; }
    }
}
