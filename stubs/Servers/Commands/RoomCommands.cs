// Stand-in for the Quark server: the answers to the commands of matchmaking: rooms and custom games.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace LegionServers
{
    /// <summary>
    /// Rooms on the maps of project.json, and other players' custom games of rooms.json. A client is put
    /// in a room (RoomJoin, RoomCreate, RoomJoinCustom: "RoomJoined"; the first member in the Photon room
    /// creates it), gets the room when it has loaded the map (BattleCommands' RoomLoaded: RoomData, then
    /// StateToRunning), and leaves it (RoomQuit); an empty room is gone. RoomRounds drives a loaded room's rounds.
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

        internal sealed class Member
        {
            public QuarkConnection Connection;
            public JsonObject User;
            public bool Loaded;
            /// <summary>Out of the squad round under way.</summary>
            public bool Wasted;
            /// <summary>The rewards of the game under way (RoomFinalStatistics).</summary>
            public readonly JsonArray Rewards = new JsonArray();
        }

        internal sealed class Room
        {
            public int Id, Type, MapId, MaxUsers, WinCount;
            public bool Custom;
            /// <summary>0 waiting for its first member, 1 running, 2 reset (a game over, the next one due).</summary>
            public int State;
            /// <summary>When the game (a squad room: the round) under way started, and when the game did.</summary>
            public DateTime Started, GameStarted;
            public JsonArray Scores;
            public JsonObject Settings;
            public readonly List<Member> Members = new List<Member>();
            /// <summary>The server's rooms, which every change of a room is made under.</summary>
            public Rooms Owner;
            /// <summary>The room's clock (RoomRounds), from its first load on.</summary>
            public Timer Clock;
            /// <summary>A squad round is under way.</summary>
            public bool RoundRunning;
            /// <summary>Running: the end of the game (a squad room: of the round); otherwise the next game or round.</summary>
            public DateTime Deadline;
            public int BombHolder = -1;
            public bool BombPlanted;
            public DateTime BombEnd;

            /// <summary>1 deathmatch, 2 team deathmatch, 3 squad (QuarkRoomLogic).</summary>
            public int Logic
            {
                get { return LogicOf(Type); }
            }
        }

        internal sealed class Rooms
        {
            public readonly Dictionary<int, Room> ById = new Dictionary<int, Room>();
            public readonly Dictionary<QuarkConnection, Room> ByConnection = new Dictionary<QuarkConnection, Room>();
            public int LastId;
            public Store Store;
            /// <summary>The room a client loaded last (the one another client's stand-in enters).</summary>
            public Room Current;
        }

        private static int LogicOf(int type)
        {
            return type == 2 || type == 5 ? 2 : type == 3 || type == 4 || type == 6 ? 3 : 1;
        }

        private static readonly Dictionary<QuarkServer, Rooms> Servers = new Dictionary<QuarkServer, Rooms>();

        public static void Register(QuarkServer server, Store store)
        {
            var rooms = new Rooms { Store = store };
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
                        Remove(rooms, failed);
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
            Rooms rooms = RoomsOf(server);
            lock (rooms)
            {
                Room room = rooms.ById[roomId];
                AddOther(room, User(room, userId, name, 1, photonId));
            }
        }

        /// <summary>
        /// Another client is in the room a client loaded last, on that team (standing in for its join
        /// and RoomLoaded); false when no room is loaded.
        /// </summary>
        public static bool AddToLoadedRoom(QuarkServer server, int userId, string name, int team, int photonId)
        {
            Rooms rooms = RoomsOf(server);
            lock (rooms)
            {
                Room room = rooms.Current;
                if (room == null)
                    return false;
                JsonObject user = User(room, userId, name, 1, photonId);
                user["team"] = team;
                AddOther(room, user);
                return true;
            }
        }

        private static void AddOther(Room room, JsonObject user)
        {
            var member = new Member { User = user, Loaded = true };
            room.Members.Add(member);
            Broadcast(room, null, PlayerJoined, member.User);
        }

        /// <summary>
        /// The client has loaded the map of its room: the room as QuarkRoom reads it (RoomData) and its
        /// state go to the client, PlayerJoined to the others; the first load starts the room's rounds.
        /// A client that entered its Photon room without matchmaking plays a deathmatch room of its own
        /// on the first map.
        /// </summary>
        public static void Loaded(QuarkServer server, QuarkConnection connection, int photonId)
        {
            Rooms rooms = RoomsOf(server);
            lock (rooms)
            {
                Member member;
                Room room = RoomOf(rooms, connection, out member);
                if (room == null)
                {
                    room = NewRoom(rooms, DeathMatch, false, MatchSettings(rooms.Store, 0, DeathMatch), WinCount(rooms.Store, 1));
                    member = Add(rooms, room, connection, rooms.Store.Profile);
                }
                member.User["photon_id"] = photonId;
                member.Loaded = true;
                rooms.Current = room;
                if (room.State == 0)
                    RoomRounds.Begin(room);
                Broadcast(room, connection, PlayerJoined, member.User);
                SendEvent(connection, RoomData, Data(room));
                if (room.State == 1)
                    SendEvent(connection, StateToRunning, new JsonObject());
            }
        }

        /// <summary>The rooms of the server, which RoomRounds' calls are made under.</summary>
        internal static Rooms RoomsOf(QuarkServer server)
        {
            lock (Servers)
                return Servers[server];
        }

        /// <summary>The client's room and its place in it, or null.</summary>
        internal static Room RoomOf(QuarkServer server, QuarkConnection connection, out Member member)
        {
            return RoomOf(RoomsOf(server), connection, out member);
        }

        /// <summary>A figure of the rooms (data/battle.json).</summary>
        internal static JsonNode Figure(Store store, string name)
        {
            return store.Read("battle.json")[name];
        }

        private static int WinCount(Store store, int logic)
        {
            return (int)Figure(store, "win_count")[logic.ToString()];
        }

        /// <summary>A matchmaking room's settings on the map at that place in project.json.</summary>
        private static JsonObject MatchSettings(Store store, int mapIndex, int roomType)
        {
            JsonObject maps = store.Read("project.json")["maps"].AsObject();
            JsonNode map = maps.ElementAt(mapIndex % maps.Count).Value;
            return new JsonObject
            {
                ["map_id"] = (int)map["id"], ["round_seconds"] = (int)Figure(store, "round_seconds"), ["hardcore"] = roomType == HardcoreSquad,
                ["handshoot"] = false, ["public"] = false, ["map_changable"] = true, ["knife_only"] = false,
                ["max_users_count"] = (int)map["max_players_count"] * 2, ["bomb"] = roomType == BombMode,
                ["bomb_seconds"] = (int)Figure(store, "bomb_seconds")
            };
        }

        private static void Matchmake(Rooms rooms, Store store, QuarkConnection connection, int type)
        {
            Room room = rooms.ById.Values.FirstOrDefault(r => !r.Custom && (type == 0 || r.Type == type) && r.Members.Count < r.MaxUsers);
            if (room == null)
            {
                // Maps in turn, by room id.
                int roomType = type == 0 ? DeathMatch : type;
                room = NewRoom(rooms, roomType, false, MatchSettings(store, rooms.LastId, roomType), WinCount(store, LogicOf(roomType)));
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
                Id = id, Type = type, Custom = custom, Settings = settings, Owner = rooms, WinCount = winCount,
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
            Add(rooms, room, connection, profile);
            connection.Send("RoomJoined", new JsonObject
            {
                ["id"] = room.Id, ["map_id"] = room.MapId, ["is_new"] = isNew, ["custom"] = room.Custom,
                ["room_type"] = room.Type, ["max_users_count"] = room.MaxUsers
            });
        }

        private static Member Add(Rooms rooms, Room room, QuarkConnection connection, JsonObject profile)
        {
            var member = new Member
            {
                Connection = connection,
                User = User(room, (int)profile["id"], (string)profile["username"], (int)profile["level"], 0)
            };
            room.Members.Add(member);
            rooms.ByConnection[connection] = room;
            return member;
        }

        internal static void Leave(Rooms rooms, QuarkConnection connection)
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
                Remove(rooms, room);
        }

        /// <summary>The room is gone, its clock stopped.</summary>
        internal static void Remove(Rooms rooms, Room room)
        {
            rooms.ById.Remove(room.Id);
            if (room.Clock != null)
                room.Clock.Dispose();
            room.Clock = null;
            if (rooms.Current == room)
                rooms.Current = null;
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
        internal static JsonObject Data(Room room)
        {
            var users = new JsonObject();
            foreach (Member member in room.Members.Where(m => m.Loaded))
                users[((int)member.User["id"]).ToString()] = member.User.DeepClone();
            return new JsonObject
            {
                ["id"] = room.Id, ["room_type"] = room.Type, ["room_logic"] = room.Logic, ["users"] = users,
                ["state"] = room.State, ["current_second"] = room.State == 1 ? (int)(DateTime.UtcNow - room.Started).TotalSeconds : 0,
                ["respawn_seconds"] = (int)Figure(room.Owner.Store, "respawn_seconds"), ["is_team_required"] = room.Logic != 1, ["room_type_data"] = room.Scores.DeepClone(),
                ["custom"] = room.Custom, ["settings"] = room.Settings.DeepClone()
            };
        }

        private static JsonObject Map(Store store, int mapId)
        {
            return store.Read("project.json")["maps"][mapId.ToString()] as JsonObject;
        }

        /// <summary>A room event to the room's other loaded clients.</summary>
        internal static void Broadcast(Room room, QuarkConnection except, int roomEvent, JsonNode data)
        {
            foreach (Member member in room.Members)
                if (member.Loaded && member.Connection != null && member.Connection != except)
                    SendEvent(member.Connection, roomEvent, data.DeepClone());
        }

        internal static void SendEvent(QuarkConnection connection, int roomEvent, JsonNode data)
        {
            Send(connection, "RoomEvent", new JsonObject { ["event"] = roomEvent, ["data"] = data });
        }

        /// <summary>A message to the client (one whose socket is closed gets none).</summary>
        internal static void Send(QuarkConnection connection, string action, JsonNode data)
        {
            try
            {
                connection.Send(action, data);
            }
            catch (System.IO.IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
