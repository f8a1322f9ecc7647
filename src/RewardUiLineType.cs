/// <summary>
/// Which reward column a RewardUiLine totals: the standard, the premium or the energy reward.
/// </summary>
public enum RewardUiLineType
{
    Standart,
    Premium,
    Energy
}
