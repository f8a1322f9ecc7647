/*
 * Room states: Wait 0, Running 1, Reset 2, MapChange 3.
 */
namespace CaltaTix.Legion.Quark
{
    public enum QuarkRoomState
    {
        Wait,
        Running,
        Reset,
        MapChange
    }
}
