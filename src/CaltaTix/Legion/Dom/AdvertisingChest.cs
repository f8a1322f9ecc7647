/*
 * Advertising chest state read from server JSON, with dates kept as int Unix timestamps.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class AdvertisingChest
    {
        [JsonFieldName(Name = "active")]
        public bool Active { get; private set; }

        [JsonFieldName(Name = "advertising")]
        public bool Advertising { get; private set; }

        [JsonFieldName(Name = "started_date")]
        public int AdvertisingStartDate { get; private set; }
        
        [JsonFieldName(Name = "available_date")]
        public int AdvertisingAvailableDate { get; private set; }

        /// <summary>
        /// Converts available_date, not started_date, through Utilities.UnixTimeStampToDateTime.
        /// </summary>
        public DateTime AdvertisingDateExpiredDate
        {
            get
            {
                return Utilities.UnixTimeStampToDateTime(AdvertisingAvailableDate);
            }
        }
    }
}
