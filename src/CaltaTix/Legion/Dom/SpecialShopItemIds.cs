/*
 * Holds a numeric id used for a special shop item.
 */
namespace CaltaTix.Legion.Dom
{
    public class SpecialShopItemIds
    {
        public SpecialShopItemIds()
        {
        }

        /// <summary>
        /// Static but not const or readonly, so any code can reassign it.
        /// </summary>
        public static int RESET_ENERGY = 0;

    }
}
