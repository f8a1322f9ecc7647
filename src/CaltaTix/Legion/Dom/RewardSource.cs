/*
 * Where a reward came from, DailyBonus 0 through Chest 4.
 */
namespace CaltaTix.Legion.Dom
{
    public enum RewardSource
    {
        DailyBonus,
        Administrator,
        Advertisement,
        Inapp,
        Chest
    }
}
