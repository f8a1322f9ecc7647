/*
 * Groups two timed states read from JSON: the time booster and the advertising chest.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class Timers
    {
        public Timers()
        {
        }

        [JsonFieldName(Name = "time_booster")]
        public TimeBooster TimeBooster { get; private set; }

        /// <summary>
        /// A public field, unlike TimeBooster, so any code can replace it.
        /// </summary>
        [JsonFieldName(Name = "advertising_chest")]
        public AdvertisingChest Chest;
    }
}
