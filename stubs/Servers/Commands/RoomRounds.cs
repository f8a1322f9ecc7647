// Stand-in for the Quark server: a battle room's course: rounds start and end by the mode's rule, kills count toward the win score, the battle's reward reaches the profile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Member = LegionServers.RoomCommands.Member;
using Room = LegionServers.RoomCommands.Room;
using Rooms = LegionServers.RoomCommands.Rooms;

namespace LegionServers
{
    /// <summary>
    /// The course of a loaded room, on the room's clock. Deathmatch and team deathmatch: a game runs
    /// until a player's (a team's) kills reach the win score or its seconds are up. Squad rooms (bomb
    /// mode among them) play rounds: a round is won by the team whose opponents are all out, in bomb
    /// mode by the bomb (exploded: the terrorists; defused, or not planted in time: the counters),
    /// else by the team with more players standing when its seconds are up; the game is won at the
    /// win score of rounds. At a game's end the room resets (StateToReset), each client gets its win
    /// or loss reward and the game's rewards (RoomFinalStatistics), and after the intermission (the
    /// room's respawn_seconds) a new game runs on the same map. Every reward goes to the profile,
    /// with LevelUp (and the level's rewards) when a level is crossed.
    /// </summary>
    public static class RoomRounds
    {
        /// <summary>The client's RoomEvent codes.</summary>
        public const int StateToRunning = 2, StateToReset = 3, GameFinished = 4, RoundFinished = 5, StartRound = 6, PlayerKill = 9, RoomData = 10,
            RoomFinalStatistics = 11, RespawnAllowed = 13, TotalRespawn = 17;

        /// <summary>The client's RewardType codes (a game's loss is its win's code plus one).</summary>
        private const int KillReward = 1, Headshot = 11, LongShot = 12, GrenadeKill = 13, Suicide = 14,
            TeamSquadWin = 20, TeamDeathMatchWin = 22, DeathMatchWin = 24, HardSquadWin = 26;

        /// <summary>The client's kill events (NetworkPlayer.SendKill).</summary>
        private const int HeadshotKill = 11, LongHeadshotKill = 12, ThrowableKill = 13;

        /// <summary>The teams of a bomb room (BombModeControllerBehaviour).</summary>
        public const int Terrorists = 0, Counters = 1;

        /// <summary>Milliseconds between two looks of a room's clock.</summary>
        private const int ClockPeriod = 200;

        /// <summary>The room's first member has loaded the map: its first game runs, a squad room's first round after a break.</summary>
        internal static void Begin(Room room)
        {
            room.State = 1;
            room.Started = room.GameStarted = DateTime.UtcNow;
            room.RoundRunning = false;
            room.Deadline = DateTime.UtcNow.AddSeconds(room.Logic == 3 ? Seconds(room, "round_break_seconds") : RoundSeconds(room));
            room.Clock = new Timer(Tick, room, ClockPeriod, ClockPeriod);
        }

        /// <summary>
        /// The sender killed victimId (its RoomKill): the kill goes to the room's clients and counts
        /// for the sender; false when the sender is in no room.
        /// </summary>
        public static bool Kill(QuarkServer server, QuarkConnection sender, int victimId, int weaponId, int killEvent)
        {
            Rooms rooms = RoomCommands.RoomsOf(server);
            lock (rooms)
            {
                Member killer;
                Room room = RoomCommands.RoomOf(server, sender, out killer);
                if (room == null)
                    return false;
                Kill(room, killer, victimId, weaponId, killEvent);
                return true;
            }
        }

        /// <summary>Another client's player killed victimId (standing in for his RoomKill) in the room loaded last.</summary>
        public static void KillByOther(QuarkServer server, int killerId, int victimId, int weaponId, int killEvent)
        {
            Rooms rooms = RoomCommands.RoomsOf(server);
            lock (rooms)
            {
                Room room = rooms.Current;
                Member killer = room == null ? null : room.Members.FirstOrDefault(m => Id(m) == killerId);
                if (killer != null)
                    Kill(room, killer, victimId, weaponId, killEvent);
            }
        }

        /// <summary>The sender's player is back in play (its respawn); its id, or -1 when it is in no room.</summary>
        public static int Respawned(QuarkServer server, QuarkConnection sender)
        {
            lock (RoomCommands.RoomsOf(server))
            {
                Member member;
                if (RoomCommands.RoomOf(server, sender, out member) == null)
                    return -1;
                member.Wasted = false;
                member.User["active"] = true;
                return Id(member);
            }
        }

        private static void Kill(Room room, Member killer, int victimId, int weaponId, int killEvent)
        {
            Member victim = room.Members.FirstOrDefault(m => Id(m) == victimId);
            if (victim == null)
                return;
            int team = (int)killer.User["team"];
            // As the client counts: no kill for a suicide or, in a team room, for a team mate.
            bool counted = killer != victim && (room.Logic == 1 || team != (int)victim.User["team"]);
            if (room.State == 1)
            {
                if (counted)
                {
                    killer.User["kill_count"] = (int)killer.User["kill_count"] + 1;
                    if (room.Logic == 2)
                        room.Scores[1 + team] = (int)room.Scores[1 + team] + 1;
                }
                victim.User["death_count"] = (int)victim.User["death_count"] + 1;
                victim.User["active"] = false;
                victim.Wasted = true;
            }
            RoomCommands.Broadcast(room, null, PlayerKill, new JsonObject
            {
                ["user_id"] = Id(killer), ["killed_user_id"] = victimId, ["weapon_id"] = weaponId, ["kill_event"] = killEvent
            });
            if (room.State != 1)
                return;
            if (counted)
                Award(room, killer, killEvent == HeadshotKill ? Headshot : killEvent == LongHeadshotKill ? LongShot : killEvent == ThrowableKill ? GrenadeKill : KillReward);
            else if (killer == victim)
                Award(room, victim, Suicide);

            if (room.Logic == 1 && counted && (int)killer.User["kill_count"] >= room.WinCount)
                EndGame(room);
            else if (room.Logic == 2 && counted && (int)room.Scores[1 + team] >= (int)room.Scores[0])
                EndGame(room);
            else if (room.Logic == 3 && room.RoundRunning)
            {
                // A team out: the other team wins the round, unless the terrorists' bomb is planted (it decides).
                for (int out_ = 0; out_ < 2; out_++)
                {
                    List<Member> players = room.Members.Where(m => m.Loaded && (int)m.User["team"] == out_).ToList();
                    if (players.Count > 0 && players.All(m => m.Wasted) && !(room.BombPlanted && out_ == Terrorists))
                    {
                        EndRound(room, 1 - out_);
                        return;
                    }
                }
            }
        }

        /// <summary>A squad round is over: the winner (or -1) scores; the game ends at the win score, else the next round follows a break.</summary>
        internal static void EndRound(Room room, int winner)
        {
            room.RoundRunning = false;
            room.BombPlanted = false;
            room.BombHolder = -1;
            if (winner >= 0)
                room.Scores[winner] = (int)room.Scores[winner] + 1;
            RoomCommands.Broadcast(room, null, RoundFinished, new JsonObject { ["room_type_data"] = room.Scores.DeepClone() });
            if (winner >= 0 && (int)room.Scores[winner] >= room.WinCount)
                EndGame(room);
            else
                room.Deadline = DateTime.UtcNow.AddSeconds(Seconds(room, "round_break_seconds"));
        }

        /// <summary>The game is over (GameFinished): the room resets, and each client gets its win or loss reward and the game's rewards.</summary>
        private static void EndGame(Room room)
        {
            room.State = 2;
            room.RoundRunning = false;
            room.BombPlanted = false;
            room.Deadline = DateTime.UtcNow.AddSeconds(Seconds(room, "respawn_seconds"));
            RoomCommands.Broadcast(room, null, GameFinished, new JsonObject());
            RoomCommands.Broadcast(room, null, StateToReset, new JsonObject
            {
                ["seconds"] = (int)(DateTime.UtcNow - room.GameStarted).TotalSeconds, ["map_id"] = room.MapId
            });
            // As the client reckons the winner: the best player; the team with more kills or rounds (-1: a draw).
            int winner;
            if (room.Logic == 1)
            {
                Member best = null;
                foreach (Member member in room.Members.Where(m => m.Loaded))
                    if (best == null || (int)member.User["kill_count"] > (int)best.User["kill_count"])
                        best = member;
                winner = best != null ? Id(best) : -1;
            }
            else
            {
                int first = (int)room.Scores[room.Logic == 2 ? 1 : 0], second = (int)room.Scores[room.Logic == 2 ? 2 : 1];
                winner = first == second ? -1 : first > second ? 0 : 1;
            }
            int win = room.Logic == 1 ? DeathMatchWin : room.Logic == 2 ? TeamDeathMatchWin : room.Type == 4 ? HardSquadWin : TeamSquadWin;
            foreach (Member member in room.Members.Where(m => m.Loaded && m.Connection != null))
            {
                bool won = room.Logic == 1 ? Id(member) == winner : (int)member.User["team"] == winner;
                Award(room, member, won ? win : win + 1);
                RoomCommands.SendEvent(member.Connection, RoomFinalStatistics, member.Rewards.DeepClone());
                member.Rewards.Clear();
            }
        }

        /// <summary>After the intermission: a new game on the same map, its counts at zero, everyone spawned (a squad room's first round at once).</summary>
        private static void NewGame(Room room)
        {
            room.State = 1;
            room.Started = room.GameStarted = DateTime.UtcNow;
            room.Deadline = DateTime.UtcNow.AddSeconds(RoundSeconds(room));
            room.Scores = room.Logic == 1 ? new JsonArray(room.WinCount) : room.Logic == 2 ? new JsonArray((int)room.Scores[0], 0, 0) : new JsonArray(0, 0);
            foreach (Member member in room.Members)
            {
                member.User["kill_count"] = 0;
                member.User["death_count"] = 0;
                member.User["active"] = true;
                member.Wasted = false;
            }
            RoomCommands.Broadcast(room, null, RoomData, RoomCommands.Data(room));
            RoomCommands.Broadcast(room, null, StateToRunning, new JsonObject());
            RoomCommands.Broadcast(room, null, RespawnAllowed, new JsonObject());
            // Everyone spawns for the new game (a squad room: for its first round).
            if (room.Logic == 3)
                BeginRound(room);
            else
                RoomCommands.Broadcast(room, null, TotalRespawn, new JsonObject { ["invincible_expire_at"] = 0 });
        }

        /// <summary>A squad round begins: its clock runs from now, everyone spawns, the bomb lies at its spawn point again.</summary>
        private static void BeginRound(Room room)
        {
            room.RoundRunning = true;
            room.Started = DateTime.UtcNow;
            room.Deadline = DateTime.UtcNow.AddSeconds(RoundSeconds(room));
            room.BombHolder = -1;
            room.BombPlanted = false;
            foreach (Member member in room.Members)
            {
                member.User["active"] = true;
                member.Wasted = false;
            }
            // StateToRunning restarts the client's round clock.
            RoomCommands.Broadcast(room, null, StateToRunning, new JsonObject());
            RoomCommands.Broadcast(room, null, StartRound, new JsonObject());
            RoomCommands.Broadcast(room, null, TotalRespawn, new JsonObject { ["invincible_expire_at"] = 0 });
        }

        /// <summary>The room's clock: what is due now happens.</summary>
        private static void Tick(object state)
        {
            var room = (Room)state;
            lock (room.Owner)
            {
                // A client whose socket closed has left (the room goes with its last member).
                foreach (Member gone in room.Members.Where(m => m.Connection != null && m.Connection.Closed).ToList())
                    RoomCommands.Leave(room.Owner, gone.Connection);
                if (room.Clock == null)
                    return;
                DateTime now = DateTime.UtcNow;
                if (room.State == 2 && now >= room.Deadline)
                    NewGame(room);
                else if (room.State == 1 && room.Logic != 3 && now >= room.Deadline)
                    EndGame(room);
                else if (room.State == 1 && room.Logic == 3 && !room.RoundRunning && now >= room.Deadline)
                    BeginRound(room);
                else if (room.State == 1 && room.RoundRunning && room.BombPlanted && now >= room.BombEnd)
                    ModeCommands.Explode(room);
                else if (room.State == 1 && room.RoundRunning && !room.BombPlanted && now >= room.Deadline)
                {
                    // Time is up: a bomb room's counters kept the bomb off; else the team with more standing wins.
                    int[] standing = { Standing(room, 0), Standing(room, 1) };
                    EndRound(room, (bool)room.Settings["bomb"] || room.Type == 6 ? Counters : standing[0] == standing[1] ? -1 : standing[0] > standing[1] ? 0 : 1);
                }
            }
        }

        private static int Standing(Room room, int team)
        {
            return room.Members.Count(m => m.Loaded && !m.Wasted && (int)m.User["team"] == team);
        }

        /// <summary>
        /// A reward of reward.json to the member's profile (a client's: the stored one) and client,
        /// kept for the game's statistics; a crossed level is told with LevelUp and brings its rewards.
        /// </summary>
        private static void Award(Room room, Member member, int type)
        {
            Store store = room.Owner.Store;
            JsonNode reward = store.Read("reward.json").AsArray().FirstOrDefault(r => (int)r["key"] == type);
            if (reward == null || member.Connection == null)
                return;
            JsonArray thresholds = RoomCommands.Figure(store, "exp_thresholds").AsArray();
            JsonArray levels = store.Read("project.json")["levels"].AsArray();
            var levelUps = new List<JsonObject>();
            store.UpdateProfile(p =>
            {
                foreach (string amount in new[] { "exp", "soft", "hard", "pvp" })
                    p[amount] = (int)p[amount] + (int)reward[amount];
                while ((int)p["exp"] >= (int)p["exp_threshold"] && (int)p["level"] < thresholds.Count)
                {
                    int level = (int)p["level"] + 1;
                    p["exp"] = (int)p["exp"] - (int)p["exp_threshold"];
                    p["level"] = level;
                    p["exp_threshold"] = (int)thresholds[level - 1];
                    foreach (JsonNode levelReward in levels[level - 1]["rewards"].AsArray())
                        ChestCommands.CreditByValue(p, (int)levelReward["reward_type"], (int)levelReward["value"], (int)levelReward["count"]);
                    levelUps.Add(new JsonObject { ["level"] = level, ["exp"] = p["exp"].DeepClone(), ["exp_threshold"] = p["exp_threshold"].DeepClone() });
                }
            });
            member.Rewards.Add(reward.DeepClone());
            RoomCommands.Send(member.Connection, "Reward", reward.DeepClone());
            foreach (JsonObject levelUp in levelUps)
                RoomCommands.Send(member.Connection, "LevelUp", levelUp);
        }

        private static int RoundSeconds(Room room)
        {
            int seconds = (int?)room.Settings["round_seconds"] ?? 0;
            return seconds > 0 ? seconds : Seconds(room, "round_seconds");
        }

        private static int Seconds(Room room, string figure)
        {
            return (int)RoomCommands.Figure(room.Owner.Store, figure);
        }

        private static int Id(Member member)
        {
            return (int)member.User["id"];
        }
    }
}
