/*
 * Error codes with fixed numbers, grouped mostly by tens: protocol and authorization 0 to 8,
 * equipment and kits 10 to 15, rooms 20 to 35, ads in the 40s, daily bonus in the 50s, push 60,
 * clan in the 70s, purchase 100, chest 190, chat in the 200s, and a few outliers.
 */
namespace CaltaTix.Legion.Quark
{
	public enum QuarkError
	{
		ServerIsOnMaintenance = 0,
		InvalidMessageFormat = 1,
		InvalidCommand = 2,
		Unauthorized = 3,
		InvalidAuthorizationToken = 4,
		UserDoesNotExist = 5,
		InvalidEncryption = 6,
		EncryptionRequired = 7,
		TickTimeoutError = 8,
		CannotEquipGadget = 10,
		CannotEquipCamouflage = 11,
		CannotEquipWeapon = 12,
		NameDidNotChanged = 13,
		CannotSaveKit = 14,
		CannotSaveItemBeacuseYouHaveNotThis = 15,
		CannotConnectRoom = 20,
		CannotLeaveRoom = 21,
		CannotChangeCharacter = 22,
		CannotCompleteRound = 23,
		CannotCommitAction = 24,
		CannotCallRoomEvent = 25,
		CannotRoomLoad = 26,
		CannotRoomAction = 27,
		CannotUseItem = 28,
		CannotRoomCreate = 29,
		CannotRoomList = 30,
		CannotRoomSelectTeam = 31,
		RoomRequiresLevel = 32,
		WeaponPickFailed = 33,
		FailedToJoinRoom = 34,
		CannotRoomUserAbuse = 35,
		AdvertisingError = 40,
		AdvertisingMaxViews = 41,
		AdvertisingChestError = 42,
		CannotGiveDailyBonus = 50,
		CannotGiveDailyBonusAdvert = 51,
		PushSubscription = 60,
		ClanCreateUserInClan = 70,
		/// <summary>
		/// Clan-creation failures use 701 to 704 next to 70 and are listed before FailJoinClan at
		/// 71, so source order is not numeric order.
		/// </summary>
		ClanCreateCantCreate = 701,
		ClanCreateInvalidParams = 702,
		ClanCreateTagExist = 703,
		ClanCreateError = 704,
		FailJoinClan = 71,
		FailInviteClan = 72,
		FailLeaveClan = 73,
		FailKickUserClan = 74,
		FailChangeRoleClan = 75,
		FailSetMessageClan = 76,
		FailSendChatClan = 77,
		CannotPurchase = 100,
		CanNotOpenChest = 190,
		CannotSendChatMessage = 200,
		CannotChatMuteUser = 201,
		CannotChatUnmuteUser = 203,
		AuthenticctionAttemptsExceeded = 1001,
		/// <summary>
		/// 9998 and 9999 sit apart from every other code.
		/// </summary>
		ConnectionError = 9998,
		ReadWriteError = 9999
	}
}
