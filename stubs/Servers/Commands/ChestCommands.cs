// Stand-in for the Quark server: the answers to the commands of chests, daily bonus, ads, offers and payments.
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class ChestCommands
    {
        public static void Register(QuarkServer server, Store store)
        {
        }
    }
}
