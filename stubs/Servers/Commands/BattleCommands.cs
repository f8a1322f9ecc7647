// Stand-in for the Quark server: the answers to the commands of the battle: kills, actions, items, bomb events.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class BattleCommands
    {
        /// <summary>The client's RoomEvent codes that these answers push.</summary>
        public const int PlayerRespawn = 12, RespawnAllowed = 13;

        /// <summary>The client's QuarkError codes of the refusals.</summary>
        public const int CannotRoomAction = 27, CannotUseItem = 28, WeaponPickFailed = 33;

        private sealed class BattleRoom
        {
            public readonly Dictionary<string, int> Drops = new Dictionary<string, int>();
        }

        private static readonly Dictionary<QuarkServer, BattleRoom> Rooms = new Dictionary<QuarkServer, BattleRoom>();

        public static void Register(QuarkServer server, Store store)
        {
            // The map is loaded: the room as it stands (RoomCommands: the player in it, its rounds running), respawn allowed.
            server.On("RoomLoaded", (connection, parameters) =>
            {
                RoomCommands.Loaded(server, connection, (int?)parameters["photon_id"] ?? 0);
                lock (Rooms)
                    Rooms[server] = new BattleRoom();
                SendEvent(connection, RespawnAllowed, new JsonObject());
            });
            // Action 1 is a respawn: the player is back in the room's play.
            server.On("RoomAction", (connection, parameters) =>
            {
                int id = (int?)parameters["Action"] != 1 ? -1 : RoomRounds.Respawned(server, connection);
                if (id < 0)
                {
                    connection.SendError(CannotRoomAction, "Cannot do this room action");
                    return;
                }
                SendEvent(connection, PlayerRespawn, new JsonObject { ["id"] = id, ["invincible_expire_at"] = 0 });
                // The next life may be asked for once this one ends.
                SendEvent(connection, RespawnAllowed, new JsonObject());
            });
            // The sender killed User_id: the kill counts (RoomRounds); a dropped weapon is kept for a pick.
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
                RoomRounds.Kill(server, connection, (int)parameters["User_id"], (int)parameters["Weapon_id"], (int)parameters["Kill_event"]);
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
        /// RoomJoin): PlayerJoined is pushed to the room's clients.
        /// </summary>
        public static void AddRoomPlayer(QuarkServer server, int id, string name, int team, int photonId)
        {
            RoomCommands.AddToLoadedRoom(server, id, name, team, photonId);
        }

        /// <summary>
        /// Another player's client reports his kill (standing in for its RoomKill): a dropped weapon
        /// is kept for a pick, and the kill counts (RoomRounds) and is pushed to the room's clients.
        /// </summary>
        public static void AddRoomKill(QuarkServer server, int killerId, int victimId, int weaponId, int killEvent, string droppedHash, int droppedId)
        {
            BattleRoom room = Room(server);
            if (room != null && !string.IsNullOrEmpty(droppedHash))
                lock (Rooms)
                    room.Drops[droppedHash] = droppedId;
            RoomRounds.KillByOther(server, killerId, victimId, weaponId, killEvent);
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
