/*
 * Two other offer kinds: EnergyReset (0) and Clan (1).
 */
namespace CaltaTix.Legion.Dom
{
    public enum OtherOfferType
    {
        EnergyReset,
        Clan
    }
}
