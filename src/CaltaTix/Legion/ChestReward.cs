using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion
{
    /// <summary>
    /// A chest dropped to a player at the end of a round; ChestId 0 means no chest.
    /// </summary>
    [Serializable]
    public class ChestReward
    {
        [JsonFieldName(Name = "user_id")]
        public int UserId { get; private set; }

        [JsonFieldName(Name = "chest_id")]
        public int ChestId { get; private set; }
    }
}
