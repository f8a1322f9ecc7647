/*
 * Room types from All 0 to Training 7; DeathMatch, TeamDeathMatch and TeamSquad share
 * QuarkRoomLogic's numbers 1 to 3.
 */
namespace CaltaTix.Legion.Quark
{
	public enum QuarkRoomType
	{
		All,
		DeathMatch,
		TeamDeathMatch,
		TeamSquad,
		HardcoreSquad,
		BeginnerTdm,
		BombMode,
		Training
	}
}
