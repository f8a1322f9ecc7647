// Stand-in for the Quark server: the answers to the commands of the main menu shell (profile, level up, rewards).
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class ShellCommands
    {
        /// <summary>The client's QuarkError.NameDidNotChanged.</summary>
        public const int NameDidNotChanged = 13;

        public static void Register(QuarkServer server, Store store)
        {
            // A new nickname: refused when empty or the same as the current one, else stored and the profile pushed.
            server.On("UserUsername", (connection, parameters) =>
            {
                string username = ((string)parameters["username"] ?? string.Empty).Trim();
                if (username.Length == 0 || username == (string)store.Profile["username"])
                {
                    connection.SendError(NameDidNotChanged, "Name did not change");
                    return;
                }
                store.UpdateProfile(profile => profile["username"] = username);
                connection.Send("UpdateProfile", store.Profile.DeepClone());
            });
        }

        /// <summary>
        /// Pushes {"action": action, "data": data} to every signed-in client, as the server does on its
        /// own (a level up after a battle, say); returns how many got it.
        /// </summary>
        public static int Push(QuarkServer server, string action, JsonNode data)
        {
            int sent = 0;
            lock (server.Connections)
            {
                foreach (QuarkConnection connection in server.Connections)
                {
                    if (connection.CryptoKey == null)
                        continue;
                    try
                    {
                        connection.Send(action, data == null ? null : data.DeepClone());
                        sent++;
                    }
                    catch (IOException) { }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                }
            }
            return sent;
        }
    }
}
