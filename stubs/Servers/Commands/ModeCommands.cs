// Stand-in for the Quark server: the answers to the bomb mode's room events (pick, plant, defuse) and the bomb's timer.
using System;
using System.Text.Json.Nodes;
using Member = LegionServers.RoomCommands.Member;
using Room = LegionServers.RoomCommands.Room;
using Rooms = LegionServers.RoomCommands.Rooms;

namespace LegionServers
{
    /// <summary>
    /// The bomb of a squad room's round (RoomRounds begins it lying at its spawn point): carried,
    /// planted (its timer running) or gone. A RoomEvent with a bomb action (BombActionType) of the
    /// sender's player is answered with the BombAction room event to the room's clients; a defused
    /// bomb wins the round for the counters, an exploded one (its room's bomb_seconds up) for the
    /// terrorists.
    /// </summary>
    public static class ModeCommands
    {
        /// <summary>The client's RoomEvent code of a bomb action.</summary>
        public const int BombAction = 22;

        /// <summary>The client's BombActionType codes.</summary>
        public const int PlantBomb = 0, DiffuseBomb = 1, PickBomb = 2, ExplodeBomb = 4;

        /// <summary>The client's QuarkError code of a refused room event.</summary>
        public const int CannotCallRoomEvent = 25;

        public static void Register(QuarkServer server, Store store)
        {
            server.On("RoomEvent", (connection, parameters) =>
            {
                int action = (int?)parameters["event"] ?? -1;
                lock (RoomCommands.RoomsOf(server))
                {
                    Member member;
                    Room room = RoomCommands.RoomOf(server, connection, out member);
                    int userId = member != null ? (int)member.User["id"] : -1;
                    if (room == null || !room.RoundRunning)
                        connection.SendError(CannotCallRoomEvent, "No round runs for bomb action " + action);
                    else if (action == PickBomb && room.BombHolder < 0 && !room.BombPlanted)
                    {
                        room.BombHolder = userId;
                        Send(room, PickBomb, new JsonObject { ["user_id"] = userId });
                    }
                    else if (action == PlantBomb && room.BombHolder == userId && parameters["user_params"]?["position"] != null)
                        Plant(room, (int)parameters["user_params"]["position"]);
                    else if (action == DiffuseBomb && room.BombPlanted)
                    {
                        room.BombPlanted = false;
                        Send(room, DiffuseBomb, new JsonObject());
                        RoomRounds.EndRound(room, RoomRounds.Counters);
                    }
                    else
                        connection.SendError(CannotCallRoomEvent, "Cannot do bomb action " + action);
                }
            });
        }

        /// <summary>
        /// Another player of the room loaded last planted the bomb at the set point (standing in for
        /// that client's pick and plant): the pick is pushed with the planter's id, then the plant.
        /// </summary>
        public static void PlantByOther(QuarkServer server, int userId, int position)
        {
            Rooms rooms = RoomCommands.RoomsOf(server);
            lock (rooms)
            {
                Room room = rooms.Current;
                if (room == null || !room.RoundRunning)
                    return;
                Send(room, PickBomb, new JsonObject { ["user_id"] = userId });
                Plant(room, position);
            }
        }

        /// <summary>The planted bomb's seconds are up now in the room loaded last (standing in for the timer's end).</summary>
        public static void EndBombTimers(QuarkServer server)
        {
            Rooms rooms = RoomCommands.RoomsOf(server);
            lock (rooms)
            {
                if (rooms.Current != null && rooms.Current.BombPlanted)
                    Explode(rooms.Current);
            }
        }

        private static void Plant(Room room, int position)
        {
            int seconds = (int?)room.Settings["bomb_seconds"] ?? 0;
            if (seconds <= 0)
                seconds = (int)RoomCommands.Figure(room.Owner.Store, "bomb_seconds");
            room.BombHolder = -1;
            room.BombPlanted = true;
            room.BombEnd = DateTime.UtcNow.AddSeconds(seconds);
            Send(room, PlantBomb, new JsonObject { ["position"] = position, ["seconds"] = seconds });
        }

        /// <summary>The planted bomb explodes: the terrorists win the round.</summary>
        internal static void Explode(Room room)
        {
            room.BombPlanted = false;
            Send(room, ExplodeBomb, new JsonObject());
            RoomRounds.EndRound(room, RoomRounds.Terrorists);
        }

        private static void Send(Room room, int action, JsonObject parameters)
        {
            RoomCommands.Broadcast(room, null, BombAction, new JsonObject { ["bomb_event"] = action, ["params"] = parameters });
        }
    }
}
