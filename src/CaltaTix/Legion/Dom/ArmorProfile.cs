/*
 * Rental state of an owned armor item from server JSON. An expire_at of zero or less means the
 * item is not rented and so never expires. GetActive needs both the server's active flag and an
 * unexpired rental.
 */
using System;
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class ArmorProfile
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "expire_at")]
        public long ExpireAt { get; private set; }

        [JsonFieldName(Name = "active")]
        public bool IsActive { get; private set; }

        public bool GetActive()
        {
            return IsActive && !IsExpired;
        }

        public DateTime ExpirationDate
        {
            get
            {
                return Utilities.UnixTimeStampToDateTime(ExpireAt);
            }
        }

        public bool IsExpired
        {
            get
            {
                // Compares against server time, not the device clock.
                return IsRented && ServerUtcTime.Now > ExpirationDate;
            }
        }

        public bool IsRented
        {
            get
            {
                return ExpireAt > 0;
            }
        }
    }
}
