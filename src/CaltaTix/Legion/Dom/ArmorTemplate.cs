/*
 * Static armor stats mapped from server JSON by key.
 */
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class ArmorTemplate
    {
        [JsonFieldName("id")]
        public int Id { get; private set; }
        [JsonFieldName("name")]
        public string Name { get; private set; }
        [JsonFieldName("percent_resist")]
        public float Resist { get; private set; }
        /// <summary>
        /// The JSON key "count" fills Durability.
        /// </summary>
        [JsonFieldName("count")]
        public int Durability { get; private set; }
        [JsonFieldName("display_rating")]
        public int DisplayRating { get; private set; }
        [JsonFieldName("required_level")]
        public int RequiredLevel { get; private set; }
    }
}
