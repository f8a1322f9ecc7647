/*
 * Bomb actions stored as one byte, explicitly numbered 0 to 4.
 */
namespace CaltaTix.Legion.Quark
{
    public enum BombActionType : byte
    {
        PlantBomb = 0,
        DiffuseBomb = 1,
        PickBomb = 2,
        RespawnBomb = 3,
        ExplodeBomb = 4,
    }
}
