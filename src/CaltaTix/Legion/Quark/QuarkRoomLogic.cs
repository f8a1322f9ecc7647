/*
 * Room logic is numbered from 1, so the default value 0 has no name.
 */
namespace CaltaTix.Legion.Quark
{
	public enum QuarkRoomLogic
	{
		DeathMatch = 1,
		TeamDeathMatch,
		TeamSquad
	}
}
