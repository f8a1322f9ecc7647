using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// One possible reward of a chest. Id is the item id for item rewards; Count is the amount for
    /// currencies and the quantity or minutes for items.
    /// </summary>
    [Serializable]
    public class ChestItemTemplate
    {
        [JsonFieldName(Name = "reward_type")]
        public UserRewardType Type { get; private set; }

        [JsonFieldName(Name = "value")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "count")]
        public int Count { get; private set; }
    }
}
