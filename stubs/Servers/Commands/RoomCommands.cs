// Stand-in for the Quark server: the answers to the commands of matchmaking: rooms and custom games.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace LegionServers
{
    /// <summary>
    /// Rooms on the maps of project.json, and other players' custom games of rooms.json. A client is put
    /// in a room (RoomJoin, RoomCreate, RoomJoinCustom: "RoomJoined"; the first member in the Photon room
    /// creates it), gets the room when it has loaded the map
    /// (RoomLoaded: RoomData, then StateToRunning), and leaves it (RoomQuit); an empty room is gone.
    /// </summary>
    public static class RoomCommands
    {
        /// <summary>The client's QuarkError codes of the refusals.</summary>
        public const int CannotConnectRoom = 20, CannotRoomCreate = 29, CannotRoomSelectTeam = 31;

        /// <summary>The client's RoomEvent codes that these answers push.</summary>
        public const int StateToRunning = 2, PlayerJoined = 7, PlayerLeft = 8, RoomData = 10, PlayerChangedTeam = 16;

        /// <summary>Rooms listed on a page of RoomList.</summary>
        public const int PageSize = 10;

        private const int DeathMatch = 1, HardcoreSquad = 4, BombMode = 6;

        private sealed class Member
        {
            public QuarkConnection Connection;
            public JsonObject User;
            public bool Loaded;
        }

        private sealed class Room
        {
            public int Id, Type, MapId, MaxUsers;
            public bool Custom, Running;
            public DateTime Started;
            public JsonArray Scores;
            public JsonObject Settings;
            public readonly List<Member> Members = new List<Member>();

            /// <summary>1 deathmatch, 2 team deathmatch, 3 squad (QuarkRoomLogic).</summary>
            public int Logic
            {
                get { return Type == 2 || Type == 5 ? 2 : Type == 3 || Type == 4 || Type == 6 ? 3 : 1; }
            }
        }

        private sealed class Rooms
        {
            public readonly Dictionary<int, Room> ById = new Dictionary<int, Room>();
            public readonly Dictionary<QuarkConnection, Room> ByConnection = new Dictionary<QuarkConnection, Room>();
            public int LastId;
        }

        private static readonly Dictionary<QuarkServer, Rooms> Servers = new Dictionary<QuarkServer, Rooms>();

        public static void Register(QuarkServer server, Store store)
        {
            var rooms = new Rooms();
            lock (Servers)
                Servers[server] = rooms;
            // Other players' custom games (rooms.json), each with its creator in it, not in its map yet.
            foreach (JsonNode game in store.Read("rooms.json")["custom_games"].AsArray())
            {
                Room room = NewRoom(rooms, (int)game["room_type"], true, game["settings"].DeepClone().AsObject(), (int)game["type_win_count"], (int)game["id"]);
                JsonNode creator = game["creator"];
                room.Members.Add(new Member { User = User(room, (int)creator["user_id"], (string)creator["username"], (int)creator["level"], 0) });
            }

            // Matchmaking: an open room of that type (any type for All), else a new one on the next map.
            server.On("RoomJoin", (connection, parameters) =>
            {
                lock (rooms)
                    Matchmake(rooms, store, connection, (int?)parameters["room_type"] ?? 0);
            });
            // A custom game with the player's settings; the creator is its first member.
            server.On("RoomCreate", (connection, parameters) =>
            {
                int mapId = (int?)parameters["map_id"] ?? 0;
                if (Map(store, mapId) == null)
                {
                    connection.SendError(CannotRoomCreate, "No map with id " + mapId);
                    return;
                }
                var settings = new JsonObject
                {
                    ["map_id"] = mapId, ["round_seconds"] = (int?)parameters["seconds_count"] ?? 0,
                    ["hardcore"] = (bool?)parameters["hardcore"] ?? false, ["handshoot"] = (bool?)parameters["handshoot"] ?? false,
                    ["public"] = (bool?)parameters["public"] ?? false, ["map_changable"] = (bool?)parameters["map_changable"] ?? false,
                    ["knife_only"] = (bool?)parameters["knife_only"] ?? false, ["max_users_count"] = (int?)parameters["max_users_count"] ?? 0,
                    ["bomb"] = (bool?)parameters["bomb"] ?? false, ["bomb_seconds"] = (int?)parameters["bomb_seconds"] ?? 0
                };
                lock (rooms)
                {
                    Room room = NewRoom(rooms, (int?)parameters["room_type"] ?? DeathMatch, true, settings, (int?)parameters["type_win_count"] ?? 0);
                    Enter(rooms, room, connection, store.Profile);
                }
            });
            // A custom game by its id, while it has a free place.
            server.On("RoomJoinCustom", (connection, parameters) =>
            {
                int id = (int?)parameters["room_id"] ?? 0;
                lock (rooms)
                {
                    Room room;
                    if (!rooms.ById.TryGetValue(id, out room) || !room.Custom)
                        connection.SendError(CannotConnectRoom, "No custom game with id " + id);
                    else if (room.Members.Count >= room.MaxUsers)
                        connection.SendError(CannotConnectRoom, "The game " + id + " is full");
                    else
                        Enter(rooms, room, connection, store.Profile);
                }
            });
            // The public custom games of that type, a page at a time.
            server.On("RoomList", (connection, parameters) =>
            {
                int page = Math.Max(0, (int?)parameters["Page"] ?? 0);
                int type = (int?)parameters["Room_type"] ?? 0;
                var list = new JsonArray();
                int count;
                lock (rooms)
                {
                    List<Room> listed = rooms.ById.Values.Where(r => r.Custom && (bool)r.Settings["public"] && (type == 0 || r.Type == type)).ToList();
                    count = listed.Count;
                    foreach (Room room in listed.Skip(page * PageSize).Take(PageSize))
                        list.Add(new JsonObject
                        {
                            ["id"] = room.Id, ["room_type"] = room.Type, ["users_count"] = room.Members.Count,
                            ["max_users_count"] = room.MaxUsers, ["settings"] = room.Settings.DeepClone()
                        });
                }
                connection.Send("RoomList", new JsonObject { ["list"] = list, ["rooms_count"] = count, ["list_count"] = PageSize, ["page"] = page });
            });
            // The map is loaded: the room as it stands, running.
            server.On("RoomLoaded", (connection, parameters) =>
            {
                JsonObject room = Loaded(server, connection, (int?)parameters["photon_id"] ?? 0);
                if (room == null)
                {
                    connection.SendError(CannotConnectRoom, "Not in a room");
                    return;
                }
                SendEvent(connection, RoomData, room);
                SendEvent(connection, StateToRunning, new JsonObject());
            });
            // The player leaves the room (always answered, so the client can leave without one).
            server.On("RoomQuit", (connection, parameters) =>
            {
                lock (rooms)
                    Leave(rooms, connection);
                connection.Send("RoomQuit", new JsonObject());
            });
            // Team 0 or 1 of a team room.
            server.On("RoomSelectTeam", (connection, parameters) =>
            {
                int team = (int?)parameters["Team"] ?? -1;
                lock (rooms)
                {
                    Member member;
                    Room room = RoomOf(rooms, connection, out member);
                    if (room == null || room.Logic == 1 || (team != 0 && team != 1))
                    {
                        connection.SendError(CannotRoomSelectTeam, "Cannot select team " + team);
                        return;
                    }
                    member.User["team"] = team;
                    var changed = new JsonObject { ["id"] = member.User["id"].DeepClone(), ["team"] = team };
                    SendEvent(connection, PlayerChangedTeam, changed);
                    Broadcast(room, connection, PlayerChangedTeam, changed);
                }
            });
            // The client could not enter the Photon room of a matchmaking room: that room takes no one
            // else, and the client is matched again.
            server.On("RoomJoinFail", (connection, parameters) =>
            {
                lock (rooms)
                {
                    Leave(rooms, connection);
                    Room failed;
                    if (rooms.ById.TryGetValue((int?)parameters["room_id"] ?? 0, out failed) && !failed.Custom)
                        rooms.ById.Remove(failed.Id);
                    Matchmake(rooms, store, connection, (int?)parameters["room_type"] ?? 0);
                }
            });
        }

        /// <summary>
        /// Another client is in the room now, the map loaded (standing in for its join and RoomLoaded):
        /// it keeps the room open; PlayerJoined goes to the room's loaded clients.
        /// </summary>
        public static void AddOtherPlayer(QuarkServer server, int roomId, int userId, string name, int photonId)
        {
            Rooms rooms;
            lock (Servers)
                rooms = Servers[server];
            lock (rooms)
            {
                Room room = rooms.ById[roomId];
                var member = new Member { User = User(room, userId, name, 1, photonId), Loaded = true };
                room.Members.Add(member);
                Broadcast(room, null, PlayerJoined, member.User);
            }
        }

        /// <summary>
        /// The client has loaded the map of its room (its round runs from the first member on): the room
        /// as QuarkRoom reads it, or null when the client is in no room. PlayerJoined goes to the others.
        /// </summary>
        public static JsonObject Loaded(QuarkServer server, QuarkConnection connection, int photonId)
        {
            Rooms rooms;
            lock (Servers)
                rooms = Servers[server];
            lock (rooms)
            {
                Member member;
                Room room = RoomOf(rooms, connection, out member);
                if (room == null)
                    return null;
                member.User["photon_id"] = photonId;
                member.Loaded = true;
                if (!room.Running)
                {
                    room.Running = true;
                    room.Started = DateTime.UtcNow;
                }
                Broadcast(room, connection, PlayerJoined, member.User);
                return Data(room);
            }
        }

        private static void Matchmake(Rooms rooms, Store store, QuarkConnection connection, int type)
        {
            Room room = rooms.ById.Values.FirstOrDefault(r => !r.Custom && (type == 0 || r.Type == type) && r.Members.Count < r.MaxUsers);
            if (room == null)
            {
                // Maps in turn, by room id.
                JsonObject maps = store.Read("project.json")["maps"].AsObject();
                JsonNode map = maps.ElementAt(rooms.LastId % maps.Count).Value;
                int roomType = type == 0 ? DeathMatch : type;
                var settings = new JsonObject
                {
                    ["map_id"] = (int)map["id"], ["round_seconds"] = 480, ["hardcore"] = roomType == HardcoreSquad,
                    ["handshoot"] = false, ["public"] = false, ["map_changable"] = true, ["knife_only"] = false,
                    ["max_users_count"] = (int)map["max_players_count"] * 2, ["bomb"] = roomType == BombMode, ["bomb_seconds"] = 30
                };
                room = NewRoom(rooms, roomType, false, settings, 30);
            }
            Enter(rooms, room, connection, store.Profile);
        }

        private static Room NewRoom(Rooms rooms, int type, bool custom, JsonObject settings, int winCount, int id = 0)
        {
            // A free id, unless a game of the data brings its own.
            while (id == 0 || rooms.ById.ContainsKey(id))
                id = ++rooms.LastId;
            var room = new Room
            {
                Id = id, Type = type, Custom = custom, Settings = settings,
                MapId = (int)settings["map_id"], MaxUsers = (int)settings["max_users_count"]
            };
            // Deathmatch: the kills to win; team deathmatch: the kills to win and the teams' kills; squad: the teams' round wins.
            room.Scores = room.Logic == 1 ? new JsonArray(winCount) : room.Logic == 2 ? new JsonArray(winCount, 0, 0) : new JsonArray(0, 0);
            rooms.ById[room.Id] = room;
            return room;
        }

        /// <summary>The client leaves its room, if any, enters this one and is told "RoomJoined".</summary>
        private static void Enter(Rooms rooms, Room room, QuarkConnection connection, JsonObject profile)
        {
            Leave(rooms, connection);
            // The first member in Photon's room creates it (a creator from the data is in none).
            bool isNew = !room.Members.Any(m => m.Connection != null || m.Loaded);
            room.Members.Add(new Member
            {
                Connection = connection,
                User = User(room, (int)profile["id"], (string)profile["username"], (int)profile["level"], 0)
            });
            rooms.ByConnection[connection] = room;
            connection.Send("RoomJoined", new JsonObject
            {
                ["id"] = room.Id, ["map_id"] = room.MapId, ["is_new"] = isNew, ["custom"] = room.Custom,
                ["room_type"] = room.Type, ["max_users_count"] = room.MaxUsers
            });
        }

        private static void Leave(Rooms rooms, QuarkConnection connection)
        {
            Member member;
            Room room = RoomOf(rooms, connection, out member);
            if (room == null)
                return;
            rooms.ByConnection.Remove(connection);
            room.Members.Remove(member);
            if (member.Loaded)
                Broadcast(room, connection, PlayerLeft, new JsonObject { ["id"] = member.User["id"].DeepClone() });
            if (room.Members.Count == 0)
                rooms.ById.Remove(room.Id);
        }

        private static Room RoomOf(Rooms rooms, QuarkConnection connection, out Member member)
        {
            Room room;
            member = null;
            if (!rooms.ByConnection.TryGetValue(connection, out room))
                return null;
            member = room.Members.First(m => m.Connection == connection);
            return room;
        }

        /// <summary>A new member: in a team room, on the team with fewer players.</summary>
        private static JsonObject User(Room room, int id, string name, int level, int photonId)
        {
            int team = 0;
            if (room.Logic != 1)
                team = room.Members.Count(m => (int)m.User["team"] == 0) <= room.Members.Count(m => (int)m.User["team"] == 1) ? 0 : 1;
            return new JsonObject
            {
                ["id"] = id, ["username"] = name, ["level"] = level, ["kill_count"] = 0, ["death_count"] = 0,
                ["team"] = team, ["photon_id"] = photonId, ["active"] = true
            };
        }

        /// <summary>The room as QuarkRoom reads it: its loaded members.</summary>
        private static JsonObject Data(Room room)
        {
            var users = new JsonObject();
            foreach (Member member in room.Members.Where(m => m.Loaded))
                users[((int)member.User["id"]).ToString()] = member.User.DeepClone();
            return new JsonObject
            {
                ["id"] = room.Id, ["room_type"] = room.Type, ["room_logic"] = room.Logic, ["users"] = users,
                ["state"] = room.Running ? 1 : 0, ["current_second"] = room.Running ? (int)(DateTime.UtcNow - room.Started).TotalSeconds : 0,
                ["respawn_seconds"] = 10, ["is_team_required"] = room.Logic != 1, ["room_type_data"] = room.Scores.DeepClone(),
                ["custom"] = room.Custom, ["settings"] = room.Settings.DeepClone()
            };
        }

        private static JsonObject Map(Store store, int mapId)
        {
            return store.Read("project.json")["maps"][mapId.ToString()] as JsonObject;
        }

        /// <summary>A room event to the room's other loaded clients.</summary>
        private static void Broadcast(Room room, QuarkConnection except, int roomEvent, JsonNode data)
        {
            foreach (Member member in room.Members)
                if (member.Loaded && member.Connection != null && member.Connection != except)
                    SendEvent(member.Connection, roomEvent, data.DeepClone());
        }

        private static void SendEvent(QuarkConnection connection, int roomEvent, JsonNode data)
        {
            connection.Send("RoomEvent", new JsonObject { ["event"] = roomEvent, ["data"] = data });
        }
    }
}
