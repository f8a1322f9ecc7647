using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// An in-app purchase from the server's payment list. InappId is the store product id; Value is
    /// the currency amount, or the special offer code for InappType.Offer.
    /// </summary>
    [Serializable]
    public class InappOffer
    {
        [JsonFieldName(Name = "inapp_id")]
        public string InappId { get; private set; }

        [JsonFieldName(Name = "type")]
        public InappType Type { get; private set; }

        [JsonFieldName(Name = "value")]
        public int Value { get; private set; }
    }
}
