/*
 * Kinds of reward given to a user, numbered Soft 0 through RentWeapon 10.
 */
namespace CaltaTix.Legion.Dom
{
    public enum UserRewardType
    {
        Soft,
        Hard,
        Premium,
        Armor,
        Item,
        Grenade,
        UserWeapon,
        CustomizeItem,
        Expirience,
        Chest,
        RentWeapon
    }
}
