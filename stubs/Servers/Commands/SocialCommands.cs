// Stand-in for the Quark server: the answers to the commands of clans, chat and notifications.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace LegionServers
{
    /// <summary>
    /// Clans live in the server's memory, read once from data/clans.json with the other players
    /// (ids 11 and up) and the player's notifications. Players outside a clan accept an invite at
    /// once. Roles are the client's ClanRole: 0 owner, 1 admin, 2 moderator, 3 member; a smaller
    /// role outranks a larger one.
    /// </summary>
    public static class SocialCommands
    {
        /// <summary>The client's QuarkError codes of the refusals below.</summary>
        public const int InvalidMessageFormat = 1, ClanCreateUserInClan = 70, ClanCreateCantCreate = 701, ClanCreateInvalidParams = 702,
            ClanCreateTagExist = 703, FailJoinClan = 71, FailInviteClan = 72, FailLeaveClan = 73, FailKickUserClan = 74,
            FailChangeRoleClan = 75, FailSetMessageClan = 76, FailSendChatClan = 77, CannotSendChatMessage = 200,
            CannotChatMuteUser = 201, CannotChatUnmuteUser = 203;

        private const int Owner = 0, Admin = 1, Member = 3;

        /// <summary>The profile's clan_id of a player with no clan who may create one.</summary>
        private const int NoClan = -1;

        private const int ChatClan = 2;

        public static void Register(QuarkServer server, Store store)
        {
            JsonObject data = null;
            object gate = new object();
            System.Func<JsonObject> world = () => data ?? (data = store.Read("clans.json").AsObject());

            server.Authorized += connection =>
            {
                lock (gate)
                {
                    JsonObject clan = PlayerClan(world(), store);
                    if (clan != null)
                        connection.Send("ClanUpdate", Full(clan));
                    connection.Send("Notifications", world()["notifications"].DeepClone());
                }
            };

            server.On("ClanCreate", (connection, parameters) =>
            {
                lock (gate)
                {
                    string name = ((string)parameters["name"] ?? string.Empty).Trim();
                    string tag = (string)parameters["tag"] ?? string.Empty;
                    int clanId = (int)store.Profile["clan_id"];
                    if (clanId > 0)
                        connection.SendError(ClanCreateUserInClan, "Already in a clan");
                    else if (clanId != NoClan)
                        connection.SendError(ClanCreateCantCreate, "The clan is not bought");
                    else if (name.Length == 0 || tag.Length == 0 || tag.Contains(' '))
                        connection.SendError(ClanCreateInvalidParams, "Invalid clan name or tag");
                    else if (Clans(world()).Any(c => (string)c["tag"] == tag))
                        connection.SendError(ClanCreateTagExist, "Clan tag exists");
                    else
                    {
                        var clan = new JsonObject
                        {
                            ["id"] = Clans(world()).Select(c => (int)c["id"]).DefaultIfEmpty(100).Max() + 1,
                            ["name"] = name, ["tag"] = tag, ["message"] = string.Empty, ["max_members"] = 30, ["score"] = 0,
                            ["members"] = new JsonArray(Self(store, Owner))
                        };
                        world()["clans"].AsArray().Add(clan);
                        JoinAndPush(connection, store, clan);
                    }
                }
            });

            server.On("ClanJoin", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = FindClan(world(), (int?)parameters["clan_id"] ?? 0);
                    bool invited = clan != null && Notifications(world()).Any(n => !(bool)n["read"] && (int)n["data"]["clan"]["id"] == (int)clan["id"]);
                    if ((int)store.Profile["clan_id"] > 0 || !invited || Members(clan).Count >= (int)clan["max_members"])
                    {
                        connection.SendError(FailJoinClan, "Cannot join the clan");
                        return;
                    }
                    Members(clan).Add(Self(store, Member));
                    JoinAndPush(connection, store, clan);
                }
            });

            server.On("ClanLeave", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = PlayerClan(world(), store);
                    JsonObject me = clan == null ? null : FindMember(clan, PlayerId(store));
                    // The owner leaves only as the last member, which deletes the clan.
                    if (me == null || ((int)me["role"] == Owner && Members(clan).Count > 1))
                    {
                        connection.SendError(FailLeaveClan, "Cannot leave the clan");
                        return;
                    }
                    Members(clan).Remove(me);
                    if (Members(clan).Count == 0)
                        world()["clans"].AsArray().Remove(clan);
                    store.UpdateProfile(profile => profile["clan_id"] = NoClan);
                    connection.Send("ClanUpdate", new JsonObject { ["id"] = NoClan });
                }
            });

            server.On("ClanKick", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = PlayerClan(world(), store);
                    JsonObject target = clan == null ? null : FindMember(clan, (int?)parameters["user_id"] ?? 0);
                    if (target == null || !Outranks(clan, store, target))
                    {
                        connection.SendError(FailKickUserClan, "Cannot kick the player");
                        return;
                    }
                    Members(clan).Remove(target);
                    world()["players"].AsArray().Add(new JsonObject
                    {
                        ["user_id"] = (int)target["user_id"], ["username"] = (string)target["username"],
                        ["level"] = (int)target["level"], ["online"] = (bool)target["online"]
                    });
                    connection.Send("ClanUpdateMembers", Members(clan).DeepClone());
                }
            });

            server.On("ClanInvite", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = PlayerClan(world(), store);
                    JsonObject me = clan == null ? null : FindMember(clan, PlayerId(store));
                    JsonNode player = world()["players"].AsArray().FirstOrDefault(p => (int)p["user_id"] == ((int?)parameters["user_id"] ?? 0));
                    if (me == null || (int)me["role"] > 2 || player == null || Members(clan).Count >= (int)clan["max_members"])
                    {
                        connection.SendError(FailInviteClan, "Cannot invite the player");
                        return;
                    }
                    connection.Send("ClanInvite", new JsonObject());
                    // The invited player accepts at once.
                    world()["players"].AsArray().Remove(player);
                    player["role"] = Member;
                    Members(clan).Add(player);
                    connection.Send("ClanUpdateMembers", Members(clan).DeepClone());
                }
            });

            server.On("ClanChangeRole", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = PlayerClan(world(), store);
                    JsonObject target = clan == null ? null : FindMember(clan, (int?)parameters["user_id"] ?? 0);
                    int role = (int?)parameters["role"] ?? -1;
                    // Only an owner or admin who outranks the member gives a role, up to their own (never owner).
                    if (target == null || !Outranks(clan, store, target) || role <= Owner || role > Member
                        || role < RoleOf(clan, store) || RoleOf(clan, store) > Admin)
                    {
                        connection.SendError(FailChangeRoleClan, "Cannot change the role");
                        return;
                    }
                    target["role"] = role;
                    connection.Send("ClanUpdateMembers", Members(clan).DeepClone());
                }
            });

            server.On("ClanSetMessage", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = PlayerClan(world(), store);
                    if (clan == null || RoleOf(clan, store) > Admin)
                    {
                        connection.SendError(FailSetMessageClan, "Cannot set the clan message");
                        return;
                    }
                    clan["message"] = (string)parameters["message"] ?? string.Empty;
                    connection.Send("ClanUpdate", Full(clan));
                }
            });

            server.On("ClanList", (connection, parameters) =>
            {
                lock (gate)
                {
                    int page = (int?)parameters["page"] ?? 0;
                    int per = (int?)parameters["per"] ?? 20;
                    var list = new JsonArray();
                    foreach (JsonObject clan in Clans(world()).OrderByDescending(c => (int)c["score"]).Skip(page * per).Take(per))
                    {
                        JsonObject item = Full(clan);
                        item.Remove("members");
                        item.Remove("message");
                        list.Add(item);
                    }
                    connection.Send("ClanList", list);
                }
            });

            server.On("ClanInfo", (connection, parameters) =>
            {
                lock (gate)
                {
                    JsonObject clan = FindClan(world(), (int?)parameters["id"] ?? 0);
                    if (clan == null)
                        connection.SendError(InvalidMessageFormat, "Unknown clan");
                    else
                        connection.Send("ClanInfo", Full(clan));
                }
            });

            server.On("NotificationRead", (connection, parameters) =>
            {
                lock (gate)
                {
                    var ids = new HashSet<int>();
                    foreach (JsonNode id in parameters["ids"] as JsonArray ?? new JsonArray())
                        ids.Add((int)id);
                    foreach (JsonNode notification in Notifications(world()))
                        if (ids.Contains((int)notification["id"]))
                            notification["read"] = true;
                    connection.Send("Notifications", world()["notifications"].DeepClone());
                }
            });

            server.On("ChatMessage", (connection, parameters) =>
            {
                lock (gate)
                {
                    string message = (string)parameters["message"] ?? string.Empty;
                    int channel = (int?)parameters["channel"] ?? 0;
                    if (message.Trim().Length == 0)
                        connection.SendError(CannotSendChatMessage, "Empty message");
                    else if (channel == ChatClan && PlayerClan(world(), store) == null)
                        connection.SendError(FailSendChatClan, "Not in a clan");
                    else
                        connection.Send("ChatMessage", new JsonObject
                        {
                            ["user_id"] = PlayerId(store), ["username"] = (string)store.Profile["username"],
                            ["message"] = message, ["channel"] = channel
                        });
                }
            });

            server.On("ChatMuteUser", (connection, parameters) =>
            {
                lock (gate)
                {
                    int userId = (int?)parameters["user_id"] ?? 0;
                    bool flag = (bool?)parameters["flag"] ?? false;
                    bool known = Clans(world()).Any(c => FindMember(c, userId) != null)
                        || world()["players"].AsArray().Any(p => (int)p["user_id"] == userId);
                    if (!known || userId == PlayerId(store))
                    {
                        connection.SendError(flag ? CannotChatMuteUser : CannotChatUnmuteUser, "Cannot mute the player");
                        return;
                    }
                    connection.Send("ChatMuteUser", new JsonObject { ["user_id"] = userId, ["flag"] = flag, ["channel"] = (int?)parameters["channel"] ?? 0 });
                }
            });
        }

        private static IEnumerable<JsonObject> Clans(JsonObject world)
        {
            return world["clans"].AsArray().Select(c => c.AsObject()).ToList();
        }

        private static IEnumerable<JsonNode> Notifications(JsonObject world)
        {
            return world["notifications"].AsObject().Select(pair => pair.Value);
        }

        private static JsonArray Members(JsonObject clan)
        {
            return clan["members"].AsArray();
        }

        private static JsonObject FindClan(JsonObject world, int id)
        {
            return Clans(world).FirstOrDefault(c => (int)c["id"] == id);
        }

        private static JsonObject FindMember(JsonObject clan, int userId)
        {
            return Members(clan).Select(m => m.AsObject()).FirstOrDefault(m => (int)m["user_id"] == userId);
        }

        private static int PlayerId(Store store)
        {
            return (int)store.Profile["id"];
        }

        private static JsonObject PlayerClan(JsonObject world, Store store)
        {
            return FindClan(world, (int)store.Profile["clan_id"]);
        }

        private static int RoleOf(JsonObject clan, Store store)
        {
            return (int)FindMember(clan, PlayerId(store))["role"];
        }

        /// <summary>True when the player's role is above the member's (and the member is not the player).</summary>
        private static bool Outranks(JsonObject clan, Store store, JsonObject member)
        {
            return (int)member["user_id"] != PlayerId(store) && RoleOf(clan, store) < (int)member["role"];
        }

        private static JsonObject Self(Store store, int role)
        {
            return new JsonObject
            {
                ["user_id"] = PlayerId(store), ["username"] = (string)store.Profile["username"],
                ["level"] = (int)store.Profile["level"], ["role"] = role, ["online"] = true
            };
        }

        /// <summary>A copy of the clan as the client reads it, with its member count.</summary>
        private static JsonObject Full(JsonObject clan)
        {
            JsonObject copy = clan.DeepClone().AsObject();
            copy["members_count"] = Members(clan).Count;
            return copy;
        }

        private static void JoinAndPush(QuarkConnection connection, Store store, JsonObject clan)
        {
            store.UpdateProfile(profile => profile["clan_id"] = (int)clan["id"]);
            connection.Send("ClanUpdate", Full(clan));
        }
    }
}
