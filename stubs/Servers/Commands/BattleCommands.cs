// Stand-in for the Quark server: the answers to the commands of the battle: kills, actions, items, bomb events.
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class BattleCommands
    {
        public static void Register(QuarkServer server, Store store)
        {
        }
    }
}
