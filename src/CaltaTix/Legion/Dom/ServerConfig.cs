/*
 * Describes one socket server entry, tagged with JSON keys: name, address, port, Photon id and
 * cloud region, an optional event, and a version string. Every setter is private except Version's,
 * so code outside the class can change only Version.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    public class ServerConfig
    {
        public ServerConfig()
        {
        }

        [JsonFieldName("name")]
        public string ServerName { get; private set; }

        [JsonFieldName("ip")]
        public string IP { get; private set; }

        [JsonFieldName("port")]
        public int Port { get; private set; }

        [JsonFieldName("photon")]
        public string PhotonId { get; private set; }

        [JsonFieldName("photon_region")]
        public CloudRegionCode PhotonRegion { get; private set; }

        [JsonFieldName("event", IsOptional = true)]
        public GameEvent Event { get; private set; }

        [JsonFieldName("version")]
        public string Version { get; set; }
    }

}
