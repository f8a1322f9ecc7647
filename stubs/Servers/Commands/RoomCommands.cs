// Stand-in for the Quark server: the answers to the commands of matchmaking: rooms and custom games.
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class RoomCommands
    {
        public static void Register(QuarkServer server, Store store)
        {
        }
    }
}
