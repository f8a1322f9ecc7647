/*
 * Holds a player's lifetime stats as read from JSON: kills, deaths, wins, games played,
 * multi-kill, grenade, headshot, long-shot, suicide, assist and melee counts, time played, and the
 * last hard-currency payment stamp. Every setter is private, so other code can only read the
 * values.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class StatisticsProfile
    {
        public StatisticsProfile()
        {
        }

        [JsonFieldName(Name = "kill_count")]
        public int KillCount { get; private set; }

        [JsonFieldName(Name = "death_count")]
        public int DeathCount { get; private set; }

        [JsonFieldName(Name = "win_count")]
        public int WinCount { get; private set; }

        [JsonFieldName(Name = "play_count")]
        public int TotalPlayCount { get; private set; }

        [JsonFieldName(Name = "double_kill_count")]
        public int DoubleKillCount { get; private set; }

        [JsonFieldName(Name = "grenade_kill_count")]
        public int GrenadeKills { get; private set; }

        [JsonFieldName(Name = "headshot_count")]
        public int Headshots { get; private set; }

        [JsonFieldName(Name = "long_shot_count")]
        public int Longshots { get; private set; }

        [JsonFieldName(Name = "triple_kill_count")]
        public int TripleKillCount { get; private set; }

        /// <summary>
        /// Total play time and time spent in rooms come from separate keys; each is an int count of
        /// seconds.
        /// </summary>
        [JsonFieldName(Name = "play_seconds_count")]
        public int PlaySeconds { get; private set; }

        [JsonFieldName(Name = "play_room_seconds_count")]
        public int PlayRoomSeconds { get; private set; }

        /// <summary>
        /// Stored as a long, unlike the other stats, and left as a raw stamp with no date
        /// conversion here.
        /// </summary>
        [JsonFieldName(Name = "last_hard_payment_date")]
        public long LastPayStamp { get; private set; }

        [JsonFieldName(Name = "self_kill_count")]
        public int SuicideCount { get; private set; }

        [JsonFieldName(Name = "assist_count")]
        public int AssistCount { get; private set; }

        [JsonFieldName(Name = "melee_kill_count")]
        public int MeleeKillCount { get; private set; }
    }
}
