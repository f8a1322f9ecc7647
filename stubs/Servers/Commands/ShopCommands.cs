// Stand-in for the Quark server: the answers to the commands of the shop, inventory, kits, customization and the menu tutorial.
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class ShopCommands
    {
        public static void Register(QuarkServer server, Store store)
        {
        }
    }
}
