using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Contains information about room player
    /// </summary>
    public class QuarkRoomPlayer
    {
        /// <summary>
        /// User id
        /// </summary>
        [JsonFieldName("id")]
        public int Id { get; set; }
        /// <summary>
        /// User name
        /// </summary>
        [JsonFieldName("username")]
        public string Name { get; set; }
        /// <summary>
        /// Level
        /// </summary>
        [JsonFieldName("level")]
        public int Rank { get; set; }
        /// <summary>
        /// How much user killed others in current match.
        /// </summary>
        [JsonFieldName("kill_count")]
        public int KillCount { get; set; }
        /// <summary>
        /// How much user was killed in current match.
        /// </summary>
        [JsonFieldName("death_count")]
        public int DeathCount { get; set; }
        /// <summary>
        /// Team Id
        /// </summary>
        [JsonFieldName("team")]
        public int Team { get; set; }
        /// <summary>
        /// Photon room's user id.
        /// </summary>
        [JsonFieldName("photon_id")]
        public int PhotonId { get; set; }
        /// <summary>
        /// Is waiting or playing
        /// </summary>
        [JsonFieldName("active")]
        public bool IsActive { get; set; }
        /// <summary>
        /// Get clan if exist
        /// </summary>
        [JsonFieldName("clan", IsOptional = true)]
        public ClanBase Clan { get; set; }

        /// <summary>
        /// Died and need to respawn
        /// </summary>
        public bool IsWasted { get; set; }


        /// <summary>
        /// Example: a player in a clan shows as the clan's bracketed colored tag, a space, and the
        /// name; without a clan, just the name.
        /// </summary>
        public string NameWithClan
        {
            get
            {
                return Clan != null ? Clan.ColoredTagBrackets + " " + Name : Name;
            }
        }

        /// <summary>
        /// Is this player is local player
        /// </summary>
        /// <returns></returns>
        public bool IsLocal()
        {
            // Matches by Photon player ID, so this is only meaningful while connected to the
            // Photon room this player entry belongs to.
            return PhotonNetwork.player.ID == PhotonId;
        }

        /// <summary>
        /// Check if current user ally for player.
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public bool IsAlly(QuarkRoomPlayer player)
        {
            // Compares team numbers only, so every player counts as an ally of themselves, and the
            // result does not depend on IsTeamsRequired.
            return player.Team == Team;
        }
    }
}
