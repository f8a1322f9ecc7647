/*
 * Holds the client's game state and drives its startup. The constructor wires the Quark client's
 * events and starts the Lepton connector, whose callback loads the remote config. One of the
 * Authorize methods then obtains a crypto key and token, and BeginGameLoading stores them and
 * requests static data, rewards and the shop. Once static data arrives, the code authorizes the
 * Quark client and registers for pushes. From then on, Quark events keep Profile, clan and
 * notification state current and raise DataUpdated, public methods forward player actions to Quark
 * or to one-off Remote* requests, and Update must be called each frame.
 */
namespace CaltaTix.Legion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CodeStage.AntiCheat.ObscuredTypes;
    using Dom;
    using Lepton;
    using Market;
    using Quark;
    using I2.Loc;
    using Facebook;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using System.Text;
    using Chaos.NaCl;

    public class Model : IDisposable
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody listens.
        /// </summary>
        public event Action DataUpdated = () => { };

        public event Action<QuarkError, string> ExchangeError = (error, message) => { };

        public event Action<int, string> OnApiError = (code, msg) => { };

        private LeptonAccess _lepton;

        private string _username;

        /// <summary>
        /// The auth token stored by BeginGameLoading, kept as an ObscuredString from the anti-cheat
        /// library; an empty value means not yet authorized, which both AuthorizeQuark and
        /// IsAuthorized test.
        /// </summary>
        private ObscuredString _authKey = String.Empty;

        private string _system;

        private TimeSpan _clientTimeDeviation = new TimeSpan();

        /// <summary>
        /// The GET_ACCOUNTS explanation dialog currently shown, or null; OnProfileUpdated creates
        /// at most one at a time and OnPermissionAccountsAnswer clears it.
        /// </summary>
        private AndroidMessage _androidMessage;

        /// <summary>
        /// Requires a LeptonAccess component to exist in the scene, otherwise throws
        /// InvalidOperationException.
        /// </summary>
        public Model(string proxyAddress, string apiVersion)
        {
			GoogleCloudMessageService.Instance.Init();
            ApiVersion = apiVersion;
            GameSettings = new Settings();
            LoadMapName = String.Empty;
            // The persisted per-device id is used as the username in every authorization request.
            _username = GetDevicePlayerId();
            _system = "editor";                
            IsSecurelyAuthorized = false;

            _system = "google";

            _lepton = UnityEngine.Object.FindObjectOfType<LeptonAccess>();

            if (_lepton == null)
            {
                throw new InvalidOperationException("No lepton connectors found.");
            }

            LegionAnalytics.Login(_username);

            Quark = new QuarkAccess();
            Quark.KitUpdated += OnKitUpdated;
            Quark.WeaponUpdated += OnWeaponUpdated;
            Quark.ProfileUpdated += OnProfileUpdated;
            Quark.OnError += QuarkErrorHandler;
            Quark.RewardAcquired += OnRewardAcqiered;
            Quark.LeveledUp += OnLeveledUp;
            Quark.ItemUpdated += OnItemUpdated;
            Quark.SpecialOfferGranted += OnSpecialOffer;
            Quark.LeftRoom += LeaveQuarkRoom;
            Quark.OnServerTime += OnServerTime;
            Quark.ArmorsUpdated += OnArmorsUpdated;
            Quark.OnClanUpdate += OnClanUpdate;
            Quark.OnNotificationsReceived += OnNotificationsReceived;
            Quark.OnClanListReceived += OnClanListReceived;
            Quark.OnChatMessageReceive += OnChatMessageReceive;
            Quark.OnClanMembersUpdate += OnClanMembersUpdate;
            // Billing is built from the Quark client and the Lepton connector, so both must exist
            // first.
            Billing = new Billing(Quark, _lepton, this);
            Billing.OnInappSuccess += OnInappSuccess;

            QuarkTournament = new RemoteTournament(Quark);
            RoomList = new QuarkCustomRoomList(Quark);

            SpecialOffer = SpecialOffer.Default;
            // Started last because LeptonInitialized calls Billing.Initialize, so Billing must
            // already be set up when that callback runs.
            _lepton.Initialize(LeptonInitialized, OnError, proxyAddress);
			GoogleCloudMessageService.ActionCMDRegistrationResult += OnGooglePlayRegistration;
           

        }

        public StaticGameData StaticGameData { get; private set; }

        public StaticGameConfig GameConfig { get; private set; }

        public List<Reward> RemoteRewards { get; private set; }

        public PlayerProfile Profile { get; private set; }

        public Shop Shop { get; private set; }

        public PlayerActionParameters PlayerBattleState { get; private set; }

        public Settings GameSettings { get; private set; }

        public string LoadMapName { get; set; }

        public bool IsDebugUiEnabled { get; set; }

        public QuarkAccess Quark { get; private set; }

        public Billing Billing { get; private set; }

        public RemoteTournament QuarkTournament { get; private set; }

        public QuarkCustomRoomList RoomList { get; private set; }

        public SpecialOffer SpecialOffer { get; private set; }

        public Gateways Gateways
        {
            get { return _lepton.Gateways; }
        }

        public string ApiVersion { get; private set; }

        public bool IsSecurelyAuthorized { get; set; }

        /// <summary>
        /// True once BeginGameLoading has stored a non-empty token; IsSecurelyAuthorized is tracked
        /// separately.
        /// </summary>
        public bool IsAuthorized
        {
            get { return String.IsNullOrEmpty(_authKey) == false; }
        }

        public Clan Clan { get; private set; }

        public Dictionary<int, Notification> Notifications { get; private set; }

        public int UnreadChatMessageCount { get; set; }

        public ClanRole ClanRole { get; private set; }

        /// <summary>
        /// Replaces the profile's kit list; like the other Quark handlers that write to Profile, it
        /// relies on a ProfileUpdated event having set Profile first.
        /// </summary>
        void OnKitUpdated(List<Kit> kits)
        {
            Profile.KitList = kits;
            DataUpdated();
        }

        void OnChatMessageReceive(ChatMessage chatMessage)
        {
            // Only counts messages; the total feeds GetAllNotificationsCount and goes back down
            // only when the public property is set.
            UnreadChatMessageCount++;            
        }

        void OnClanListReceived(List<ClanShort> clans)
        {
            // Only signals listeners; the received list is not stored here.
            DataUpdated();      
        }

        void OnNotificationsReceived(Dictionary<int, Notification> notifications)
        {
            SetNotifications(notifications);
            DataUpdated();
        }

        void OnClanUpdate(int clanId, Clan clanInfo)
        {
            // The clan id and clan are stored before the role is recomputed, because
            // UpdateClanRole goes through IsInClan, which reads both.
            Profile.ClanId = clanId;
            Clan = clanInfo;
            UpdateClanRole();
            DataUpdated();                     
        }

        void OnClanMembersUpdate(List<ClanMember> clanMembers)
        {
            // SetClanMembers ignores the list when the player is not in a clan; the role is then
            // recomputed from the new members.
            SetClanMembers(clanMembers);
            UpdateClanRole();
            DataUpdated();
        }

        /// <summary>
        /// First step of the startup chain; the config must be loaded before authorization
        /// completes, since OnQuarkApiAuthorized and BeginGameLoading read GameConfig.Server.
        /// </summary>
        void LeptonInitialized()
        {
            Billing.Initialize();
            new RemoteConfig(_lepton).Load(OnConfigLoaded, ApiVersion, OnError);          
        }

        /// <summary>
        /// Return local device ID.
        /// </summary>                  
        string GetDevicePlayerId()
        {
            // Generated once and kept in PlayerPrefs, so later launches return the same id until
            // the preferences are cleared.
            string devicePlayerIdKey = "unique_device_player_id";

            if (!PlayerPrefs.HasKey(devicePlayerIdKey))
                PlayerPrefs.SetString(devicePlayerIdKey, GenerateRandomId());

            return PlayerPrefs.GetString(devicePlayerIdKey);
        }

        string GenerateRandomId()
        {            
            var systemUid = SystemInfo.deviceUniqueIdentifier;
            string uniqTime = DateTime.Now.Ticks.ToString();
            string result = systemUid + uniqTime;
            byte[] source = Encoding.ASCII.GetBytes(result);
            // Hashing the device id plus the current tick count gives a new value on each
            // generation; SHA-512 yields 64 bytes, which Base64 turns into an 88-character string
            // ending in "==".
            byte[] dest = Sha512.Hash(source);
            string encoded = Convert.ToBase64String(dest);
            return encoded;
        }

        /// <summary>
        /// Saves config so it is always accesible and can be modified.
        /// </summary>        
        void OnConfigLoaded(StaticGameConfig gameConfig)
        {            
            // IsDataLoadComplete stays false until this is set.
            GameConfig = gameConfig;
        }

        public bool IsInClan()
        {
            // A positive id alone is not enough; the Clan object must also have arrived through
            // OnClanUpdate.
            return Profile.ClanId > 0 && Clan != null;
        }

        public bool CanCreateClan()
        {
            // Only -1 allows creation; a ClanId of 0, for example, makes both IsInClan and
            // CanCreateClan false.
            return Profile.ClanId == -1;
        }

        public void SetClanMembers(List<ClanMember> members)
        {
            if (!IsInClan())
                return;

            Clan.SetMembers(members);
        }

        public void UpdateClanRole()
        {
            // Resets to Member first, so leaving a clan or not being listed in it never keeps an
            // old role.
            ClanRole = ClanRole.Member;

            if (!IsInClan())
                return;

            // The first member whose UserId equals the profile id decides the role.
            foreach (var member in Clan.Members)
            {
                if (member.UserId == Profile.Id)
                {
                    ClanRole = member.Role;
                    break;
                }
            }
        }

        public void SetNotifications(Dictionary<int, Notification> list)
        {
            Notifications = list;
        }

        public string UsernameWithClan
        {
            get
            {
                // Puts the clan's ColoredTagBrackets and a space before the username only while
                // IsInClan is true.
                return IsInClan()
                    ? Clan.ColoredTagBrackets + " " + Profile.Username
                    : Profile.Username;
            }
        }

        public int GetAllNotificationsCount()
        {
            // Unread notifications count only outside a clan and once a dictionary has been
            // received, otherwise 0; for example, outside a clan with 2 unread notifications and 3
            // unread chat messages the result is 5.
            int notificationsCount = !IsInClan() && Notifications != null
                ? Notifications.Values.Count(notification => !notification.IsRead)
                : 0;

            int chatMessagesCount = UnreadChatMessageCount;

            int allNotificationsCount = notificationsCount + chatMessagesCount;
            
            return allNotificationsCount;
        }

        void QuarkErrorHandler(QuarkError error, string message)
        {
            Debug.LogError(String.Format("{0}: {1}", error.ToString(), message));

            // These errors mean the cached credentials cannot be reused, so the cache is dropped.
            if (error == QuarkError.InvalidAuthorizationToken ||
                error == QuarkError.AuthenticctionAttemptsExceeded ||
                  error == QuarkError.UserDoesNotExist)
            {
                AuthenticationCache.Drop();
            }

            if (error == QuarkError.InvalidEncryption)
            {
                // Re-sends the stored token; AuthorizeQuark throws if no token has been stored
                // yet.
                AuthorizeQuark();
            }

            LegionAnalytics.LogError("quark " + error.ToString(), message);

            // Listeners are notified last, after logging and any recovery step above.
            ExchangeError(error, message);
        }

        void OnWeaponUpdated(WeaponProfile profile)
        {
            // Replaces or adds the weapon entry keyed by its id.
            Profile.Weapons[profile.Id] = profile;
            DataUpdated();
        }

        void OnArmorsUpdated(Dictionary<int, ArmorProfile> armorProfiles)
        {
            Profile.ArmorList = armorProfiles;
            // Equipped armor is recomputed from the new list.
            Profile.UpdateEquippedArmor();
            DataUpdated();
        }

        void OnProfileUpdated(PlayerProfile profile)
        {
            if (Profile == null)
            {
                // The battle state is created only for the first profile, using whatever
                // StaticGameData holds at that moment; Update skips it until then.
                PlayerBattleState = new PlayerActionParameters(this, StaticGameData);
            }

            // The Photon player name is the numeric profile id as text.
            PhotonNetwork.playerName = profile.Id.ToString();
            Profile = profile;          
            Profile.UpdateEquippedArmor();
            UpdateClanRole();
            // Routes the kit list through OnKitUpdated, which also raises DataUpdated.
            OnKitUpdated(profile.KitList);
            DataUpdated();

            var playerKills = profile.Statistics.KillCount;
            // K/D is reported as an integer scaled by 10: 25 kills and 10 deaths give 2.5,
            // reported as 25; zero deaths give infinity, or NaN for 0/0, which is reported as 0.
            var kd = (float)profile.Statistics.KillCount / profile.Statistics.DeathCount;
            kd = float.IsNaN(kd) || float.IsInfinity(kd) ? 0 : kd;
            kd = kd * 10;

            Social.ReportScore(playerKills, "LEADERBOARD_KILLS_ID", null);
            Social.ReportScore((int)kd, "LEADERBOARD_KD_ID", null);
            Social.ReportScore(profile.Statistics.TotalPlayCount, "LEADERBOARD_PLAY_COUNT_ID", null);
            Social.ReportScore(profile.Statistics.Headshots, "LEADERBOARD_HEADSHOTS_ID", null);
            // Play time in seconds is multiplied by 1000 before reporting, so 90 seconds reports
            // 90000.
            Social.ReportScore(profile.Statistics.PlayRoomSeconds * 1000, "LEADERBOARD_TIME_ONLINE_ID", null);
            // With GET_ACCOUNTS granted, the e-mail is sent at once. Otherwise an explanation
            // dialog is shown only when Android asks for a rationale, the player has not cancelled
            // before and no dialog is already open.
            if (!PermissionsManager.IsPermissionGranted(AN_ManifestPermission.GET_ACCOUNTS))
            {
                if (PermissionsManager.IsRequestPermissionRationale(AN_ManifestPermission.GET_ACCOUNTS))
                {
                    if (!PlayerPrefs.HasKey("GetAccountPermissionCancelled"))
                    {
                        if (_androidMessage == null)
                        {
                            _androidMessage = AndroidMessage.Create
                                (
                                    ScriptLocalization.Get("PermissionRequired"),
                                    ScriptLocalization.Get("PermissionGetAccounts"),
                                    ScriptLocalization.Get("Resume"),
                                    ScriptLocalization.Get("Close")
                                );
                            _androidMessage.ActionComplete += OnPermissionAccountsAnswer;
                        }
                    }
                }
            }
            else
            {
                TrySendEmail(Profile.Id);
            }

            if (FB.IsLoggedIn)
            {
                // Posts the kill count as the Facebook score; the response is ignored.
                FB.API("me/scores",HttpMethod.POST, delegate(FBResult result) { }, new Dictionary<string, string> { { "score", playerKills.ToString() } });
            }
        }

        void OnPermissionAccountsAnswer(AndroidDialogResult androidDialogResult)
        {
            // On YES the dialog handler is detached and the permission result goes to
            // OnActionPermissions; any other answer stores a flag that stops the dialog from being
            // offered again.
            if (androidDialogResult == AndroidDialogResult.YES)
            {
                PermissionsManager.ActionPermissionsRequestCompleted += OnActionPermissions;
                _androidMessage.ActionComplete -= OnPermissionAccountsAnswer;
                PermissionsManager.Instance.RequestPermissions(new AN_ManifestPermission[] { AN_ManifestPermission.GET_ACCOUNTS });
            }
            else
            {
                PlayerPrefs.SetInt("GetAccountPermissionCancelled", 1);
            }
            _androidMessage = null;
        }

        void OnActionPermissions(AN_GrantPermissionsResult anGrantPermissionsResult)
        {
            // Detaches itself first, so a later permission request does not run this handler
            // again.
            PermissionsManager.ActionPermissionsRequestCompleted -= OnActionPermissions;
            // Refusal or a failed request sets the same cancel flag as declining the dialog.
            if (anGrantPermissionsResult.IsSucceeded &&
                anGrantPermissionsResult.RequestedPermissionsState[AN_ManifestPermission.GET_ACCOUNTS] == AN_PermissionState.GRANTED)
            {
                TrySendEmail(Profile.Id);
            }
            else
            {
                PlayerPrefs.SetInt("GetAccountPermissionCancelled", 1);
            }
        }

        void TrySendEmail(int profileId)
        {
            // Sent at most once per profile on this device; profile 42, for example, uses the key
            // "42_user_email".
            string userSetKey = profileId + "_user_email";
            if (PlayerPrefs.HasKey(userSetKey))
            {
                return;
            }

            string[] accounts = Utilities.GetDeviceAccountList();
            // With no accounts the key is not written, so a later profile update tries again.
            if (accounts.Length == 0)
            {
                return;
            }
            Quark.SendEmail(accounts);
            PlayerPrefs.SetString(userSetKey, "set");
        }

        /// <summary>
        /// Accumulates reward to player's profile.
        /// </summary>                      
        void OnRewardAcqiered(Reward reward)
        {
            // Adds each currency and the experience of the reward onto the current profile values.
            Profile.Experience += reward.Experience;
            Profile.SoftMoney += reward.SoftMoney;
            Profile.HardMoney += reward.HardMoney;
            Profile.PvpMoney += reward.PvpMoney;
        }

        void OnLeveledUp(LevelUp levelUp)
        {           
            // Server values replace the local level and experience rather than being added to
            // them.
            Profile.Level = levelUp.NewLevel;
            Profile.Experience = levelUp.Experience;
            Profile.ExperienceThreshold = levelUp.ExperienceThreshold;
            LegionAnalytics.LogGetLevel(levelUp.NewLevel);

			const string levelKey = "LEVEL_UPDATED_STORAGE_LEY";
            // The first level reached is stored under LEVEL_UPDATED_STORAGE_LEY; once that key
            // exists, later levels go to LEVEL_UPD_BEGIN_STORAGE_LEY and the first value is left
            // untouched.
            if (PlayerPrefs.HasKey(levelKey))
            {
                PlayerPrefs.SetInt("LEVEL_UPD_BEGIN_STORAGE_LEY", levelUp.NewLevel);
            }
            else
            {
                PlayerPrefs.SetInt(levelKey, levelUp.NewLevel);
            }
            PlayerPrefs.Save();
        }

        void OnItemUpdated(ItemProfile item)
        {
            Profile.ItemList[item.Id] = item;
        }

        public void AuthorizeGoogle(string token)
        {
            new RemoteUserProfile(_lepton)
                .AuthorizeGoogle(token, _username, OnQuarkApiAuthorized, OnError);

            // Set right after the request starts, before any reply arrives; a guest login leaves
            // it unchanged.
            IsSecurelyAuthorized = true;
        }

        public void AuthorizeFacebook(string token)
        {
            new RemoteUserProfile(_lepton)
                .AuthorizeFacebook(token, _username, OnQuarkApiAuthorized, OnError);

            IsSecurelyAuthorized = true;
        }

        /// <summary>
        /// Authorizes user by Lepton.
        /// </summary>
        public void AuthorizeGuest()
        {
            new RemoteUserProfile(_lepton)
                .Authorize(_system, _username, OnQuarkApiAuthorized, OnError);            
        }

        /// <summary>
        /// Handles successful Lepton authorization, writes auth data to cache.
        /// </summary>  
        void OnQuarkApiAuthorized(string cryptoKey, string authToken)
        {
            // Caches token, crypto key, server version and a timestamp; GameConfig must already be
            // loaded here.
            AuthenticationCache.WriteAuthToken(authToken);            
            AuthenticationCache.WriteCryptoKey(cryptoKey);
            AuthenticationCache.WriteVersion(GameConfig.Server.Version);
            AuthenticationCache.WriteCurrentTimeAsCacheTimestamp();
            BeginGameLoading(cryptoKey, authToken);
        }

        public void BeginGameLoading(string cryptoKey, string authToken)
        {
            // The token must be stored first: OnStaticDataLoaded calls AuthorizeQuark, which
            // throws while _authKey is empty.
            _authKey = authToken;
            Quark.SetCryptoKey(cryptoKey);

            var serverConfig = GameConfig.Server;
            Quark.SetConnectionProperties(serverConfig.IP, serverConfig.Port);

            // Each request reports to its own callback; IsDataLoadComplete shows when profile,
            // static data, shop and config are all present, and rewards are not part of that
            // check.
            new RemoteStaticData(_lepton).Load(OnStaticDataLoaded, OnError);
            new RemoteRewards(_lepton).Load(OnRewardsLoaded, OnError);
            new RemoteShop(_lepton).UpdateShop(OnShopUpdated, OnError);        
            DataUpdated();                     
        }

        /// <summary>
        /// Actions to do when game data is totally loaded (including all remote static data).
        /// </summary>
        void OnStaticDataLoaded(StaticGameData gameData)
        {
            AuthorizeQuark();

            StaticGameData = gameData;
            DataUpdated();       

            // Push registration is requested only after static data has loaded; the result comes
            // back through OnGooglePlayRegistration, subscribed in the constructor.
            InitializeAndroidPushes();
        }

        void OnRewardsLoaded(List<Reward> rewards)
        {
            RemoteRewards = rewards;
            DataUpdated();
        }    

        void OnShopUpdated(Shop shop)
        {                   
            Shop = shop;
        }     

        void InitializeAndroidPushes() 
        {
            GoogleCloudMessageService.Instance.RgisterDevice();
        }

        void OnGooglePlayRegistration (GP_GCM_RegistrationResult result) 
        {
            string googlePlayRegId = result.RegistrationDeviceId;
            string systemLanguageCode = LocalizationManager.CurrentLanguageCode;
            // Offset in whole minutes: UTC+3 gives 180 and UTC-5:30 gives -330.
            int utcOffset = (int) TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes;
            Quark.RegisterPushNotifications(googlePlayRegId, systemLanguageCode, utcOffset);
        }

        public void LinkAccount(string token, AuthorizationService service, bool relink, System.Action callback, Action<int, string> errorHandler)
        {
            var serviceName = AuthorizationServiceUtils.GetName(service);
            // Uses the stored token; on failure the caller's handler runs first, then OnError logs
            // and raises OnApiError.
            new RemoteUserProfile(_lepton).LinkAccount(_authKey, token, serviceName, relink, callback, (code, message) =>
            {
                errorHandler(code, message);
                OnError(code, message);
            });
        }

        public void UnlockAdvertiseChest(Action<string> callback, Action<int, string> errorAction)
        {
            new RemoteUserProfile(_lepton).OpenAdvertiseChest(_authKey, callback, errorAction);
        }

        public void AuthorizeQuark()
        {
            // Needs the token from BeginGameLoading; called when static data loads and again on an
            // InvalidEncryption error.
            if (String.IsNullOrEmpty(_authKey))
            {
                throw new InvalidOperationException
                    ("Unable to authorize. Authorization token not provided yet.");
            }           
            Quark.Authorize(_authKey);       
        }

        void OnError(int code, string message)
        {
            // Shared failure path for Lepton requests: logs, reports to analytics with a "lepton"
            // prefix, then raises OnApiError.
            Debug.LogError(message);
            LegionAnalytics.LogError("lepton " + code.ToString(), message);
            OnApiError(code, message);
        }

        void OnSpecialOffer(SpecialOffer offer)
        {
            SpecialOffer = offer;
        }

        void OnInappSuccess(string inappId)
        {
            // The current offer is cleared only when the purchased in-app id matches the in-app of
            // the offer found by its code.
            if (SpecialOffer.IsEmpty)
                return;

            var offer = Billing.FindSpecialOffer(SpecialOffer.SpecialOfferCode);

            if(offer.InappId == inappId)
            {
                SpecialOffer = SpecialOffer.Default;
            }
        }

        public void ChangeEquipArmor(int armorId)
        {
            Quark.ChangeUserArmor(armorId);
        }

        public void ChangeHelmet(int indentoryId)
        {
            Quark.ChangeUserHelmet(indentoryId);
        }

        public void UnequipPersonalItem(int inventorySlot)
        {
            Quark.UnequipPersonalItem(inventorySlot);
        }

        public void SaveKit(int index, List<int> kit)
        {
            Quark.SaveKit(index, kit);
        }

        public bool TryInstallGatget(int weaponId, int gadgetId)
        {
            // Fails for an unknown gadget, or for one the weapon does not own unless it is an
            // empty stub. An already equipped gadget returns true without a request. For a stub,
            // the gadget TryGetGadget finds in the stub's slot is sent, and nothing is sent if it
            // finds none.
            var gadget = StaticGameData.GetGadget(gadgetId);
            var weapon = Profile.GetWeapon(weaponId);

            if (gadget == null)
            {
                return false;
            }

            if (weapon.HaveGadget(gadget.Id) == false && !gadget.IsEmptyStub)
            {
                return false;
            }

            var equipped = weapon.EquippedGatgets;

            if (!equipped.Contains(gadget.Id))
            {
                if (gadget.IsEmptyStub)
                {
                    GadgetTemplate currentGadget;
                    if (weapon.TryGetGadget(gadget.Slot, StaticGameData, out currentGadget))
                    {
                        InstallGatget(currentGadget, weapon);
                    }
                }
                else
                {
                    InstallGatget(gadget, weapon);
                }
            }

            return true;
        }

        public void InstallGatget(GadgetTemplate gadget, WeaponProfile weapon)
        {
            Quark.EquipGadget(gadget, weapon);           
            LegionAnalytics.LogInstallGadget(gadget, weapon, this);
        }

        public bool TryInstallCamouflage(int weaponId, int camouflageId)
        {
            var camo = StaticGameData.GetCamouflage(camouflageId);
            var weapon = Profile.GetWeapon(weaponId);

            if (camo == null)
            {
                return false;
            }

            // The default camouflage is always allowed and is sent as id 0; any other must be
            // owned by the weapon.
            if (weapon.HaveCamouflage(camo.Id) == false && 
                 camo != CamouflageTemplate.Default)
            {
                return false;
            }

            if (camo == CamouflageTemplate.Default)
            {
                InstallCamouflage(0, weapon);
            }
            else
            {
                InstallCamouflage(camouflageId, weapon);
            }

            return true;
        }

        public void InstallCamouflage(int camouflageId, WeaponProfile weapon)
        {
            Quark.EquipCamouflagte(camouflageId, weapon);                  
        }

        public void Buy(int offerId)
        {
            Quark.Buy(offerId);
        }       
        
       
        public void CreateCustomQuarkRoom(QuarkRoomType gameMode, int score, RoomParams @params)
        {           
            Quark.CreateCustomRoom(gameMode, score, @params);     
        }

        public void JoinCustomQuarkRoom(int id)
        {
            Quark.JoinCustomRoom(id);
        }

        public void JoinQuarkRoom(QuarkRoomType type)
        {
            Quark.JoinRoom(type);
            LegionAnalytics.LogBeginGame(type);
        }

        public void LeaveQuarkRoom()
        {
            // Also runs on Quark's LeftRoom event. It does nothing unless the tournament room is
            // ready, and the game type is logged before Reset clears the tournament state.
            if (!QuarkTournament.IsRoomReady)
                return;
                     
            LegionAnalytics.LogQuitGame(QuarkTournament.GameType);
            QuarkTournament.Reset();
            Quark.LeaveRoom();
        }

        public void ChangeUsername(string username)
        {
            Quark.ChangeUserName(username);
        }

        public void CheckOffers()
        {
            Quark.CheckOffers();
        }        

        public void Update()
        {
            // Pumps Quark and Billing on every call; PlayerBattleState exists only after the first
            // profile arrives.
            Quark.Update();
            Billing.Update();

            if (PlayerBattleState != null)
            {
                PlayerBattleState.Update();
            }
        }

        public void Disconnect()
        {
            Quark.Disconnect();
        }

        public void Dispose()
        {
            // Detaches each handler the constructor attached before the clients are disposed.
            Quark.KitUpdated -= OnKitUpdated;
            Quark.WeaponUpdated -= OnWeaponUpdated;
            Quark.ProfileUpdated -= OnProfileUpdated;
            Quark.OnError -= QuarkErrorHandler;
            Quark.RewardAcquired -= OnRewardAcqiered;
            Quark.LeveledUp -= OnLeveledUp;
            Quark.ItemUpdated -= OnItemUpdated;
            Quark.SpecialOfferGranted -= OnSpecialOffer;
            Quark.LeftRoom -= LeaveQuarkRoom;
            Quark.OnServerTime -= OnServerTime;
            Quark.ArmorsUpdated -= OnArmorsUpdated;
            Billing.OnInappSuccess -= OnInappSuccess;
            Quark.OnClanUpdate -= OnClanUpdate;
            Quark.OnClanMembersUpdate -= OnClanMembersUpdate;
            Quark.OnNotificationsReceived -= OnNotificationsReceived;
            Quark.OnClanListReceived -= OnClanListReceived;
            Quark.OnChatMessageReceive -= OnChatMessageReceive;
            
            Quark.Dispose();
            Billing.Dispose();
			GoogleCloudMessageService.ActionCMDRegistrationResult -= OnGooglePlayRegistration;     
        }

        public void PayForAdvertisement(Action<bool> onSuccess)
        {
            new RemoteShop(_lepton).PayForAdvertisement(onSuccess, OnError, _authKey);
        }

        public Reward GetRewardOfType(RewardType rewardType)
        {
            // Returns the first reward of the given type. It requires the rewards to be loaded and
            // throws InvalidOperationException when none matches.
            List<Reward> rewards = RemoteRewards;
            for (int i = 0; i < rewards.Count; ++i)
            {
                if (rewards[i].Type != rewardType)
                {
                    continue;
                }

                return rewards[i];
            }

            throw new InvalidOperationException(String.Format("Reward with type \"{0}\" not found.", rewardType));
        }

        public bool IsDataLoadComplete
        {
            get
            {
                bool isProfileLoaded = Profile != null;
                bool isStaticGameDataLoaded = StaticGameData != null;
                bool isShopLoaded = Shop != null;
                bool isGameConfigLoaded = GameConfig != null;
                return isProfileLoaded
                    && isStaticGameDataLoaded
                    && isShopLoaded
                    && isGameConfigLoaded;
            }
        }

        public bool IsSocketReady
        {
            get
            {
                return Quark != null;
            }
        }

        public QuarkRoomPlayer LocalQuarkPlayer
        {
            get
            {
                // Passes on whatever GetRoomPlayer throws; TryGetLocalQuarkPlayer instead logs an
                // InvalidOperationException and returns null.
                return QuarkTournament.GetRoomPlayer(Profile.Id);
            }
        }

        public QuarkRoomPlayer TryGetLocalQuarkPlayer()
        {
            try
            {
                return QuarkTournament.GetRoomPlayer(Profile.Id);
            }
            catch (InvalidOperationException exception)
            {
                Debug.LogError(exception);
            }

            return null;
        }

        void OnServerTime(long utcSeconds)
        {          
            var time = Utilities.UnixTimeStampToDateTime(utcSeconds);
            // Deviation is local time minus server time, so a local clock 5 seconds ahead gives +5
            // seconds.
            ServerUtcTime.ClientTimeDeviation = DateTime.Now - time;
        }

        public void SetProgressMarker(int markerIndex)
        {
            // The marker only moves forward: with 3 stored, a request for 2 or 3 is ignored, while
            // 5 is saved and sent.
            if (Profile.ProgressMarker >= markerIndex)
            {
                return;
            }
            Profile.ProgressMarker = markerIndex;
            Quark.SendProgressMarker(markerIndex);           
        }
    }
}
