// Stand-in for the Quark server: the answers to the bomb mode's room events (pick, plant, defuse) and the bomb's timer.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;

namespace LegionServers
{
    /// <summary>
    /// The bomb of a client's bomb-mode round: lying on the ground, carried, planted (its timer
    /// running) or gone. A RoomEvent with a bomb action (BombActionType) is answered with the
    /// BombAction room event; the planted bomb explodes when its seconds are up unless defused.
    /// </summary>
    public static class ModeCommands
    {
        /// <summary>The client's RoomEvent codes: a round's start, everyone's spawn, a bomb action.</summary>
        public const int StartRound = 6, TotalRespawn = 17, BombAction = 22;

        /// <summary>The client's BombActionType codes.</summary>
        public const int PlantBomb = 0, DiffuseBomb = 1, PickBomb = 2, ExplodeBomb = 4;

        /// <summary>The client's QuarkError code of a refused room event.</summary>
        public const int CannotCallRoomEvent = 25;

        /// <summary>The seconds a planted bomb runs (the bomb_seconds the rooms are made with).</summary>
        public const int BombSeconds = 30;

        private sealed class Bomb
        {
            public int Holder = -1;
            public bool Planted;
            public Timer Timer;
        }

        private static readonly Dictionary<QuarkConnection, Bomb> Bombs = new Dictionary<QuarkConnection, Bomb>();

        public static void Register(QuarkServer server, Store store)
        {
            server.On("RoomEvent", (connection, parameters) =>
            {
                int action = (int?)parameters["event"] ?? -1;
                int userId = (int)store.Profile["id"];
                lock (Bombs)
                {
                    Bomb bomb;
                    if (!Bombs.TryGetValue(connection, out bomb))
                        Bombs[connection] = bomb = new Bomb();
                    if (action == PickBomb && bomb.Holder < 0 && !bomb.Planted)
                    {
                        bomb.Holder = userId;
                        Send(connection, PickBomb, new JsonObject { ["user_id"] = userId });
                    }
                    else if (action == PlantBomb && bomb.Holder == userId && parameters["user_params"]?["position"] != null)
                    {
                        bomb.Holder = -1;
                        Plant(connection, bomb, (int)parameters["user_params"]["position"]);
                    }
                    else if (action == DiffuseBomb && bomb.Planted)
                    {
                        Stop(bomb);
                        Send(connection, DiffuseBomb, new JsonObject());
                    }
                    else
                        connection.SendError(CannotCallRoomEvent, "Cannot do bomb action " + action);
                }
            });
        }

        /// <summary>
        /// A round of the squad rooms (bomb mode among them) begins: its start and everyone's spawn
        /// are pushed, and each client's bomb lies on the ground again.
        /// </summary>
        public static void BeginRound(QuarkServer server)
        {
            lock (Bombs)
                foreach (QuarkConnection connection in Connections(server))
                {
                    Bomb bomb;
                    if (Bombs.TryGetValue(connection, out bomb))
                        Stop(bomb);
                    Bombs[connection] = new Bomb();
                    Push(connection, StartRound, new JsonObject());
                    Push(connection, TotalRespawn, new JsonObject { ["invincible_expire_at"] = 0 });
                }
        }

        /// <summary>
        /// Another player of the room planted the bomb at the set point (standing in for that
        /// client's pick and plant): the pick is pushed with the planter's id, then the plant.
        /// </summary>
        public static void PlantByOther(QuarkServer server, int userId, int position)
        {
            lock (Bombs)
                foreach (QuarkConnection connection in Connections(server))
                {
                    var bomb = new Bomb();
                    Bombs[connection] = bomb;
                    Send(connection, PickBomb, new JsonObject { ["user_id"] = userId });
                    Plant(connection, bomb, position);
                }
        }

        /// <summary>The planted bombs' seconds are up now (standing in for the timer's end).</summary>
        public static void EndBombTimers(QuarkServer server)
        {
            lock (Bombs)
                foreach (QuarkConnection connection in Connections(server))
                {
                    Bomb bomb;
                    if (Bombs.TryGetValue(connection, out bomb))
                        Explode(connection, bomb);
                }
        }

        private static void Plant(QuarkConnection connection, Bomb bomb, int position)
        {
            bomb.Planted = true;
            Send(connection, PlantBomb, new JsonObject { ["position"] = position, ["seconds"] = BombSeconds });
            bomb.Timer = new Timer(state =>
            {
                lock (Bombs)
                    Explode(connection, bomb);
            }, null, BombSeconds * 1000, Timeout.Infinite);
        }

        private static void Explode(QuarkConnection connection, Bomb bomb)
        {
            if (!bomb.Planted)
                return;
            Stop(bomb);
            Send(connection, ExplodeBomb, new JsonObject());
        }

        private static void Stop(Bomb bomb)
        {
            bomb.Planted = false;
            if (bomb.Timer != null)
                bomb.Timer.Dispose();
            bomb.Timer = null;
        }

        private static List<QuarkConnection> Connections(QuarkServer server)
        {
            lock (server.Connections)
                return new List<QuarkConnection>(server.Connections);
        }

        private static void Send(QuarkConnection connection, int action, JsonObject parameters)
        {
            Push(connection, BombAction, new JsonObject { ["bomb_event"] = action, ["params"] = parameters });
        }

        private static void Push(QuarkConnection connection, int roomEvent, JsonObject data)
        {
            try
            {
                connection.Send("RoomEvent", new JsonObject { ["event"] = roomEvent, ["data"] = data });
            }
            catch (System.Exception)
            {
                // A closed client's socket: nothing to tell it.
            }
        }
    }
}
