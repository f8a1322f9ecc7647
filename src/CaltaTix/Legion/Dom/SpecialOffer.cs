/*
 * Describes a limited offer: a numeric code, a list of rewards and an expiry timestamp. A static
 * set records which codes have been shown, shared by every instance for the life of the process,
 * so showing one offer marks all offers with the same code.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class SpecialOffer
    {
        public SpecialOffer()
        {
            SpecialOfferCode = -1;
            // A fresh instance shares one static empty list, so Rewards is never null until it is
            // reassigned.
            Rewards = _defaultList;
        }

        private static List<UserReward> _defaultList = new List<UserReward>(0);

        /// <summary>
        /// Its code of -1 makes IsEmpty true, so it can serve as a "no offer" value.
        /// </summary>
        public static SpecialOffer Default = new SpecialOffer();
        private static HashSet<int> _presentedOfferCodes = new HashSet<int>();

        [JsonFieldName("key")]
        public int SpecialOfferCode { get; private set; }

        [JsonFieldName("reward")]
        public List<UserReward> Rewards { get; private set; }

        [JsonFieldName("exp_date")]
        public long ExpirationDateSeconds { get; private set; }

        public bool IsEmpty
        {
            get { return SpecialOfferCode == -1; }
        }

        /// <summary>
        /// ExpirationDateSeconds is treated as a Unix timestamp and converted through
        /// Utilities.UnixTimeStampToDateTime.
        /// </summary>
        public DateTime ExpirationDate
        {
            get { return Utilities.UnixTimeStampToDateTime(ExpirationDateSeconds); }
        }

        public bool NeverBeenShown
        {
            // True until SetShown has been called on any instance with this code.
            get { return !_presentedOfferCodes.Contains(SpecialOfferCode); }
        }

        public void SetShown()
        {
            // Adding a code twice has no effect, since HashSet ignores duplicates.
            _presentedOfferCodes.Add(SpecialOfferCode);
        }
    }
}
