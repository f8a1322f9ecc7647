using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion
{
    /// <summary>
    /// What every clan record carries: id, name and tag.
    /// </summary>
    [Serializable]
    public class ClanBase
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        [JsonFieldName(Name = "tag")]
        public string Tag { get; private set; }

        /// <summary>
        /// The tag in brackets as rich text, e.g. "[ABC]" in orange.
        /// </summary>
        public string ColoredTagBrackets
        {
            get { return "<color=orange>[" + Tag + "]</color>"; }
        }
    }
}
