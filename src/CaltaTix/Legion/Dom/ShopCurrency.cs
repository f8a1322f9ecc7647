/*
 * Shop currencies: Soft 0, Hard 1, Pvp 2.
 */
namespace CaltaTix.Legion.Dom
{
    public enum ShopCurrency
    {
        Soft,
        Hard,
        Pvp
    }
}
