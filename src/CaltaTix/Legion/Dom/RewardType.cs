/*
 * Reward reasons with fixed numbers: kills run 1 to 4, Registration restarts at 6 and runs to
 * Sucide at 14, and match results run 20 to 27; no member has 5 or 15 to 19.
 */
namespace CaltaTix.Legion.Dom
{
    public enum RewardType
    {
        Kill = 1,
        DoubleKill,
        TripleKill,
        MeleeKill,
        Registration = 6,
        Advertising,
        Premium,
        Booster,
        Assist,
        Headshot,
        LongShot,
        GrenadeKill,
        Sucide,
        TeamSquadWin = 20,
        TeamSquadLose,
        TeamDeathMatchWin,
        TeamDeathMatchLose,
        DeathMatchWin,
        DeathMatchLose,
        HardSquadWin,
        HardSquadLose
    }
}
