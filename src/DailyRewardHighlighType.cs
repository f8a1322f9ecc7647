/// <summary>
/// Look of a daily bonus tile: plain, a holiday (every seventh and the last day) or today's reward.
/// </summary>
public enum DailyRewardHighlighType
{
    NONE,
    HOLIDAY,
    HIGHLIGHT
}
