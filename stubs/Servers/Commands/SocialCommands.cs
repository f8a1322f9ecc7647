// Stand-in for the Quark server: the answers to the commands of clans, chat and notifications.
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class SocialCommands
    {
        public static void Register(QuarkServer server, Store store)
        {
        }
    }
}
