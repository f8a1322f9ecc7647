/*
 * Gives a server-aligned clock: Now is local DateTime.Now minus the deviation stored through
 * ClientTimeDeviation, and Seconds converts that to a Unix timestamp.
 */
using UnityEngine;
using System;
using Legion;

namespace CaltaTix.Legion
{
	public static class ServerUtcTime
	{
        public static System.TimeSpan _clientTimeDeviation = new System.TimeSpan(0);
        public static TimeSpan ClientTimeDeviation {
            set {
                _clientTimeDeviation = value;
            }
        }
        public static DateTime Now {
			get { return DateTime.Now - _clientTimeDeviation; }
		}

        public static double Seconds {
            get {
                return Utilities.DateTimeToUnixTimestamp(Now);
            }
        }
	}
}
