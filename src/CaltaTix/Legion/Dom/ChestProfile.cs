/*
 * One chest entry from JSON: its id, a count, and the open_date value stored in a long field.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class ChestProfile
    {
        [JsonFieldName("id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "count")]
        public int Count { get; private set; }

        [JsonFieldName(Name = "open_date")] public long BeginOpeningTimestamp;

    }
}
