// Stand-in for the Quark server: the answers to the commands of the main menu shell (profile, level up, rewards).
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class ShellCommands
    {
        public static void Register(QuarkServer server, Store store)
        {
        }
    }
}
