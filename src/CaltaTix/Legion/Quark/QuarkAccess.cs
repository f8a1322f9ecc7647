/*
 * Keeps one QuarkClient connection to a game server: it sends JSON command requests and turns
 * incoming JSON messages into typed C# events. A caller first sets the address with
 * SetConnectionProperties, optionally sets a crypto key, then calls Update regularly to pump
 * reads, writes and a periodic speed tick. Every public request goes through Send, which opens the
 * connection on demand while the tracked status is NotConnected and then re-sends any remembered
 * auth key. Incoming text arrives in ParseMessage, which reads "action" and "data" and raises the
 * matching event. The tracked status is kept apart from the socket's own IsConnected and changes
 * on connect, profile, Unauthorized errors and read/write errors.
 */
namespace CaltaTix.Legion.Quark
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using SimpleJSON;
    using Legion.Dom;
    using Legion.Network;

    /// <summary>
    /// Status tracked by QuarkAccess itself, separate from the socket: Establishing after a connect
    /// is started, Authorized after an UpdateProfile message, back to Connected on an Unauthorized
    /// error, and NotConnected after a read/write error or Disconnect.
    /// </summary>
    public enum QuarkConnectionState
    { NotConnected, Establishing, Connected, Authorized }

    /// <summary>
    /// Instances hold their own QuarkClient and subscribe to its message, error and close callbacks
    /// in the constructor, so one QuarkAccess maps to one server session at a time.
    /// </summary>
    public class QuarkAccess : IDisposable
    {
        /// <summary>
        /// Authorize compares the attempt count after incrementing it with a strict less-than, so
        /// with 3 only the first two calls since the last UpdateProfile send a request and the
        /// third raises AuthenticctionAttemptsExceeded.
        /// </summary>
        public const int AUTHENTICATION_ATTEMPTS_MAX = 3;
        private QuarkClient _connection;
        private int _authenticationAttempts = 0;
        /// <summary>
        /// Only used in TryConnectIfNot; stays empty until SetConnectionProperties runs.
        /// </summary>
        private string _ip = string.Empty;
        /// <summary>
        /// A port of 0 is the marker that SetConnectionProperties has not run yet, and
        /// TryConnectIfNot throws while it holds.
        /// </summary>
        private int _port = 0;
        /// <summary>
        /// Seconds between speed ticks, compared against Unity's Time.time in Update.
        /// </summary>
        private float _speedTickPeriod = 5.0f;
        /// <summary>
        /// Starts at 0, so the first tick goes out on the first Update after Time.time passes 5
        /// seconds; for example, at Time.time 5.02 the tick is sent and the next one waits until
        /// after 10.02.
        /// </summary>
        private float _lastSpeedTickTimestamp = 0.0f;
        /// <summary>
        /// Last key passed to a successful Authorize send; TryConnectIfNot replays it after each
        /// new connect so a dropped session logs in again without the caller.
        /// </summary>
        private string _authKey = string.Empty;

        private QuarkConnectionState _status;

        public QuarkAccess()
        {
            _connection = new QuarkClient();
            _connection.OnNewMessage += ParseMessage;
            _connection.OnError += HandleError;
            _connection.OnConnectionClosed += OnConnectionClosed;

            _status = QuarkConnectionState.NotConnected;
        }

        /// <summary>
        /// Events given an empty default handler can be raised without a null check even when
        /// nothing subscribes; ParseMessage calls them directly.
        /// </summary>
        public event Action<PlayerProfile> ProfileUpdated = (profile) => { };
        public event Action<List<Kit>> KitUpdated;
        public event Action<Dictionary<int, ArmorProfile>> ArmorsUpdated = (list) => { };
        public event Action<ItemProfile> ItemUpdated = (profile) => { };
        public event Action<WeaponProfile> WeaponUpdated;
        public event Action<Reward> RewardAcquired;
        public event Action<LevelUp> LeveledUp;
        public event Action<QuarkError, string> OnError;
        public event Action ServerRestart = () => { };
        public event Action PlayerChanged = () => { };
        public event Action PlayerDisconnected = () => { };

        /// <summary>
        /// Carries the raw advertising_count and advertising_date values exactly as read from the
        /// message, with no date conversion.
        /// </summary>
        public event Action<int, double> UpdateAdvertising = (int advertisingCount, double advertisingDate) => { };

        public event Action LeftRoom = () => { };

        public event Action<CreateRoomRequest> JoinedRoom = (CreateRoomRequest request) => { };
        /// <summary>
        /// The first argument is the integer "event" field cast to the RoomEvent enum; the second
        /// is the inner "data" node passed on unparsed.
        /// </summary>
        public event Action<RoomEvent, JSONNode> RoomEvent = (RoomEvent eventId, JSONNode rawData) => { };

        /// <summary>
        /// Raised for every message that parses, before any specific event, with the raw command
        /// name and data node.
        /// </summary>
        public event Action<string, JSONNode> ServerCommand = (string command, JSONNode body) => { };

        public event Action<string, DateTime> PlayerBanned = (string reason, DateTime date) => { };

        public event Action<bool, int, bool, int> ShowAdvert = (bool reward, int platform, bool disableable, int urlType) => { };
        public event Action<List<UserReward>, int> ShowCalendar = (List<UserReward> list, int currentDay) => { };

        public event Action<UserReward> RecieveUserReward = (UserReward reward) => { };
        public event Action<WeaponProfile> EquipWeapon = (WeaponProfile profile) => { };
        public event Action<ShopOffer> OfferPurchaseSuccess = (ShopOffer offer) => { };

        public event Action<SpecialOffer> SpecialOfferGranted = (SpecialOffer offer) => { };
        public event Action<int, int, int> OpenChestSucces = (int id, int count, int type) => { };

        public event Action<long> OnServerTime = (long utcSeconds) => { };

        public event Action<string> OnPaymentActivation = (string payload) => { };
        public event Action<ChatMessage> OnChatMessageReceive = (ChatMessage message) => { };
        public event Action<int, bool, ChatChannel> OnChatUserMuted = (int userId, bool status, ChatChannel channel) => { };

        public event Action<int, Clan> OnClanUpdate = (int clanId, Clan clanInfo) => { };
        public event Action<List<ClanMember>> OnClanMembersUpdate = (List<ClanMember> clanMembrs) => { };
        public event Action<List<ClanShort>> OnClanListReceived = (List<ClanShort> clanList) => { };
        public event Action<Dictionary<int, Notification>> OnNotificationsReceived = (Dictionary<int, Notification> notifys) => { };
        public event Action OnNotificationRead = () => { };
        public event Action OnClanInvite = () =>{};
        public event Action<Clan> OnClanInfoReceived = (Clan clan) =>{};
        /// <summary>
        /// Reports the socket state from QuarkClient, not the _status field, so it can be true
        /// while _status is still Establishing.
        /// </summary>
        public bool IsConnected { get { return _connection.IsConnected; } }

        /// <summary>
        /// Only stores the values; nothing connects until the first Send.
        /// </summary>
        public void SetConnectionProperties(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        /// <summary>
        /// Does nothing while the socket is down, so reads, writes and speed ticks stop until a
        /// Send reconnects.
        /// </summary>
        public void Update()
        {
            if (_connection.IsConnected)
            {
                // Reading before writing lets messages that arrived since the last call be
                // handled, and their events raised, before queued requests are flushed.
                _connection.IterateRead();
                _connection.IterateWrite();
                if (Time.time > _lastSpeedTickTimestamp + _speedTickPeriod)
                {
                    _lastSpeedTickTimestamp = Time.time;
                    _connection.SendSpeedTick();
                }

                // Only promotes from NotConnected; a status of Establishing set by TryConnectIfNot
                // is left alone here and changes only through an UpdateProfile or error message.
                if (_status == QuarkConnectionState.NotConnected)
                   _status = QuarkConnectionState.Connected;
            }
        }

        /// <summary>
        /// Parses one incoming message of the form {"action": ..., "data": ...} and raises the
        /// event matching the action, deserializing the data into a typed object where one is
        /// defined. Unknown actions only reach ServerCommand.
        /// </summary>
        private void ParseMessage(string message)
        {
            string command = null;
            JSONNode data = null;
            // Only JSON parsing and field lookup sit inside the try; exceptions thrown later by
            // deserializing or by a handler leave this method.
            try
            {

                var jsonNode = JSON.Parse(message);
                command = (string)jsonNode["action"];
                data = jsonNode["data"];


                // A message without "action" is reported but not dropped: it still reaches
                // ServerCommand with a null command, and no branch below matches a null command.
                if (command == null)
                {
                    OnError.Invoke(QuarkError.ConnectionError, "Failed to parse command");
                }
            }
            catch (Exception)
            {
                OnError.Invoke(QuarkError.ConnectionError, "Failed to parse incoming json");
                // Returns so nothing is dispatched for text that is not valid JSON.
                return;
            }
            ServerCommand.Invoke(command, data);
            if (command == "RoomJoined")
            {
                var req = SimpleJSONExtention.Deserialize<CreateRoomRequest>(data);
                JoinedRoom(req);
            }
            else if (command == "RoomQuit")
                LeftRoom();
            else if (command == "UpdateProfile")
            {
                // A profile from the server counts as a successful login, so the attempt counter
                // resets and Authorize can again send two tries.
                _authenticationAttempts = 0;
                var profile = SimpleJSONExtention.Deserialize<PlayerProfile>(data);
                _status = QuarkConnectionState.Authorized;
                ProfileUpdated(profile);
            }
            else if (command == "UpdateArmors")
            {
                var armors = SimpleJSONExtention.Deserialize<Dictionary<int, ArmorProfile>>(data);
                ArmorsUpdated(armors);
            }

            else if (command == "UpdateWeapon")
            {
                var profile = SimpleJSONExtention.Deserialize<WeaponProfile>(data);
                WeaponUpdated(profile);
            }
            else if (command == "UpdateKits")
            {
                var kits = SimpleJSONExtention.Deserialize<List<Kit>>(data);
                KitUpdated(kits);
            }
            else if (command == "Reward")
            {
                var profile = SimpleJSONExtention.Deserialize<Reward>(data);
                RewardAcquired(profile);
            }
            else if (command == "LevelUp")
            {
                var profile = SimpleJSONExtention.Deserialize<LevelUp>(data);
                LeveledUp(profile);
            }
            else if (command == "RoomEvent")
            {
                // The integer is cast without range checking, so an id the enum does not define is
                // still passed through as a RoomEvent value.
                RoomEvent eventId = (RoomEvent) data["event"].AsInt;
                JSONNode userParams = data["data"];
                RoomEvent(eventId, userParams);
            }
            else if (command == "UpdateAdvertising")
            {
                int advertisingCount = data["advertising_count"].AsInt;
                double advertisingDate = data["advertising_date"].AsDouble;
                UpdateAdvertising(advertisingCount, advertisingDate);
            }
            else if(command == "UpdateCounter")
            {
                var profile = SimpleJSONExtention.Deserialize<ItemProfile>(data);
                ItemUpdated(profile);
            }
            else if (command != null && command.ToLowerInvariant() == "error")
            {
                var jsonNode = data;
                var code = jsonNode["status"];
                // The "status" number is cast directly to QuarkError, and "description" becomes
                // the message text.
                var status = (QuarkError)code.AsInt;
                var description = jsonNode["description"].Value;
                if (status == QuarkError.Unauthorized)
                {
                    // Dropping from Authorized to Connected records the lost login without making
                    // TryConnectIfNot reconnect, since that only acts on NotConnected.
                    _status = QuarkConnectionState.Connected;
                }
                OnError.Invoke(status, description);
            }
            else if (command == "ServerRestart")
                ServerRestart();
            else if (command == "PlayerChanged")
                PlayerChanged();
            else if (command == "PlayerDisconnected")
                PlayerDisconnected();
            else if (command == "Banned")
            {
                var reason = data["reason"].Value;
                // end_date is read as a Unix timestamp number and converted through Utilities
                // before raising PlayerBanned.
                var date = Utilities.UnixTimeStampToDateTime(data["end_date"].AsDouble);
                PlayerBanned(reason, date);
            }

            else if (command == "ShowAdvert")
            {
                var reward = data["reward"].AsBool;
                var platform = data["advert_platform"].AsInt;
                var disableable = data["disableable"].AsBool;
                var urlType = data["url_type"].AsInt;
                ShowAdvert(reward, platform, disableable, urlType);
            }

            else if (command == "ShowCalendar")
            {
                // Unlike most branches, the list is taken from the nested "daily_list" node, and
                // the day index sits beside it in the same data object.
                var list = SimpleJSONExtention.Deserialize<List<UserReward>>(data["daily_list"]);
                var currentDay = data["current_day"].AsInt;
                ShowCalendar(list, currentDay);
            }

            else if (command == "UserReward")
            {
                var reward = SimpleJSONExtention.Deserialize<UserReward>(data);
                RecieveUserReward(reward);
            }

            else if (command == "PickedWeapon")
            {
                var weapon = SimpleJSONExtention.Deserialize<WeaponProfile>(data);
                EquipWeapon(weapon);
            }

            else if (command == "ShopPurchase")
            {
                var offer = SimpleJSONExtention.Deserialize<ShopOffer>(data);
                OfferPurchaseSuccess(offer);
            }
            else if (command == "OfferEvent")
            {
                var offer = SimpleJSONExtention.Deserialize<SpecialOffer>(data);
                SpecialOfferGranted(offer);
            }
            else if (command == "OpenChest")
            {
                var idx = data["value"].AsInt;
                var type = data["reward_type"].AsInt;
                var count = data["count"].AsInt;
                // The handler receives id, count, type in that order, while the fields are read as
                // value, reward_type, count.
                OpenChestSucces(idx, count, type);
            }
            else if (command == "ServerTime")
            {
                var seconds = data["time"].AsLong;
                OnServerTime(seconds);
            }
            else if (command == "ActivatePayment")
            {
                var payload = data["Payload"].Value;
                OnPaymentActivation(payload);
            }
            else if (command == "ChatMessage")
            {
                var chatMessage = SimpleJSONExtention.Deserialize<ChatMessage>(data);
                OnChatMessageReceive(chatMessage);
            }
            else if (command == "ChatMuteUser")
            {
                var id = data["user_id"].AsInt;
                var state = data["flag"].AsBool;
                var channel = (ChatChannel) data["channel"].AsInt;
                OnChatUserMuted(id, state, channel);
            }
			else if (command == "ClanUpdate")
            {
                var id = data["id"].AsInt;
                // An id of 0 or less yields a null Clan, so handlers get for example (0, null) and
                // must allow a missing clan.
                var clan = id > 0 ? SimpleJSONExtention.Deserialize<Clan>(data) : null;
                OnClanUpdate(id, clan);
            }
            else if (command == "ClanList")
            {
                var clanList = SimpleJSONExtention.Deserialize<List<ClanShort>>(data);
                OnClanListReceived(clanList);
            }
            else if (command == "Notifications")
            {
                var notificationsList = SimpleJSONExtention.Deserialize<Dictionary<int,Notification>>(data);
                OnNotificationsReceived(notificationsList);
            }
            else if (command == "ClanInvite")
            {
                OnClanInvite();
            }
            else if (command == "ClanInfo")
            {
                var clanInfo = SimpleJSONExtention.Deserialize<Clan>(data);
                OnClanInfoReceived(clanInfo);
            }
            else if (command == "ClanUpdateMembers")
            {
                var clanMembrs = SimpleJSONExtention.Deserialize<List<ClanMember>>(data);
                OnClanMembersUpdate(clanMembrs);
            }


        }

        private void OnConnectionClosed()
        {
        }

        /// <summary>
        /// Error callback from QuarkClient: it raises ReadWriteError to subscribers first, then
        /// resets the status and closes the socket.
        /// </summary>
        private void HandleError(string message)
        {
            OnError(QuarkError.ReadWriteError, message);
            // Setting NotConnected before Disconnect means the next Send reconnects even when the
            // socket was already closed and Disconnect skips its work.
            _status = QuarkConnectionState.NotConnected;
            Disconnect();
        }

        /// <summary>
        /// Sends the login request unencrypted and stores the key for automatic re-login after
        /// reconnects.
        /// </summary>
        public void Authorize(string authKey)
        {
            // Counted before the empty-key check, so a call that throws still uses up one attempt.
            _authenticationAttempts++;

            if (string.IsNullOrEmpty(authKey))
                throw new InvalidOperationException("Trying to send empty authorization key.");

            if (_authenticationAttempts < AUTHENTICATION_ATTEMPTS_MAX)
            {
                // Clearing the stored key first keeps Send's TryConnectIfNot from calling
                // Authorize again with the old key when this send opens the connection, which
                // would send Auth twice and count two attempts.
                _authKey = null;
                Send(QuarkRequest.Command("Auth").Parameter("auth_key", authKey), false);
                // Stored only after the send, so a later reconnect replays this key.
                _authKey = authKey;
            }
            else
            {
                OnError(QuarkError.AuthenticctionAttemptsExceeded, "Too many unsuccessful authntication attempts.");
            }
        }

        /// <summary>
        /// Requests sent through this overload are always encrypted; only Authorize uses the
        /// unencrypted path.
        /// </summary>
        public void Send(QuarkRequest request)
        {
            Send(request, true);
        }

        /// <summary>
        /// Turns the request into text with ToString and hands it to QuarkClient; any call may open
        /// the connection first.
        /// </summary>
        public void Send(QuarkRequest request, bool encrypted)
        {
            TryConnectIfNot();
            string packet = request.ToString();
            _connection.Send(packet, encrypted);
        }

        /// <summary>
        /// Opens the socket only when the tracked status is NotConnected; sends made while
        /// Establishing, Connected or Authorized go straight to the connection.
        /// </summary>
        private void TryConnectIfNot()
        {
            if (_status == QuarkConnectionState.NotConnected)
            {
                // Guards against connecting before SetConnectionProperties has supplied an
                // address.
                if (_port == 0)
                    throw new InvalidOperationException("connection data not provided yet");

                _connection.Connect(_ip, _port);
                // Set before the re-login so that the Send inside Authorize finds the status no
                // longer NotConnected and does not start a second connect.
                _status = QuarkConnectionState.Establishing;
                if (!string.IsNullOrEmpty(_authKey))
                    this.Authorize(_authKey);
            }
        }

        public void CreateCustomRoom(QuarkRoomType gameMode, int score, RoomParams @params)
        {
            Send(QuarkRequest.Command("RoomCreate")
                .Parameter("room_type", (int)gameMode)
                .Parameter("type_win_count", score)
                .Parameter("seconds_count", @params.MaxRoundTime)
                .Parameter("max_users_count", @params.MaxUsersCount)
                .Parameter("map_id", @params.MapId)
                .Parameter("public", @params.IsVisible)
                .Parameter("handshoot", @params.IsManualShoot)
                .Parameter("hardcore", @params.IsHardcoreMode)
                .Parameter("map_changable", @params.IsAutoChangeMap)
                .Parameter("knife_only", @params.IsOnlyKnife)
                .Parameter("bomb", @params.BombMode)
                .Parameter("bomb_seconds", @params.BombSeconds)
                );
        }


        public void AdvertChestStart()
        {
            Send(QuarkRequest.Command("AdvertChestStart"));
        }


        public void JoinCustomRoom(int id)
        {
            Send(QuarkRequest.Command("RoomJoinCustom")
                .Parameter("room_id", id));
        }


        public void JoinRoom(QuarkRoomType roomType)
        {
            Send(QuarkRequest.Command("RoomJoin")
                .Parameter("room_type", (int)roomType));
        }

        /// <summary>
        /// The caller's id is sent under the "photon_id" key once its room has loaded.
        /// </summary>
        public void NotifyRoomLoaded(int currentPlayerPhotonId)
        {
            Send(QuarkRequest.Command("RoomLoaded")
                .Parameter("photon_id", currentPlayerPhotonId));
        }

        public void SpendItem(int id)
        {
            Send(QuarkRequest.Command("UseItem")
                .Parameter("id", id));
        }

        public void OpenChestFree(int type)
        {
            Send(QuarkRequest.Command("UserOpenFreeChest").Parameter("type", type));
        }

        /// <summary>
        /// The limited type enum is sent as its integer value under "type", beside the chest index
        /// under "idx".
        /// </summary>
        public void OpenChest(int id, ChestLimitedType limitedType)
        {
            Send(QuarkRequest.Command("UserOpenChest")
                .Parameter("idx", id)
                .Parameter("type", (int)limitedType));
        }

        /// <summary>
        /// Checks the socket first so leaving a room never starts a new connection through Send.
        /// </summary>
        public void LeaveRoom()
        {
            if (!_connection.IsConnected)
                return;

            Send(QuarkRequest.Command("RoomQuit"));
        }

        /// <summary>
        /// Key names are capitalised here, unlike most other requests; assists is passed as a list,
        /// and both the dropped weapon id and hash are sent every time.
        /// </summary>
        public void RoomKill(int weaponId, int userId, List<int> assists, int killEvent, string droppedWeaponHash, int dropWeaponId)
        {
            Send(QuarkRequest.Command("RoomKill")
                .Parameter("Weapon_id", weaponId)
                .Parameter("User_id", userId)
                .Parameter("Kill_event", killEvent)
                .Parameter("Assists", assists)
                .Parameter("Dropped_weapon_id", dropWeaponId)
                .Parameter("Dropped_weapon_hash", droppedWeaponHash));
        }


        /// <summary>
        /// Identifies the weapon by the hash string from a RoomKill drop, not by a numeric id.
        /// </summary>
        public void PickWeapon(string dropHash)
        {
            Send(QuarkRequest.Command("RoomWeaponPick")
                .Parameter("Weapon_hash", dropHash));
        }

        public void RoomRespawn()
        {
            Send(QuarkRequest.Command("RoomAction")
                .Parameter("Action", 1));
        }


        public void ChangeTeam(int teamID)
        {
            Send(QuarkRequest.Command("RoomSelectTeam")
                .Parameter("Team", teamID));
        }


        public void LoadProfile()
        {
            Send(QuarkRequest.Command("User"));
        }

        /// <summary>
        /// Only the two ids are sent; the gadget and weapon objects must not be null, since their
        /// Id is read.
        /// </summary>
        public void EquipGadget(GadgetTemplate gadget, WeaponProfile weapon)
        {
            Send(QuarkRequest.Command("UserGadget")
                .Parameter("weapon_id", weapon.Id)
                .Parameter("gadget_id", gadget.Id));
        }


        public void EquipCamouflagte(int camouflageId, WeaponProfile weapon)
        {
            Send(QuarkRequest.Command("UserCamouflage")
                .Parameter("weapon_id", weapon.Id)
                .Parameter("camouflage_id", camouflageId));
        }

        /// <summary>
        /// The weapons list is sent as given under "weapons", with the kit slot under "index".
        /// </summary>
        public void SaveKit(int kitIndex, List<int> weapons)
        {
            Send(QuarkRequest.Command("UserKit")
                .Parameter("index", kitIndex)
                .Parameter("weapons", weapons));
        }


        public void ChangeUserHelmet(int inventoryId)
        {
            Send(QuarkRequest.Command("UserPutCustomizeItemOn")
                .Parameter("inv_item_id", inventoryId));
        }

        public void ChangeUserArmor(int armorId)
        {
            Send(QuarkRequest.Command("UserArmor")
                .Parameter("id", armorId));
        }

        /// <summary>
        /// The given value is sent under the "slot" key, not as an inventory item id.
        /// </summary>
        public void UnequipPersonalItem(int inventoryId)
        {
            Send(QuarkRequest.Command("UserTakeCustomizeItemOff")
                .Parameter("slot", inventoryId));
        }

        public void ChangeUserName(string newName)
        {
            Send(QuarkRequest.Command("UserUsername")
                .Parameter("username", newName));
        }

        public void Buy(int offerId)
        {
            Send(QuarkRequest.Command("ShopBuy")
                .Parameter("id", offerId));
        }

        public void AdvertStart()
        {
            Send(QuarkRequest.Command("AdvertStart"));
        }

        public void AdvertEnd()
        {
            Send(QuarkRequest.Command("AdvertEnd"));
        }

        /// <summary>
        /// Receipt data is forwarded as the caller's base64 string without decoding.
        /// </summary>
        public void SendIosPurchaseReciept(string recieptDataB64)
        {
            Send(QuarkRequest.Command("PayApple")
                .Parameter("Receipt", recieptDataB64));
        }

        /// <summary>
        /// Receipt JSON is forwarded as a plain string parameter, not parsed into a node.
        /// </summary>
        public void SendAndroidPurchaseReciept(string recieptJson)
        {
            Send(QuarkRequest.Command("PayGoogle")
                .Parameter("Receipt", recieptJson));
        }

        public void GiveDailyBonus()
        {
            Send(QuarkRequest.Command("DailyBonus"));
        }

        public void GiveDailyBonusAdvert()
        {
            Send(QuarkRequest.Command("DailyBonusAdvert"));
        }

        public void SendTutorial(int step)
        {
            Send(QuarkRequest.Command("Tutorial")
                .Parameter("step", step));
        }

        public void SendProgressMarker(int step)
        {
            Send(QuarkRequest.Command("ProgressMarker")
                .Parameter("step", step));
        }


        public void CheckOffers()
        {
            Send(QuarkRequest.Command("CheckOffers"));
        }
        /// <summary>
        /// Copies the array into a List&lt;string&gt; for the request; a null array makes the List
        /// constructor throw ArgumentNullException.
        /// </summary>
        public void SendEmail(string[] mails)
        {
            Send(QuarkRequest.Command("UserEmails").Parameter("emails", new List<string>(mails)));
        }
        /// <summary>
        /// The timezone is sent as an offset in minutes with the push registration id and locale.
        /// </summary>
        public void RegisterPushNotifications(string instanceId, string locale, int timeZoneOffsetMinutes)
        {
            Send(QuarkRequest.Command("PushSession")
                .Parameter("registration_id", instanceId)
                .Parameter("locale", locale)
                .Parameter("timezone", timeZoneOffsetMinutes));
        }

        /// <summary>
        /// The code argument goes out under "fail_type" with the room type as an int and the room
        /// id.
        /// </summary>
        public void NotifyRoomFailed(int roomId, QuarkRoomType roomType, int code)
        {
            Send(QuarkRequest.Command("RoomJoinFail")
                .Parameter("room_type", (int)roomType)
                .Parameter("room_id", roomId)
                .Parameter("fail_type", code)
                );
        }


        /// <summary>
        /// Asks the server to activate a payment; its reply arrives as an ActivatePayment message
        /// raising OnPaymentActivation.
        /// </summary>
        public void RequestPaymentOperation()
        {
            Send(QuarkRequest.Command("ActivatePayment"));
        }

        /// <summary>
        /// Without a channel argument the mute applies to the Battle channel; state travels as
        /// "flag", matching the ChatMuteUser message ParseMessage reads.
        /// </summary>
        public void SendChatMuteUser(int userId, bool state, ChatChannel channel = ChatChannel.Battle)
        {
            Send(QuarkRequest.Command("ChatMuteUser")
                .Parameter("user_id", userId)
                .Parameter("channel", (int)channel)
                .Parameter("flag", state)
                );
        }

        public void SendRoomUserAbuse(int userId, AbuseTypes abuseType)
        {
            Send(QuarkRequest.Command("RoomUserAbuse")
                .Parameter("user_id", userId)
                .Parameter("type", (int)abuseType)
                );
        }

        /// <summary>
        /// An index of -1 means no bomb point: only the event number is sent. Any other index is
        /// wrapped in a user_params object.
        /// </summary>
        public void SendBombModeEvent(BombActionType bombAction, int setpointIndex)
        {
            if (setpointIndex == -1)
            {
                Send(QuarkRequest.Command("RoomEvent")
                    .Parameter("event", (int)bombAction));
            }
            else
            {
                // The JSON is built by string concatenation; for index 2 this gives {
                // "position":2}, which is parsed into a node so it nests as an object rather than
                // a string.
                string jsonString = "{ \"position\":" + setpointIndex + "}";
                Debug.Log("SET BOMB TEST: - " + jsonString);
                SimpleJSON.JSONNode userParams = SimpleJSON.JSON.Parse(jsonString);
                Debug.Log(userParams.ToString());
                Send(QuarkRequest.Command("RoomEvent")
                    .Parameter("event", (int)bombAction)
                    .Parameter("user_params", userParams));
            }
        }
        #region CLAN
        /// <summary>
        /// Sends the clan name and tag as given, with no length or format checks here.
        /// </summary>
        public void SendClanCreate(string name, string tag)
        {
            Send(QuarkRequest.Command("ClanCreate")
                .Parameter("name", name).Parameter("tag", tag));
        }
        public void SendClanLeave()
        {
            Send(QuarkRequest.Command("ClanLeave"));
        }
        public void SendClanKick(int userId)
        {
            Send(QuarkRequest.Command("ClanKick")
                .Parameter("user_id", userId));
        }
        public void SendClanInvite(int userId)
        {
            Send(QuarkRequest.Command("ClanInvite")
                .Parameter("user_id", userId));
        }
		public void SendClanJoin(int clanId)
        {
            Send(QuarkRequest.Command("ClanJoin")
                .Parameter("clan_id", clanId));
        }
        public void SendClanChangeRole(int userId, ClanRole role)
        {
            Send(QuarkRequest.Command("ClanChangeRole")
                .Parameter("user_id", userId)
                .Parameter("role", (int)role));
        }
        public void SendClanSetMessage(string message)
        {
            Send(QuarkRequest.Command("ClanSetMessage")
                .Parameter("message", message));
        }
        /// <summary>
        /// page and per are passed through unchanged; results arrive as a ClanList message raising
        /// OnClanListReceived.
        /// </summary>
        public void SendClanListRequest(int page, int per)
        {
            Send(QuarkRequest.Command("ClanList")
                .Parameter("page", page).Parameter("per", per));
        }
        /// <summary>
        /// The reply comes back as a ClanInfo message and raises OnClanInfoReceived.
        /// </summary>
        public void SendClanInfoRequest (int clanId)
        {
            Send(QuarkRequest.Command("ClanInfo")
                .Parameter ("id", clanId));
        }
        /// <summary>
        /// Sends the given ids as a list under "ids"; an empty list is still sent.
        /// </summary>
        public void SendNotificationRead(List<int> indexes)
        {
            Send(QuarkRequest.Command("NotificationRead")
                .Parameter("ids", indexes));
        }
        /// <summary>
        /// Chat defaults to the Battle channel, sent as its integer value.
        /// </summary>
        public void SendChatMessage(string message, ChatChannel channel = ChatChannel.Battle)
        {
            Send(QuarkRequest.Command("ChatMessage")
                .Parameter("message", message)
                .Parameter("channel", (int)channel)
                );
        }
        #endregion
    /// <summary>
    /// Acts only while the socket is open, so calling it twice or after an error-triggered
    /// disconnect leaves _status as it is.
    /// </summary>
    public void Disconnect()
        {
            if (_connection.IsConnected)
            {
                _connection.Disconnect();
                _status = QuarkConnectionState.NotConnected;
            }
        }

        /// <summary>
        /// Closes the connection if open; the handlers attached in the constructor stay attached.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// The key must be base64 text; malformed text makes Convert.FromBase64String throw
        /// FormatException before the connection's key is changed.
        /// </summary>
        public void SetCryptoKey(string b64Key)
        {
            if (string.IsNullOrEmpty(b64Key))
                throw new InvalidOperationException("cryptokey is null or empty");

            byte[] key = Convert.FromBase64String(b64Key);
            _connection.SetCryptoKey(key);
        }

    }
}
