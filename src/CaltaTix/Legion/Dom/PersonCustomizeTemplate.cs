/*
 * Holds one customization item's static data as the server's JSON sends it; each property is
 * filled from the field named in its JsonFieldName attribute, and nothing in the class changes it
 * afterwards.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Static definition of a personal customization item such as a helmet.
    /// </summary>
    [Serializable]
    public class PersonCustomizeTemplate
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        [JsonFieldName(Name = "type")]
        public PersonalItemType CustomizeType { get; private set; }

        /// <summary>
        /// Bonus is the one field here marked optional, so item records may leave it out.
        /// </summary>
        [JsonFieldName(Name = "bonus", IsOptional = true)]
        public Bonus Bonus { get; private set; }

        [JsonFieldName(Name = "display_rating")]
        public int DisplayRating { get; private set; }

        [JsonFieldName(Name = "required_level")]
        public int RequiredLevel { get; private set; }
    }
}
