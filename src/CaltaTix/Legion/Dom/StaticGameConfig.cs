/*
 * Holds the static game config: project tuning values and the socket server to connect to, each
 * member tagged with its JSON key.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class StaticGameConfig
    {
        public StaticGameConfig()
        {
        }

        [JsonFieldName("project")]
        public ProjectConfig Project { get; set; }

        [JsonFieldName("socket_server")]
        public ServerConfig Server { get; set; }
    }

    /// <summary>
    /// Project-wide tuning: damage factors, advertising limits and timeouts, chest slots, respawn
    /// and invincibility times, default kits, session lengths, first-payment multiplier and bomb
    /// timers.
    /// </summary>
    [Serializable]
    public class ProjectConfig
    {
        public ProjectConfig()
        {
        }

        [JsonFieldName("damage_factor")]
        public float DamageFactor { get; set; }

        [JsonFieldName("damage_headshot_factor")]
        public float DamageHeadshotFactor { get; set; }

        [JsonFieldName("advertising_count")]
        public int AdvertisingCount { get; set; }

        [JsonFieldName("advertising_count_timeout")]
        public int AdvertisingCountTimeout { get; set; }

        [JsonFieldName("advertising_view_timeout")]
        public int AdvertisingViewTimeout { get; set; }

        [JsonFieldName("chests_slots")]
        public int ChestsMaximumCap { get; set; }

        [JsonFieldName("game_respawn_seconds")]
        public int GameRespawnSeconds { get; set; }

        /// <summary>
        /// Marked optional, so when the key is absent the value stays at int's default of 0.
        /// </summary>
        [JsonFieldName("invincible_seconds", IsOptional = true)]
        public int InvincibleSeconds
        {
            get; set;
        }

        [JsonFieldName("user_kits_default")]
        public int UserKitsDefault { get; set; }

        [JsonFieldName("user_session_active_seconds")]
        public int UserSessionActiveSeconds { get; set; }

        [JsonFieldName("user_session_inactive_seconds")]
        public int UserSessionInactiveSeconds { get; set; }

        /// <summary>
        /// This and the two bomb values are public fields rather than properties, though they carry
        /// the same attribute.
        /// </summary>
        [JsonFieldName("first_payment_multiplier")]
        public int UserFirstPaymentMultiplayer;

        [JsonFieldName("bomb_plant_seconds")]
        public int BombPlantSeconds;

        [JsonFieldName("bomb_diffuse_seconds")]
        public int BombDiffuseSeconds;
    }
}
