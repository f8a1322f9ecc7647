/*
 * One reward entry: its type, an optional source, a value and a count.
 */
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class UserReward
    {
        public UserReward()
        {
        }

        [JsonFieldName(Name = "reward_type")]
        public UserRewardType RewardType { get; private set; }

        [JsonFieldName(Name = "action_type", IsOptional = true)]
        public RewardSource Source { get; private set; }

        [JsonFieldName(Name = "value")]
        public int Value { get; private set; }

        [JsonFieldName(Name = "count")]
        public int Count { get; private set; }

        /// <summary>
        /// Gives Value a second name; it reads no separate field.
        /// </summary>
        public int MoneyCount
        {
            get { return Value; }
        }
    }
}
