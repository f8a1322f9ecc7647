// Stand-in for the Quark server: the answers to the commands of the battle: kills, actions, items, bomb events.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class BattleCommands
    {
        /// <summary>The client's RoomEvent codes that these answers push.</summary>
        public const int PlayerJoined = 7, PlayerKill = 9, RoomData = 10, PlayerRespawn = 12, RespawnAllowed = 13;

        /// <summary>The client's QuarkError codes of the refusals.</summary>
        public const int CannotRoomAction = 27, CannotUseItem = 28, WeaponPickFailed = 33;

        private sealed class BattleRoom
        {
            public JsonObject Room;
            public readonly Dictionary<string, int> Drops = new Dictionary<string, int>();
        }

        private static readonly Dictionary<QuarkServer, BattleRoom> Rooms = new Dictionary<QuarkServer, BattleRoom>();

        public static void Register(QuarkServer server, Store store)
        {
            // The map is loaded: the room as it stands (the player in it, active, running), respawn allowed.
            server.On("RoomLoaded", (connection, parameters) =>
            {
                // The room the player was matched into (RoomCommands); a player who joined the
                // Photon room alone gets a plain deathmatch room.
                JsonObject room = RoomCommands.Loaded(server, connection, (int)parameters["photon_id"]);
                JsonObject profile = store.Profile;
                int id = (int)profile["id"];
                room = room ?? new JsonObject
                {
                    ["id"] = 1, ["room_type"] = 1, ["room_logic"] = 1, ["state"] = 1, ["current_second"] = 0,
                    ["respawn_seconds"] = 10, ["is_team_required"] = false, ["room_type_data"] = new JsonArray(50),
                    ["custom"] = false,
                    ["settings"] = new JsonObject
                    {
                        ["map_id"] = 1, ["round_seconds"] = 600, ["hardcore"] = false, ["handshoot"] = false,
                        ["public"] = true, ["map_changable"] = false, ["knife_only"] = false
                    },
                    ["users"] = new JsonObject { [id.ToString()] = RoomPlayer(id, (string)profile["username"], (int)profile["level"], 0, (int)parameters["photon_id"]) }
                };
                lock (Rooms)
                    Rooms[server] = new BattleRoom { Room = room };
                SendEvent(connection, RoomData, room.DeepClone());
                SendEvent(connection, RespawnAllowed, new JsonObject());
            });
            // Action 1 is a respawn: the player is back in the room's play.
            server.On("RoomAction", (connection, parameters) =>
            {
                if ((int?)parameters["Action"] != 1 || Room(server) == null)
                {
                    connection.SendError(CannotRoomAction, "Cannot do this room action");
                    return;
                }
                SendEvent(connection, PlayerRespawn, new JsonObject { ["id"] = (int)store.Profile["id"], ["invincible_expire_at"] = 0 });
                // The next life may be asked for once this one ends.
                SendEvent(connection, RespawnAllowed, new JsonObject());
            });
            // The sender killed User_id: the kill is pushed; a dropped weapon is kept for a pick.
            server.On("RoomKill", (connection, parameters) =>
            {
                BattleRoom room = Room(server);
                if (room == null)
                {
                    connection.SendError(CannotRoomAction, "Not in a room");
                    return;
                }
                string hash = (string)parameters["Dropped_weapon_hash"];
                if (!string.IsNullOrEmpty(hash))
                    lock (Rooms)
                        room.Drops[hash] = (int)parameters["Dropped_weapon_id"];
                SendEvent(connection, PlayerKill, new JsonObject
                {
                    ["user_id"] = (int)store.Profile["id"], ["killed_user_id"] = (int)parameters["User_id"],
                    ["weapon_id"] = (int)parameters["Weapon_id"], ["kill_event"] = (int)parameters["Kill_event"]
                });
            });
            // A dropped weapon is picked once: the weapon's profile (the dropper's copy) is pushed.
            server.On("RoomWeaponPick", (connection, parameters) =>
            {
                BattleRoom room = Room(server);
                string hash = (string)parameters["Weapon_hash"] ?? string.Empty;
                int weaponId;
                lock (Rooms)
                {
                    if (room == null || !room.Drops.TryGetValue(hash, out weaponId))
                    {
                        connection.SendError(WeaponPickFailed, "No such dropped weapon");
                        return;
                    }
                    room.Drops.Remove(hash);
                }
                JsonNode weapon = store.Profile["weapons"][weaponId.ToString()];
                connection.Send("PickedWeapon", weapon != null ? weapon.DeepClone() : new JsonObject
                {
                    ["id"] = weaponId, ["user_id"] = 0, ["durability"] = 1.0, ["kill_count"] = 0, ["expiration_date"] = 0,
                    ["camouflage_id"] = -1, ["bought_camouflage"] = new JsonArray(), ["bought_gadgets"] = new JsonArray(),
                    ["equipped_gadgets"] = new JsonArray()
                });
            });
            // A medkit or grenade of the profile is spent: its counter goes down by one.
            server.On("UseItem", (connection, parameters) =>
            {
                JsonObject item = null;
                store.UpdateProfile(profile =>
                {
                    item = profile["items"][((int?)parameters["id"] ?? 0).ToString()] as JsonObject;
                    if (item != null && (int)item["count"] > 0)
                        item["count"] = (int)item["count"] - 1;
                    else
                        item = null;
                });
                if (item == null)
                    connection.SendError(CannotUseItem, "Cannot use this item");
                else
                    connection.Send("UpdateCounter", item.DeepClone());
            });
        }

        /// <summary>
        /// Another player enters the room of the loaded map (standing in for another client's
        /// RoomJoin): PlayerJoined is pushed to the signed-in clients.
        /// </summary>
        public static void AddRoomPlayer(QuarkServer server, int id, string name, int team, int photonId)
        {
            BattleRoom room = Room(server);
            JsonObject player = RoomPlayer(id, name, 1, team, photonId);
            lock (Rooms)
                ((JsonObject)room.Room["users"])[id.ToString()] = player.DeepClone();
            ShellCommands.Push(server, "RoomEvent", new JsonObject { ["event"] = PlayerJoined, ["data"] = player });
        }

        /// <summary>
        /// Another player's client reports his kill (standing in for its RoomKill): a dropped weapon
        /// is kept for a pick, and the kill is pushed to the signed-in clients.
        /// </summary>
        public static void AddRoomKill(QuarkServer server, int killerId, int victimId, int weaponId, int killEvent, string droppedHash, int droppedId)
        {
            BattleRoom room = Room(server);
            if (!string.IsNullOrEmpty(droppedHash))
                lock (Rooms)
                    room.Drops[droppedHash] = droppedId;
            ShellCommands.Push(server, "RoomEvent", new JsonObject
            {
                ["event"] = PlayerKill,
                ["data"] = new JsonObject { ["user_id"] = killerId, ["killed_user_id"] = victimId, ["weapon_id"] = weaponId, ["kill_event"] = killEvent }
            });
        }

        private static JsonObject RoomPlayer(int id, string name, int level, int team, int photonId)
        {
            return new JsonObject
            {
                ["id"] = id, ["username"] = name, ["level"] = level, ["kill_count"] = 0, ["death_count"] = 0,
                ["team"] = team, ["photon_id"] = photonId, ["active"] = true
            };
        }

        private static BattleRoom Room(QuarkServer server)
        {
            BattleRoom room;
            lock (Rooms)
                return Rooms.TryGetValue(server, out room) ? room : null;
        }

        private static void SendEvent(QuarkConnection connection, int roomEvent, JsonNode data)
        {
            connection.Send("RoomEvent", new JsonObject { ["event"] = roomEvent, ["data"] = data });
        }
    }
}
